/*
 * Handles an outside request that files a work-order notice for a company. Six values must each be
 * present and non-empty: entername, logname, password, orderno, url1 and describe. They are
 * checked in that order, and the first that fails ends the request with an error: message. The
 * company is then looked up by its account from entername and the user by logname and password,
 * and the notice row is inserted into tbl_ordernotice under the company's Id. Replies are plain
 * text: error: messages for failed checks, or [{'state':'OK'}] or [{'state':'NG'}] depending on
 * whether the insert changed a row.
 */
using DBUtility;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace BRAVONOR
{
    /// <summary>
    /// ordernotice 的摘要说明
    /// - entername    => aofax编号
    /// - logname      => 客服账号
    /// - password     => 客服密码
    /// - orderno      => 工单编号
    /// - url1         => 如果有附件上传附件获取到附件路径在传上附件路径
    /// * - describe       => 详述
    /// 
    /// 返回
    ///   失败： error:错误信息
    ///   成功： [{'state':'OK'}] 或 [{'state':'NG'}]
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class ordernotice : IHttpHandler
    {        

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // Request[] looks in the query string, form, cookies and server variables, so each
            // value may arrive by GET or by POST.
            if (context.Request["entername"] == "" || context.Request["entername"] == null)
            {
                context.Response.Write("error:renrovel number not be empty");
                context.Response.Flush();
                // CompleteRequest skips the remaining pipeline events but does not leave this
                // method, so the return is needed to stop the later checks and lookups.
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }
            if (context.Request["logname"] == "" || context.Request["logname"] == null)
            {
                context.Response.Write("error:username not be empty");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            if (context.Request["password"] == "" || context.Request["password"] == null)
            {
                context.Response.Write("error:password not be empty");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            if (context.Request["orderno"] == "" || context.Request["orderno"] == null)
            {
                context.Response.Write("error:orderno not be empty");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }
            if (context.Request["url1"] == "" || context.Request["url1"] == null)
            {
                context.Response.Write("error:url not be empty");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }
            if (context.Request["describe"] == "" || context.Request["describe"] == null)
            {
                context.Response.Write("error:describe not be empty");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }
            string sql = "";
            #region 判断aofax编号是否正确
            // The first row whose Acount exactly equals entername supplies the company Id that is
            // used as enterid in the insert.
            sql = "select Id from tbl_enterpriseu where Acount = @Acount";

            //内置参数
            MySqlParameter[] param0 = new MySqlParameter[]
            {
                new MySqlParameter("@Acount", MySqlDbType.VarChar) { Value = context.Request["entername"].ToString() },
            };

            DataSet dsdb0 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, param0);
            if (dsdb0.Tables[0] != null && dsdb0.Tables[0].Rows.Count > 0)
            {
                // The user must match on logname and password together; the query does not filter
                // by the company found above, so any matching row in tbl_user passes.
                sql = "select * from tbl_user where logname = @logname and password = @password";

                //内置参数
                MySqlParameter[] param1 = new MySqlParameter[]
                {
                    new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = context.Request["logname"].ToString() },
                    new MySqlParameter("@password", MySqlDbType.VarChar) { Value = context.Request["password"].ToString() },
                };

                DataSet dsdb1 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, param1);
                if (dsdb1.Tables[0] != null && dsdb1.Tables[0].Rows.Count > 0)
                {
                    // These three values are stored as sent, since only their presence was checked
                    // at the top.
                    string orderno= context.Request["orderno"].ToString();
                    string url1 = context.Request["url1"].ToString();
                    string describe1 = context.Request["describe"].ToString();

                    //1
                    #region 插入 tbl_ordernotice
                    sql = @"
                        insert into tbl_ordernotice(enterid, orderno, url, `describe`)
                        values(@enterid, @orderno, @url, @describe)";
                    //内置参数
                    MySqlParameter[] parambb0 = new MySqlParameter[]
                    {
                        new MySqlParameter("@enterid", MySqlDbType.Int32) { Value = dsdb0.Tables[0].Rows[0]["id"].ToString() },
                        new MySqlParameter("@orderno", MySqlDbType.VarChar) { Value = orderno },
                        new MySqlParameter("@url", MySqlDbType.VarChar) { Value = url1 },
                        new MySqlParameter("@describe", MySqlDbType.VarChar) { Value = describe1 },
                    };

                    // One inserted row gives OK, and zero affected rows gives NG. Database
                    // exceptions are not caught in this handler.
                    if (MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, parambb0) > 0)
                    {
                        context.Response.Write("[{'state':'OK'}]");
                        context.Response.Flush();
                        HttpContext.Current.ApplicationInstance.CompleteRequest();//意思是：完成响应客户端请求的所有事件。
                    }
                    else
                    {
                        context.Response.Write("[{'state':'NG'}]");
                        context.Response.Flush();
                        HttpContext.Current.ApplicationInstance.CompleteRequest();//意思是：完成响应客户端请求的所有事件。
                    }
                    #endregion
                }
                else
                {
                    // An unknown logname and a wrong password get the same message.
                    context.Response.Write("error:username or password isn't current");
                    context.Response.Flush();
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                }
            }
            else
            {
                // Reached when no tbl_enterpriseu row has this account.
                context.Response.Write("error:renrovel number isn't current");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
            #endregion
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request instead of
        /// reusing one.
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
