/*
 * Provides the SQL Server implementation of IDBHelper. Every execution method creates a SqlCommand
 * and passes it through PrepareCommand, which opens the connection and sets the text, type,
 * optional transaction and parameters, then runs it. Overloads that take a connection string own
 * their connection and dispose it, except ExecuteReader, which leaves closing to the returned
 * reader. Overloads that take a DbTransaction run on trans.Connection and leave it open for the
 * caller. GetPageList and GetCount build their SQL by concatenating the table name, condition and
 * sort text; GetPagerSQL produces a TOP / NOT IN paging query.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace DBUtility
{
	/// <summary>
	/// IDBHepler 接口 DBUtility.SqlHelper类
	/// </summary>
	internal class SqlHelper : IDBHelper
	{
		#region 私有方法
		/// <summary>
		/// fldDir true means ascending. Page 1 is a plain TOP query; later pages skip the earlier
		/// rows with NOT IN. For example, pageSize 10, pageIndex 3, table T, fldSort "Id",
		/// descending and no condition give roughly "select top 10 * from T where Id not in (select
		/// top 20 Id from T order by Id DESC) order by Id DESC".
		/// </summary>
		private string GetPagerSQL(string tblName, int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // The direction is appended after the whole fldSort, so with "A,Id" only Id takes it
            // and A keeps the default order.
            string fldDirStr = fldDir ? " ASC" : " DESC";

            if (pageIndex == 1)
            {
                return "select top " + pageSize + " * from "
                    + tblName
                    + (string.IsNullOrEmpty(condition) ? string.Empty : " where " + condition)
                    + " order by " + fldSort + fldDirStr;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("select top {0} * from {1} ", pageSize, tblName);
                // The NOT IN column is the text after the last comma of fldSort: "A,Id" yields
                // "Id". With no comma, LastIndexOf returns -1 and the whole string is used.
                sb.AppendFormat(" where {1} not in "
                    + "(select top {0} {1} from {2} ",
                                pageSize * (pageIndex - 1),
                                fldSort.Substring(fldSort.LastIndexOf(',')+1, fldSort.Length - fldSort.LastIndexOf(',') - 1),
                                tblName);

                if (!string.IsNullOrEmpty(condition))
                {
                    // The condition is applied both inside the subquery and to the outer query, so
                    // the skipped rows and the returned rows come from the same filtered set.
                    sb.AppendFormat(" where {0} order by {1}{2}) and ({0})",
                                         condition, fldSort, fldDirStr);
                }
                else
                {
                    sb.AppendFormat(" order by {0}{1}) ",
                                         fldSort, fldDirStr);
                }

                sb.AppendFormat(" order by {0}{1}", fldSort, fldDirStr);

                return sb.ToString();
            }
        }
		#endregion


		#region ISqlHelper 成员

        public DbDataReader GetPageList( string connectionString, string tblName, int pageSize, int pageIndex, string fldSort, bool fldDir, string condition )
		{
			string sql = GetPagerSQL( tblName, pageSize, pageIndex, fldSort, fldDir, condition );			
			// The reader keeps its connection open until the caller closes or disposes it.
			return this.ExecuteReader( connectionString, CommandType.Text,sql, null);			
		}

        public int GetCount( string connectionString, string tblName, string condition )
		{
			// An empty or null condition counts every row in the table.
			StringBuilder sb = new StringBuilder("select count(*) from "+ tblName);
			if(!string.IsNullOrEmpty(condition))
				sb.Append(" where " + condition);
           
            object o = this.ExecuteScalar( connectionString, CommandType.Text,sb.ToString(), null);
			return int.Parse( o.ToString() );
		}

        /// <summary>
        /// The result lands in a table named "ds". The connection is disposed before return, so the
        /// DataSet is disconnected.
        /// </summary>
        public DataSet ExecuteQuery( string connectionString, CommandType cmdType, string cmdText, params DbParameter[] cmdParms )
		{
			SqlCommand cmd = new SqlCommand();
			using (SqlConnection conn = new SqlConnection( connectionString ))
			{
                PrepareCommand( cmd, conn, null, cmdType, cmdText, cmdParms );
				using( SqlDataAdapter da = new SqlDataAdapter( cmd ) )
				{
					DataSet ds = new DataSet();
					da.Fill( ds, "ds");
					// Clearing the collection detaches the parameters, so the same SqlParameter
					// objects can later be added to another command; a parameter can belong to
					// only one collection at a time.
					cmd.Parameters.Clear();
					return ds;
				}
			}
		}

        /// <summary>
        /// trans must be non-null because its Connection is used. That connection stays open, and
        /// commit or rollback is left to the caller.
        /// </summary>
        public DataSet ExecuteQuery(DbTransaction trans, CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
		{
			SqlCommand cmd = new SqlCommand();
            PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, cmdParms);
			using( SqlDataAdapter da = new SqlDataAdapter( cmd ) )
			{
				DataSet ds = new DataSet();
				da.Fill( ds,"ds");
				cmd.Parameters.Clear();
				return ds;
			}
		}

        public int ExecuteNonQuery( string connectionString, CommandType cmdType, string cmdText, params DbParameter[] cmdParms )
		{
			SqlCommand cmd = new SqlCommand();
			using (SqlConnection conn = new SqlConnection( connectionString ))
			{
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
				// val is the number of affected rows that SQL Server reports.
				int val = cmd.ExecuteNonQuery();
				cmd.Parameters.Clear();
				return val;
			}
		}

        public int ExecuteNonQuery(DbTransaction trans, CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
		{
			SqlCommand cmd = new SqlCommand();
			PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, cmdParms);
			int val = cmd.ExecuteNonQuery();
			cmd.Parameters.Clear();
			return val;
		}

        public DbDataReader ExecuteReader( string connectionString, CommandType cmdType, string cmdText, params DbParameter[] cmdParms )
		{
			SqlCommand cmd = new SqlCommand();
			// conn is not wrapped in using because the reader still needs it after return;
			// CommandBehavior.CloseConnection closes it when the reader is closed.
			SqlConnection conn = new SqlConnection( connectionString );
			try
			{
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
				SqlDataReader rdr = cmd.ExecuteReader( CommandBehavior.CloseConnection );
				cmd.Parameters.Clear();
				return rdr;
			}
			catch(Exception ex)
			{
				// If preparing or executing fails, no reader owns the connection, so it is closed
				// here before the exception is rethrown.
				conn.Close();
				throw ex;
			}
		}

        public DbDataReader ExecuteReader(DbTransaction trans, CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
		{
			SqlCommand cmd = new SqlCommand();
			PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, cmdParms);
			// Without CloseConnection, closing this reader leaves the transaction's connection
			// open.
			SqlDataReader rdr = cmd.ExecuteReader();
			cmd.Parameters.Clear();
			return rdr;
		}

        public object ExecuteScalar( string connectionString, CommandType cmdType, string cmdText, params DbParameter[] cmdParms )
		{
			SqlCommand cmd = new SqlCommand();
			using (SqlConnection conn = new SqlConnection( connectionString ))
			{
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
				// ExecuteScalar returns the first column of the first row, or null when the result
				// has no rows.
				object val = cmd.ExecuteScalar();
				cmd.Parameters.Clear();
				return val;
			}
		}

        public object ExecuteScalar(DbTransaction trans, CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
		{
			SqlCommand cmd = new SqlCommand();
			PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, cmdParms);
			object val = cmd.ExecuteScalar();
			cmd.Parameters.Clear();
			return val;
		}
		#endregion

		/// <summary>
		/// 准备SqlCommand的执行
		/// </summary>
		/// <param name="cmd">Command对象</param>
		/// <param name="conn">Connection对象</param>
		/// <param name="trans">Transaction</param>
		/// <param name="cmdType">执行的Command类型</param>
		/// <param name="cmdText">执行的Command语句</param>
		/// <param name="cmdParms">执行Command的参数</param>
		private static void PrepareCommand(DbCommand cmd, DbConnection conn, DbTransaction trans, CommandType cmdType, string cmdText, DbParameter[] cmdParms)
		{
            // When parameters are given, every "?" and ":" in the text becomes "@", so "?id" or
            // ":id" in the text matches the SQL Server form "@id".
            if (cmdParms != null && cmdParms.Length > 0)
            {
                cmdText = cmdText.Replace("?", "@").Replace(":", "@");
            }
			
			// The connection is opened only if it is not already open, because the transaction
			// overloads pass in a connection that is already open.
			if (conn.State != ConnectionState.Open) conn.Open();
			cmd.Connection = conn;
			cmd.CommandText = cmdText;
			
			if (trans != null)
				cmd.Transaction = trans;
			
			cmd.CommandType = cmdType; 									
		
			if (cmdParms != null)
			{
				// Each DbParameter is cast to SqlParameter, so passing another provider's
				// parameter throws InvalidCastException. Parameter names are rewritten the same
				// way as the command text.
				foreach (SqlParameter parm in cmdParms)
				{
					parm.ParameterName = parm.ParameterName.Replace("?", "@").Replace(":", "@");
					cmd.Parameters.Add(parm);
				}
			}
		}
	}
}
