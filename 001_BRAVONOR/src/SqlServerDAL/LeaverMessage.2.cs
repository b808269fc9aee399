/*
 * Data access for leaver messages, where each call maps to one stored procedure or a shared helper
 * routine through PowerTalkConsultHelper. Writes turn a Model.LeaverMessage into input parameters
 * and return the count ExecuteNonQuery reports. Reads open a DbDataReader and convert rows with
 * the private GetModel(DbDataReader), which GetList(DbDataReader) applies to each row. Every
 * reader sits in a using block, so it is disposed once the model or list is built and no result
 * keeps a live reader.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;

namespace SqlServerDAL
{
    /// <summary>
    /// 数据访问类:LeaverMessage
    /// </summary>
    public class LeaverMessage : DALHelper
    {

        #region  BasicMethod

        #region  ExtensionMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Model.LeaverMessage model)
        {
            // Text fields go as ANSI strings except LeaverContent, which goes as a Unicode string
            // so non-ASCII message text reaches the database intact.
            DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Reciver", DbType.AnsiString,model.Reciver),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverName", DbType.AnsiString,model.LeaverName),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverTel", DbType.AnsiString,model.LeaverTel),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverQQ", DbType.AnsiString,model.LeaverQQ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverContent", DbType.String,model.LeaverContent)};

            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_LeaverMessage_Add", parameters);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public int Update(Model.LeaverMessage model)
        {
            // Same fields as Add plus ID, which picks the row the procedure changes.
            DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Reciver", DbType.AnsiString,model.Reciver),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverName", DbType.AnsiString,model.LeaverName),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverTel", DbType.AnsiString,model.LeaverTel),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverQQ", DbType.AnsiString,model.LeaverQQ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverContent", DbType.String,model.LeaverContent),
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32,model.ID)};

            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_LeaverMessage_Update", parameters);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public int Delete(int ID)
        {

            // Only the ID is sent; the return value is the count ExecuteNonQuery reports.
            DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32,ID)};

            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_LeaverMessage_Delete", parameters);
        }

        /// <summary>
        /// 获得ID
        /// </summary>
        public int GetMaxId()
        {
            // The procedure takes no inputs, so null is passed for the parameter array and the
            // scalar is converted with GetInt.
            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_LeaverMessage_GetMaxId", null);
            return PowerTalkConsultHelper.GetInt(obj);
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int ID)
        {
            DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32,ID)};

            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_LeaverMessage_Exists", parameters);
            // The scalar is treated as a count, so any value of 1 or more means the ID exists and
            // 0 means it does not.
            return (PowerTalkConsultHelper.GetInt(obj) > 0);
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Model.LeaverMessage GetModel(int ID)
        {
            DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32,ID)};

            Model.LeaverMessage model = null;
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_LeaverMessage_GetModel", parameters))
            {
                // If the procedure returns several rows each overwrites model and the last one
                // wins; with no rows the method returns null.
                while (dr.Read())
                {
                    model = GetModel(dr);
                }
                return model;
            }
        }

        /// <summary>
        /// 根据sql条件,获得数据列表
        /// </summary>
        public List<Model.LeaverMessage> GetList()
        {
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_LeaverMessage_GetAllList", null))
            {
                // Rows come back in the procedure's order; an empty result gives an empty list,
                // not null.
                List<Model.LeaverMessage> modelList = GetList(dr);
                return modelList;
            }
        }

        /// <summary>
        /// 获得总记录数
        /// </summary>
        public int GetCount(string condition)
        {
            // The condition is passed on unchanged with the table name, so it must be written
            // against the LeaverMessage table's columns.
            return PowerTalkConsultHelper.GetCount("LeaverMessage", condition);
        }
        /// <summary>
        /// 根据分页获得数据列表
        /// </summary>
        public List<Model.LeaverMessage> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // Page size, page index, sort field, sort direction flag and condition all pass
            // unchanged to the shared paging helper together with the table name.
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("LeaverMessage", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                List<Model.LeaverMessage> modelList = GetList(dr);
                return modelList;
            }
        }

        #endregion  ExtensionMethod

        #region Private Method

        /// <summary>
        /// Column names must match the result set exactly; a missing column makes the reader
        /// indexer throw.
        /// </summary>
        private Model.LeaverMessage GetModel(DbDataReader dr)
        {
            return new Model.LeaverMessage
            {
                Reciver = PowerTalkConsultHelper.GetString(dr["Reciver"]),
                LeaverName = PowerTalkConsultHelper.GetString(dr["LeaverName"]),
                LeaverTel = PowerTalkConsultHelper.GetString(dr["LeaverTel"]),
                LeaverQQ = PowerTalkConsultHelper.GetString(dr["LeaverQQ"]),
                LeaverContent = PowerTalkConsultHelper.GetString(dr["LeaverContent"]),
                ID = PowerTalkConsultHelper.GetInt(dr["ID"])
            };
        }

        private List<Model.LeaverMessage> GetList(DbDataReader dr)
        {
            List<Model.LeaverMessage> modelList = new List<Model.LeaverMessage>();
            // Reads forward from the reader's current position, so callers pass a reader that has
            // not yet been advanced.
            while (dr.Read())
            {
                modelList.Add(GetModel(dr));
            }
            return modelList;
        }
        #endregion Private Method

        #endregion  BasicMethod
    }
}
