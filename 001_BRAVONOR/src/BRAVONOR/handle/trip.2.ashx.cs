/*
 * Plain-text handler that reads or sets the Logintype value of the tbl_user row chosen by logname.
 * The type parameter picks the branch: "0" writes the integer state and answers OK or NG, and any
 * other value reads Logintype back, or -1 when no row matches. Both type and logname are required,
 * while state is optional and falls back to "0".
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;

namespace BRAVONOR.handle
{
    /// <summary>
    /// Summary description for trip
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class trip : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            // These defaults apply when a parameter is absent, so a set request without state
            // stores Logintype 0.
            string type = "0";
            string logname = "";
            string state = "0";

            if (context.Request["type"] != "" && context.Request["type"] != null)
            {
                type = context.Request["type"].ToString();
            }
            else
            {
                context.Response.Write("type undefined");
                // Response.End stops the request here, so the later code never runs with a missing
                // type or logname.
                context.Response.End();
            }

            if (context.Request["logname"] != "" && context.Request["logname"] != null)
            {
                logname = context.Request["logname"].ToString();
            }
            else
            {
                context.Response.Write("logname undefined");
                context.Response.End();
            }

            if (context.Request["state"] != "" && context.Request["state"] != null)
            {
                state = context.Request["state"].ToString();
            }

            string sql = "";
            if (type == "0")
            {
                int stateValue;
                // A non-numeric state, such as "abc", gets NG before any SQL is built.
                if (!int.TryParse(state, out stateValue))
                {
                    context.Response.Write("NG");
                    return;
                }
                // Single quotes in logname are doubled so the name stays inside the SQL string
                // literal; OK means at least one row was updated.
                sql = string.Format("update tbl_user set Logintype={0} where logname='{1}'", stateValue, logname.Replace("'", "''"));
                int result = CommonMethod.EexcuteSql(sql);
                context.Response.Write(result > 0 ? "OK" : "NG");
            }
            else
            {
                // Any type other than "0", for example "1", takes this read branch.
                sql = string.Format("select Logintype from tbl_user where logname='{0}'", logname.Replace("'", "''"));
                DataSet ds = CommonMethod.ExecuteDataSet(sql);
                string ret = "-1";
                // With no matching user the table is empty and ret stays "-1"; with several
                // matches only the first row's value is written.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                { 
                    ret = ds.Tables[0].Rows[0]["Logintype"].ToString(); 
                }

                context.Response.Write(ret);
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
