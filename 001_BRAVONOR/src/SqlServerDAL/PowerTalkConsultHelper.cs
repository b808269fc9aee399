/*
 * Static pass-throughs to the shared MyEnum.DBDB helper, so all data access gets its per-call
 * connections and its '?' and '@' parameter handling. GetPageList builds MySQL LIMIT paging and
 * returns an open reader that the caller must close. The Get* converters turn null and DBNull into
 * defaults.
 */
using System;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace SqlServerDAL
{
    /// <summary>
    /// Stored procedures, counts and pages for the data access classes, run through MyEnum.DBDB,
    /// plus the converters that read their columns (null and DBNull give the type's default).
    /// </summary>
    public static class PowerTalkConsultHelper
    {
        public static DbParameter CreateInDbParameter(string name, DbType type, object value)
        {
            // DbType is set after the constructor so it overrides the type inferred from the
            // value. DBHelper later strips a leading '@' or '?' from the name and adds '@' back.
            return new MySqlParameter(name, value ?? DBNull.Value) { DbType = type };
        }

        public static int ExecuteNonQuery(CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
        {
            return MyEnum.DBDB.ExecuteNonQuery(cmdType, cmdText, cmdParms);
        }

        public static object ExecuteScalar(CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
        {
            return MyEnum.DBDB.ExecuteScalar(cmdType, cmdText, cmdParms);
        }

        public static DbDataReader ExecuteReader(CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
        {
            return MyEnum.DBDB.ExecuteReader(cmdType, cmdText, cmdParms);
        }

        public static int GetCount(string tblName, string condition)
        {
            return MyEnum.DBDB.GetCount(tblName, condition);
        }

        /// <summary>Page pageIndex (from 1) of pageSize rows, ordered by fldSort (fldDir true: ascending).</summary>
        public static DbDataReader GetPageList(string tblName, int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // With pageSize 20 and pageIndex 3 this ends in "limit 40, 20", which gives rows 41 to
            // 60; pageIndex 1 starts at offset 0.
            string sql = "select * from " + tblName
                + (string.IsNullOrEmpty(condition) ? string.Empty : " where " + condition)
                + " order by " + fldSort + (fldDir ? " ASC" : " DESC")
                + " limit " + (pageIndex - 1) * pageSize + ", " + pageSize;
            return ExecuteReader(CommandType.Text, sql);
        }

        public static int GetInt(object obj)
        {
            // Convert.ToInt32 accepts the 64-bit values MySQL returns for counts, but throws on
            // text that is not a number or on values out of int range.
            return obj == null || obj == DBNull.Value ? 0 : Convert.ToInt32(obj);
        }

        public static string GetString(object obj)
        {
            return obj == null || obj == DBNull.Value ? string.Empty : obj.ToString();
        }

        public static double GetDouble(object obj)
        {
            return obj == null || obj == DBNull.Value ? 0 : Convert.ToDouble(obj);
        }

        public static DateTime GetDateTime(object obj)
        {
            // DateTime.MinValue stands for a missing date, so callers compare against it rather
            // than null.
            return obj == null || obj == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(obj);
        }
    }
}
