/*
 * Reads or sets the state column of a tbl_user row chosen by logname, replying in plain text. type
 * and logname are required. The user must exist, or the reply is "-2". type "0" writes the given
 * state (default "1") and replies "OK" or "NG". Any other type returns the stored state, or "-1"
 * if no row comes back.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;

namespace BRAVONOR.handle
{
    /// <summary>
    /// setstate 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class setstate : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
           
            string type = "0";   //更新到数据库
            string logName = "";
            string strState = "1";

            // A missing or empty type stops the request with "type undefined"; logname is handled
            // the same way below.
            if (context.Request["type"] != "" && context.Request["type"] != null)
            {
                type = context.Request["type"].ToString();
            }
            else
            {
                context.Response.Write("type undefined");
                context.Response.Flush();
                // CompleteRequest skips the remaining pipeline events, but the return is still
                // needed to leave this method.
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            if (context.Request["logname"] != "" && context.Request["logname"] != null)
            {
                logName = context.Request["logname"].ToString();
            }
            else
            {
                context.Response.Write("logname undefined");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            // state is optional and only used when type is "0"; without it the user's state is set
            // to "1".
            if (context.Request["state"] != "" && context.Request["state"] != null)
            {
                strState = context.Request["state"].ToString();
            }

            string strSql = "";
            {
                // The existence check goes through CommonMethod, while the update and read use
                // MyEnum.DBDB.
                strSql = "select logname from tbl_user where logname = @logname";
                MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@logname", logName)};

                DataSet dstemp = CommonMethod.ExecuteDataSetnew(strSql, parameters);
                if (dstemp == null || 
                    dstemp.Tables.Count <= 0 || 
                    dstemp.Tables[0].Rows.Count <= 0)
                {
                    // Unlike the checks above, this branch neither flushes nor calls
                    // CompleteRequest.
                    context.Response.Write("-2");
                    return;
                }
            }

            // Only the exact string "0" writes; "1", "get" or any other value falls through to the
            // read.
            if (type == "0")    //更新状态
            {
                strSql = @"
                UPDATE tbl_user 
                SET state = @state 
                WHERE logname = @logname";
                MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@state", MySql.Data.MySqlClient.MySqlDbType.Int32) { Value =  strState},
					new MySql.Data.MySqlClient.MySqlParameter("@logname", MySql.Data.MySqlClient.MySqlDbType.VarChar) { Value =  logName}};
                int nResult = MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strSql, parameters);

                // "OK" means at least one row was affected.
                context.Response.Write(nResult > 0 ? "OK" : "NG");
                return;
            }
            
            //获取状态
            {
                strSql = @"
                    SELECT state 
                    FROM tbl_user 
                    WHERE logname = @logname";
                MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@logname", MySql.Data.MySqlClient.MySqlDbType.VarChar) { Value =  logName}};
                DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql, parameters);

                // Stays "-1" when the select finds no row, for example if the user was removed
                // after the existence check.
                string state = "-1";
                
                if(ds != null && 
                    ds.Tables.Count > 0 &&
                    ds.Tables[0].Rows.Count > 0)
                {
                    // A DBNull state becomes an empty string.
                    state = ds.Tables[0].Rows[0]["state"].ToString();
                }
 
                context.Response.Write(state);
                return;
            }
        }
        
        /// <summary>
        /// False, so each request gets a new handler.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
