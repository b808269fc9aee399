/*
 * Records an order notice for a company account after checking the caller's account, user name and
 * password. The six fields entername, logname, password, orderno, url1 and describe must all be
 * non-empty. The account must match an Acount row in tbl_enterpriseu, and logname with password
 * must match a row in tbl_user. The enterprise Id, orderno, url1 and describe are then inserted
 * into tbl_ordernotice, and the reply is a single-quoted JSON-like state of OK or NG. Each failure
 * writes one plain-text error and ends the response.
 */
using System.Web;
using System.Web.Services;
using System.Data.Odbc;
using System.Data;
using BRAVONOR.CN.Renrovel.Transfor;

namespace BRAVONOR
{
    /// <summary>
    /// Summary description for ordernotice
    /// </summary>
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [WebService(Namespace = "http://tempuri.org/")]
    public class ordernotice : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            
            // Response.End stops the request, so the checks run in this order and only the first
            // missing field is reported.
            if (context.Request["entername"] == "" || context.Request["entername"]==null)
            {
                context.Response.Write("error:renrovel number not be empty");
                context.Response.End();
            }
            if (context.Request["logname"] == "" || context.Request["logname"]== null)
            {
                context.Response.Write("error:username not be empty");
                context.Response.End();
            }
            if (context.Request["password"] == "" || context.Request["password"]==null)
            {
                context.Response.Write("error:password not be empty");
                context.Response.End();
            }
            if (context.Request["orderno"] == "" || context.Request["orderno"]==null)
            {
                context.Response.Write("error:orderno not be empty");
                context.Response.End();
            }
            if (context.Request["url1"] == "" || context.Request["url1"]==null)
            {
                context.Response.Write("error:url not be empty");
                context.Response.End();
            }
            if (context.Request["describe"] == "" || context.Request["describe"]==null)
            {
                context.Response.Write("error:describe not be empty");
                context.Response.End();
            }
            
            string sql = "";
            sql = "select Id from tbl_enterpriseu where Acount=? ";
            DataSet dset = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql, new OdbcParameter[] { new OdbcParameter("@acount", context.Request["entername"].ToString()) });
            // Only the first matching enterprise row is used; its Id becomes the notice's enterid.
            if (dset.Tables[0] != null && dset.Tables[0].Rows.Count > 0)
            { 
                //验证是否有用户名和密码
                sql = "select * from tbl_user where logname=? and password=?";
                // Both values are passed as parameters and compared directly with the stored
                // password column.
                DataSet dset2 = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql, new OdbcParameter[] { new OdbcParameter("@logname", context.Request["logname"].ToString()), new OdbcParameter("@password", context.Request["password"].ToString()) });
                if (dset2.Tables[0] != null && dset2.Tables[0].Rows.Count > 0)
                {
                    string orderno = context.Request["orderno"].ToString();
                    string url = context.Request["url1"].ToString();
                    string describe = context.Request["describe"].ToString();

                    // describe is back-quoted because DESCRIBE is a reserved word in MySQL.
                    sql = "insert into tbl_ordernotice(enterid,orderno,url,`describe`)values(?,?,?,?)";
                    // DataRow column lookup falls back to a case-insensitive match, so "id" reads
                    // the selected Id column.
                    int cnt = MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, sql, new OdbcParameter[] {
                                                                          new OdbcParameter("@enterid", dset.Tables[0].Rows[0]["id"].ToString())
                                                                        , new OdbcParameter("@orderno", orderno)
                                                                        , new OdbcParameter("@url", url)
                                                                        , new OdbcParameter("@describe", describe) });
                    // cnt is the number of rows the insert affected; zero gives the NG state.
                    if (cnt > 0)
                    {
                        context.Response.Write("[{'state':'OK'}]");
                        context.Response.End();
                    }
                    else
                    {
                        context.Response.Write ("[{'state':'NG'}]");
                        context.Response.End();
                    }
                }
                else
                {
                    context.Response.Write("error:username or password isn't current");
                    context.Response.End();
                }
            }
            else
            {
                context.Response.Write("error:renrovel number isn't current");
                context.Response.End();
            }
            context.Response.Write("Hello World");
        }

        /// <summary>
        /// False makes ASP.NET create a new handler instance for each request.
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
