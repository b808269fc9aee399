/*
 * Answers a plain-text HTTP request that sets or reads the Logintype column of a tbl_user row,
 * which the comment on its default marks as fixed device versus business-trip device. The type and
 * logname parameters must be present and non-empty; otherwise an error text is written and
 * processing stops before the database is touched. When type is "0", a parameterised UPDATE goes
 * through MyEnum.DBDB, and the reply is "OK" if a row changed and "NG" if none did. For any other
 * type, a SELECT through CommonMethod.ExecuteDataSetnew returns the stored Logintype, with "-1"
 * meaning no match.
 */
using System;
using System.Data;
using System.Web;
using DBUtility;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Web.Services;
using System.Data.Common;

namespace BRAVONOR.handle
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class trip : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string type = "0";//type是0我把自己的状态改成1，1是查询自己状态
            string logname = "";
            // When state is omitted, an update writes 0.
            string state = "0";//0是固有设备1是出差设备
            if (context.Request["type"] != "" && context.Request["type"] != null)
            {
                type = context.Request["type"].ToString();
            }
            else
            {
                context.Response.Write("type undefined");
                context.Response.Flush();
                // The return after CompleteRequest is what actually prevents the query below from
                // running.
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }
            if (context.Request["logname"] != "" && context.Request["logname"] != null)
            {
                logname = context.Request["logname"].ToString();
            }
            else
            {
                context.Response.Write("logname undefined");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }
            if (context.Request["state"] != "" && context.Request["state"] != null)
            {
                state = context.Request["state"].ToString();
            }
            string sql = "";
            // A type such as "1" or "x" reads; only "0" writes.
            if (type == "0")
            {
                sql = @"
                    UPDATE tbl_user 
                    SET Logintype = @Logintype 
                    WHERE logname = @logname";
                // The request string is placed in an Int32-typed parameter as it is.
                MySqlParameter[] parameters = {
                    new MySqlParameter("@Logintype", MySqlDbType.Int32) { Value = state },
                    new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = logname }
                };
                int result = MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, parameters);
                // Zero affected rows, for example an unknown logname, gives "NG".
                context.Response.Write(result > 0 ? "OK" : "NG");
            }
            else
            {
                sql = @"
                    SELECT Logintype 
                    FROM tbl_user 
                    WHERE logname = @logname";

                MySqlParameter[] parameters = {
                            new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = logname }
                        };
                DataSet ds = CommonMethod.ExecuteDataSetnew(sql, parameters);
                string result = "-1";
                // A null DataSet, no tables or no rows all leave result at "-1".
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first matching row is read.
                    result = ds.Tables[0].Rows[0]["Logintype"].ToString();
                }
                context.Response.Write(result);
            }





        }

        /// <summary>
        /// False tells ASP.NET to use a fresh handler instance for each request.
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
