/*
 * Looks up the task that a task-detail id belongs to and returns it as JSON. ProcessRequest first
 * checks the taskdetailid request value and writes an error array, then returns early, when it is
 * missing, empty, not an integer or not above zero. It then queries the live detail and task
 * tables together with their history copies and writes the first row as a TaskModel inside a
 * susscssLogModel. When nothing is found or the query throws, it writes an errorLogModel holding
 * one faildLogModel message instead. Every response body is a one-element JSON array whose errno
 * is "0" for success and "-1" for failure.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using DBUtility;
using Newtonsoft.Json;
using System.Data;
using MySql.Data.MySqlClient;

namespace BRAVONOR.handle.task
{
    /// <summary>
    /// taskstate 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class Taskstate : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            // The body is JSON text even though the content type is plain text; callers read the
            // errno field to tell success from failure.
            context.Response.ContentType = "text/plain";
            // This default only lasts until validation; every path that reaches the query has
            // overwritten it with the request value.
            string taskDetailId = "0";
            // The HttpRequest indexer searches the query string, form fields, cookies and server
            // variables, so the id can arrive in either a GET or a POST field.
            if (context.Request["taskdetailid"] != "" && context.Request["taskdetailid"] != null)
            {
                // The raw string is kept and later bound to the query parameters; the parsed
                // integer is used only for the range check.
                taskDetailId = context.Request["taskdetailid"].ToString();
                int temtaskdetailid;
                // int.TryParse rejects text such as "abc" or "12.5" and values outside the Int32
                // range, which all fall to the else branch below.
                bool istemtaskdetailid= int.TryParse(taskDetailId,out temtaskdetailid);
                if (istemtaskdetailid==true)
                {
                    // Zero and negative ids such as "0" or "-3" parse fine but are refused here
                    // with the same message as unparseable input.
                    if (temtaskdetailid <=0)
                    {
                        // Each error response is a list holding one errorLogModel whose data list
                        // holds one faildLogModel, which serializes to
                        // [{"errno":"-1","data":[{"errorMessage":"..."}]}].
                        var errorModels = new List<errorLogModel>();
                        errorLogModel errorModel = new errorLogModel();
                        errorModel.errno = "-1";
                        errorModel.data = new List<faildLogModel>();
                        List<faildLogModel> errorDataModels = new List<faildLogModel>();
                        faildLogModel errorDataModel = new faildLogModel();
                        errorDataModel.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                        errorDataModels.Add(errorDataModel);
                        errorModel.data = errorDataModels;
                        errorModels.Add(errorModel);
                        context.Response.Write(JsonConvert.SerializeObject(errorModels));
                        // Returning here keeps the query from running with an invalid id.
                        return;
                    }
                }
                else
                {
                    // Non-numeric input gets the same error body as a non-positive number.
                    var errorModels = new List<errorLogModel>();
                    errorLogModel errorModel = new errorLogModel();
                    errorModel.errno = "-1";
                    errorModel.data = new List<faildLogModel>();
                    List<faildLogModel> errorDataModels = new List<faildLogModel>();
                    faildLogModel errorDataModel = new faildLogModel();
                    errorDataModel.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                    errorDataModels.Add(errorDataModel);
                    errorModel.data = errorDataModels;
                    errorModels.Add(errorModel);
                    context.Response.Write(JsonConvert.SerializeObject(errorModels));
                    return;
                }
            }
            else if (context.Request["taskdetailid"] == null || (context.Request["taskdetailid"] == "" && context.Request["taskdetailid"] != null))
            {
                // This branch is reached only when the first test failed, so the value here is
                // always null or empty; it reports the missing parameter with the same message.
                var errorModels = new List<errorLogModel>();
                errorLogModel errorModel = new errorLogModel();
                errorModel.errno = "-1";
                errorModel.data = new List<faildLogModel>();
                List<faildLogModel> errorDataModels = new List<faildLogModel>();
                faildLogModel errorDataModel = new faildLogModel();
                errorDataModel.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                errorDataModels.Add(errorDataModel);
                errorModel.data = errorDataModels;
                errorModels.Add(errorModel);
                context.Response.Write(JsonConvert.SerializeObject(errorModels));
                return;
            }

            try
            {
                // UNION stacks the live tables on their _history copies, so a detail id that now
                // sits only in history is still found. UNION also drops identical rows when the
                // same record is in both tables. Both WHERE clauses take the same id.
                string sql = @"
                    SELECT t.id as TaskID, t.TaskName, t.Workstatus, t.SubmitType, t.PickSet 
                    FROM tbl_autodialtaskdetail d 
                    LEFT JOIN tbl_autodialtask t ON d.TaskID=t.id 
                    WHERE d.Id = ? 

                    UNION 

                    SELECT t.id as TaskID, t.TaskName, t.Workstatus, t.SubmitType, t.PickSet 
                    FROM tbl_autodialtaskdetail_history d 
                    LEFT JOIN tbl_autodialtask_history t ON d.TaskID=t.id 
                    WHERE d.Id = ?";
                // There is one entry per ? placeholder, and both carry the same id string.
                var paras = new MySqlParameter[] {
                        new MySqlParameter("@Param1", System.Data.Odbc.OdbcType.Int) { Value = taskDetailId },
                        new MySqlParameter("@Param2", System.Data.Odbc.OdbcType.Int) { Value = taskDetailId }
                    };
                // MyEnum.DBDB runs the text command and hands back the result set as a DataSet.
                DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql, paras);
                // A null DataSet, or one without tables, is reported as a possible table problem
                // rather than as "not found".
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Only the first row is read, even when both halves of the UNION return a row.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        var susscssLogModels = new List<susscssLogModel>();
                        susscssLogModel susscssLogModel = new susscssLogModel();
                        susscssLogModel.errno = "0";
                        susscssLogModel.data = new List<TaskModel>();
                        List<TaskModel> susscssLogModeldatas = new List<TaskModel>();
                        TaskModel susscssLogModeldata = new TaskModel();
                        // Because of the LEFT JOIN, a detail row whose task is missing yields
                        // DBNull columns. DBNull.ToString() gives "", so those fields come back as
                        // empty strings instead of raising an error.
                        susscssLogModeldata.taskid = ds.Tables[0].Rows[0]["TaskID"]?.ToString() ?? "";
                        // The task name is passed through MyCode.iso8859_gb2312 before it is
                        // written out; the other columns are copied unchanged.
                        susscssLogModeldata.taskname = MyCode.iso8859_gb2312(ds.Tables[0].Rows[0]["TaskName"]?.ToString() ?? "");
                        susscssLogModeldata.state = ds.Tables[0].Rows[0]["Workstatus"]?.ToString() ?? "";
                        // The response's dialtype field is filled from the PickSet column.
                        susscssLogModeldata.dialtype= ds.Tables[0].Rows[0]["PickSet"]?.ToString() ?? "";
                        susscssLogModeldatas.Add(susscssLogModeldata);
                        susscssLogModel.data = susscssLogModeldatas;
                        susscssLogModels.Add(susscssLogModel);
                        context.Response.Write(JsonConvert.SerializeObject(susscssLogModels));
                    }
                    else
                    {
                        // The id passed validation but matched no row in either the live or the
                        // history detail table.
                        var errorModels = new List<errorLogModel>();
                        errorLogModel errorModel = new errorLogModel();
                        errorModel.errno = "-1";
                        errorModel.data = new List<faildLogModel>();
                        List<faildLogModel> errorDataModels = new List<faildLogModel>();
                        faildLogModel errorDataModel = new faildLogModel();
                        errorDataModel.errorMessage = "参数taskdetailid值不存在表tbl_autodialtaskdetail或表tbl_autodialtaskdetail_history里";
                        errorDataModels.Add(errorDataModel);
                        errorModel.data = errorDataModels;
                        errorModels.Add(errorModel);
                        context.Response.Write(JsonConvert.SerializeObject(errorModels));
                    }
                }
                else
                {
                    var errorModels = new List<errorLogModel>();
                    errorLogModel errorModel = new errorLogModel();
                    errorModel.errno = "-1";
                    errorModel.data = new List<faildLogModel>();
                    List<faildLogModel> errorDataModels = new List<faildLogModel>();
                    faildLogModel errorDataModel = new faildLogModel();
                    errorDataModel.errorMessage = "查询表task或者taskdetail或者detail_history有问题，是否已损坏";
                    errorDataModels.Add(errorDataModel);
                    errorModel.data = errorDataModels;
                    errorModels.Add(errorModel);
                    context.Response.Write(JsonConvert.SerializeObject(errorModels));

                }
            }
            catch (Exception ex)
            {
                // Any exception from the query, including a connection failure, is returned as an
                // error body carrying its message instead of propagating to ASP.NET.
                var errorModels = new List<errorLogModel>();
                errorLogModel errorModel = new errorLogModel();
                errorModel.errno = "-1";
                errorModel.data = new List<faildLogModel>();
                List<faildLogModel> errorDataModels = new List<faildLogModel>();
                faildLogModel errorDataModel = new faildLogModel();
                errorDataModel.errorMessage = "发生异常："+ex.Message;
                errorDataModels.Add(errorDataModel);
                errorModel.data = errorDataModels;
                errorModels.Add(errorModel);
                context.Response.Write(JsonConvert.SerializeObject(errorModels));

            }
        }

        public string getSuccessJsonStr()
        {
            return "";

        }


        public bool IsReusable
        {
            get
            {
                // Returning false tells ASP.NET not to reuse this handler instance for another
                // request.
                return false;
            }
        }
    }
    /// <summary>
    /// Success envelope: errno is "0" and data holds the single TaskModel built from the query row.
    /// </summary>
    public class susscssLogModel
    {

        public string errno { get; set; }
        public List<TaskModel> data { get; set; }

    }
    /// <summary>
    /// One task as sent to callers; every value is a string and is empty when its column was null.
    /// </summary>
    public class TaskModel
    {

        public string taskid { get; set; }
        public string taskname { get; set; }
        public string state { get; set; }
        public string dialtype { get; set; }

    }
    /// <summary>
    /// Failure envelope, also used by updateTaskState in the same namespace; errno is "-1" and data
    /// carries the message.
    /// </summary>
    public class errorLogModel
    {

        public string errno { get; set; }
        public List<faildLogModel> data { get; set; }

    }
    /// <summary>
    /// Holds one error message for the caller.
    /// </summary>
    public class faildLogModel
    {

        public string errorMessage { get; set; }

    }
}
