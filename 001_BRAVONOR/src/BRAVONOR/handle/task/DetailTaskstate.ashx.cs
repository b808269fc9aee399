/*
 * Answers an HTTP request for one auto-dial task detail row, identified by the taskdetailid
 * request value, which HttpRequest's indexer looks up in the query string, form, cookies and
 * server variables. The handler first rejects a missing, empty, non-integer or non-positive id
 * before touching the database. It then queries the live detail table and its history table
 * together and reports phone, status and id from the first row. Every outcome is written as a JSON
 * array holding one object, including failures and exceptions. That object's errno is "0" with the
 * detail data, or "-1" with an errorMessage.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Data;

namespace BRAVONOR.handle.task
{
    /// <summary>
    /// DetailTaskstate 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class DetailTaskstate : IHttpHandler
    {

        /// <summary>
        /// Every path ends by writing exactly one JSON array and returning at once, so no second
        /// payload is ever appended to the body.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // The body is JSON but is labelled text/plain, so clients parse it themselves rather
            // than relying on the content type.
            context.Response.ContentType = "text/plain";
            // Placeholder until validation passes; the raw string, not the parsed integer, is what
            // gets passed to the query later.
            string taskdetailid = "0";
            // Null means the key is absent; empty means it was sent with no value. Both skip this
            // block and land in the error branch below.
            if (context.Request["taskdetailid"] != "" && context.Request["taskdetailid"] != null)
            {
                // The text is kept exactly as sent, so a value int.TryParse accepts with
                // surrounding whitespace, such as " 12", reaches the query in that form.
                taskdetailid = context.Request["taskdetailid"].ToString();
                int iTaskdetailid = 0;
                // TryParse fails for letters, decimals such as "1.5" and numbers outside Int32
                // range such as "3000000000"; all of them take the else branch.
                if (int.TryParse(taskdetailid, out iTaskdetailid))
                {
                    // Zero and negatives such as "0" or "-7" are refused, so only 1 and above
                    // reach the database.
                    if (iTaskdetailid <= 0)
                    {
                        // Error envelope: a one-element list whose object has errno "-1" and a
                        // data list with a single message. Every failure branch builds this same
                        // shape.
                        List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                        BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                        model.errno = "-1";
                        model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                        List<task.faildLogModel> fList = new List<task.faildLogModel>();
                        task.faildLogModel faildModel = new task.faildLogModel();
                        faildModel.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                        fList.Add(faildModel);
                        model.data = fList;
                        errorModel.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                        return;
                    }
                }
                else
                {
                    // Non-numeric input gets the same message as a non-positive number, so the
                    // response does not tell the two cases apart.
                    List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                    BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                    model.errno = "-1";
                    model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                    List<task.faildLogModel> fList = new List<task.faildLogModel>();
                    task.faildLogModel faildModel = new task.faildLogModel();
                    faildModel.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                    fList.Add(faildModel);
                    model.data = fList;
                    errorModel.Add(model);
                    context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                    return;
                }
            }

            else if (context.Request["taskdetailid"] == null || context.Request["taskdetailid"] == "" && context.Request["taskdetailid"] != null)
            {
                // Reached when the value is null or empty. Because && binds tighter than ||, the
                // condition reads as null, or empty and not null.
                List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                model.errno = "-1";
                model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                List<task.faildLogModel> fList = new List<task.faildLogModel>();
                task.faildLogModel faildModel = new task.faildLogModel();
                faildModel.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                fList.Add(faildModel);
                model.data = fList;
                errorModel.Add(model);
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                return;
            }

            // Any exception from the query or from reading the row becomes an errno "-1" response
            // carrying the exception message, instead of propagating out of the handler.
            try
            {
                // The UNION finds the id whichever table holds it. Identical rows present in both
                // tables collapse into one result row.
                string sql = @"
                    SELECT Phone, Status, Id 
                    FROM tbl_autodialtaskdetail 
                    WHERE Id = ? 
                    UNION 
                    SELECT Phone, Status, Id 
                    FROM tbl_autodialtaskdetail_history 
                    WHERE Id = ?";

                // The same id string is supplied once for each SELECT's placeholder.
                MySql.Data.MySqlClient.MySqlParameter[] param = new MySql.Data.MySqlClient.MySqlParameter[] 
                                                                    {
                                                                        new MySql.Data.MySqlClient.MySqlParameter("@Id1", taskdetailid),
                                                                        new MySql.Data.MySqlClient.MySqlParameter("@Id2", taskdetailid),
                                                                     };
                DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql, param);

                // A null DataSet or one with no tables gets its own message, distinct from a query
                // that ran but matched nothing.
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Only Rows[0] is read. If both tables hold the id with differing Phone or
                    // Status, UNION keeps both rows and the query sets no order between them.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        List<BRAVONOR.handle.task.susscssTaskDetailLogModel> list = new List<BRAVONOR.handle.task.susscssTaskDetailLogModel>();
                        BRAVONOR.handle.task.susscssTaskDetailLogModel model = new BRAVONOR.handle.task.susscssTaskDetailLogModel();
                        model.errno = "0";
                        model.data = new List<BRAVONOR.handle.task.TaskDetailModel>();
                        List<BRAVONOR.handle.task.TaskDetailModel> tList = new List<BRAVONOR.handle.task.TaskDetailModel>();
                        BRAVONOR.handle.task.TaskDetailModel tModel = new BRAVONOR.handle.task.TaskDetailModel();
                        // A NULL column arrives as DBNull, whose ToString is empty. With the ??
                        // fallback, each field is always a string and never null.
                        tModel.phone = ds.Tables[0].Rows[0]["Phone"]?.ToString() ?? "";
                        tModel.state = ds.Tables[0].Rows[0]["Status"]?.ToString() ?? "";
                        // The id echoed back comes from the database row, not from the request.
                        tModel.taskdetailid = ds.Tables[0].Rows[0]["Id"]?.ToString() ?? "";
                        tList.Add(tModel);
                        model.data = tList;
                        list.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(list));
                        return;
                    }
                    else
                    {
                        // The query ran, but neither the live table nor the history table contains
                        // this id.
                        List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                        BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                        model.errno = "-1";
                        model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                        List<task.faildLogModel> fList = new List<task.faildLogModel>();
                        task.faildLogModel faildModel = new task.faildLogModel();
                        faildModel.errorMessage = "参数taskdetailid值不存在表tbl_autodialtaskdetail里";
                        fList.Add(faildModel);
                        model.data = fList;
                        errorModel.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                        return;
                    }

                }
                else
                {
                    List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                    BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                    model.errno = "-1";
                    model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                    List<task.faildLogModel> fList = new List<task.faildLogModel>();
                    task.faildLogModel faildModel = new task.faildLogModel();
                    faildModel.errorMessage = "查询表明细表有问题，是否已损坏";
                    fList.Add(faildModel);
                    model.data = fList;
                    errorModel.Add(model);
                    context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                    return;
                }
            }
            catch (Exception ex)
            {
                // The exception message is appended to a fixed prefix, so the caller sees the
                // underlying error text.
                List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                model.errno = "-1";
                model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                List<task.faildLogModel> fList = new List<task.faildLogModel>();
                task.faildLogModel faildModel = new task.faildLogModel();
                faildModel.errorMessage = "发生异常：" + ex.Message;
                fList.Add(faildModel);
                model.data = fList;
                errorModel.Add(model);
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                return;
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request; the class
        /// holds no fields either way.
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
