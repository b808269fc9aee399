/*
 * Answers an HTTP lookup: given a taskdetailid request value, it finds the parent auto-dial task
 * of that detail row in either the live or the history tables, then writes the task's id, name,
 * work status and pick setting as JSON. ProcessRequest first validates the parameter and stops
 * with an error reply when it is missing, empty, non-numeric or not above zero. Only then does it
 * run one UNION query and branch on whether the dataset and its first table have rows. Every reply
 * is a JSON array holding one object with an errno string ("0" on success, "-1" on error) and a
 * data list. susscssLogModel carries TaskModel rows and errorLogModel carries faildLogModel
 * messages; the error types are also used by the updateTaskState handler in the same namespace.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRAVONOR.handle.task
{
    /// <summary>
    /// Taskstate 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class Taskstate : IHttpHandler
    {

        /// <summary>
        /// Each path writes exactly one JSON body. The three validation branches together cover
        /// every possible taskdetailid value, so the try block is reached only after the text
        /// parsed as an int greater than zero.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // The body is JSON text even though the content type says plain text, so clients must
            // parse it themselves.
            context.Response.ContentType = "text/plain";
            /// <param name="taskdetailid">子任务Id</param>
            string taskdetailid = "0";
            // Non-null, non-empty values go on to the numeric checks: for example "12" passes, "0"
            // and "-3" fail the positive check, and "abc" fails TryParse.
            if (context.Request["taskdetailid"] != "" && context.Request["taskdetailid"] != null)
            { //taskdetailid
                // The raw request string, not the parsed integer, is what gets concatenated into
                // the SQL below.
                taskdetailid = context.Request["taskdetailid"].ToString();
                int iTaskdetailid;
                if (int.TryParse(taskdetailid, out iTaskdetailid))
                {
                    if (iTaskdetailid <= 0)
                    {
                        // Error replies wrap one errorLogModel holding a single message in a
                        // one-element list, which serializes as
                        // [{"errno":"-1","data":[{"errorMessage":"..."}]}].
                        List<errorLogModel> forLogData = new List<errorLogModel>();
                        errorLogModel forLogDataModel = new errorLogModel();
                        forLogDataModel.errno = "-1";
                        forLogDataModel.data = new List<faildLogModel>();
                        List<faildLogModel> errorModel = new List<faildLogModel>();
                        faildLogModel errorModelStr = new faildLogModel();
                        errorModelStr.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                        errorModel.Add(errorModelStr);
                        forLogDataModel.data = errorModel;
                        forLogData.Add(forLogDataModel);
                        context.Response.Write(JsonConvert.SerializeObject(forLogData));
                        return;
                    }
                }
                else
                {
                    // TryParse fails for non-numeric text and for numbers outside the int range,
                    // such as "99999999999"; both get the same message as the zero-or-negative
                    // case.
                    List<errorLogModel> forLogData = new List<errorLogModel>();
                    errorLogModel forLogDataModel = new errorLogModel();
                    forLogDataModel.errno = "-1";
                    forLogDataModel.data = new List<faildLogModel>();
                    List<faildLogModel> errorModel = new List<faildLogModel>();
                    faildLogModel errorModelStr = new faildLogModel();
                    errorModelStr.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                    errorModel.Add(errorModelStr);
                    forLogDataModel.data = errorModel;
                    forLogData.Add(forLogDataModel);
                    context.Response.Write(JsonConvert.SerializeObject(forLogData));
                    return;
                }
            }
            else if (context.Request["taskdetailid"] == null || (context.Request["taskdetailid"] == "" && context.Request["taskdetailid"] != null))
            {
                List<errorLogModel> forLogData = new List<errorLogModel>();
                errorLogModel forLogDataModel = new errorLogModel();
                forLogDataModel.errno = "-1";
                forLogDataModel.data = new List<faildLogModel>();
                List<faildLogModel> errorModel = new List<faildLogModel>();
                faildLogModel errorModelStr = new faildLogModel();
                errorModelStr.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                errorModel.Add(errorModelStr);
                forLogDataModel.data = errorModel;
                forLogData.Add(forLogDataModel);
                context.Response.Write(JsonConvert.SerializeObject(forLogData));
                return;
            }
            // Any exception from building or running the query, or from reading the row, becomes
            // an error reply instead of propagating to ASP.NET.
            try
            {
                // The detail id is matched in the live tables first. The left join keeps the
                // detail row even when no parent task matches, leaving the task columns as DBNull.
                string strSql = @"select t.id as TaskID,t.TaskName,t.Workstatus,t.SubmitType,t.PickSet from tbl_autodialtaskdetail d left join tbl_autodialtask t on d.TaskID=t.id where d.Id=" + taskdetailid; //子任务id
                // UNION appends the same lookup against the history tables and drops rows that are
                // identical across both, so a detail id found in either place yields a result.
                strSql += " UNION select t.id as TaskID,t.TaskName,t.Workstatus,t.SubmitType,t.PickSet from tbl_autodialtaskdetail_history d left join tbl_autodialtask_history t on d.TaskID=t.id where d.Id=" + taskdetailid; //子任务id
                System.Data.DataSet datasetT = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, strSql);
                // A null dataset or one with no tables is reported as a query problem, which is
                // kept apart from the no-rows case.
                if (datasetT != null && datasetT.Tables.Count > 0)
                {
                    if (datasetT.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is read, even if the UNION returns several, for
                        // example when the id exists in both the live and the history tables with
                        // different task values.
                        List<susscssLogModel> forLogData = new List<susscssLogModel>();
                        susscssLogModel forLogDataModel = new susscssLogModel();
                        forLogDataModel.errno = "0";
                        forLogDataModel.data = new List<TaskModel>();
                        List<TaskModel> taskModels = new List<TaskModel>();
                        TaskModel taskModel = new TaskModel();
                        // A NULL column comes back as DBNull, whose ToString gives an empty
                        // string, so every field ends up as a string.
                        taskModel.taskid = datasetT.Tables[0].Rows[0]["TaskID"]?.ToString()??"";
                        // The task name goes through MyCode.iso8859_gb2312 before it is
                        // serialized; the other fields are copied as plain text.
                        taskModel.taskname = MyCode.iso8859_gb2312(datasetT.Tables[0].Rows[0]["TaskName"]?.ToString()??"");
                        taskModel.state = datasetT.Tables[0].Rows[0]["Workstatus"]?.ToString()??"";
                        // In the reply, dialtype comes from the PickSet column and state comes
                        // from Workstatus.
                        taskModel.dialtype = datasetT.Tables[0].Rows[0]["PickSet"]?.ToString()??"";
                        taskModels.Add(taskModel);
                        forLogDataModel.data = taskModels;
                        forLogData.Add(forLogDataModel);
                        context.Response.Write(JsonConvert.SerializeObject(forLogData));
                    }
                    else
                    {
                        // The query ran and returned a table, but no detail row matched in either
                        // the live or the history detail table.
                        List<errorLogModel> forLogData = new List<errorLogModel>();
                        errorLogModel forLogDataModel = new errorLogModel();
                        forLogDataModel.errno = "-1";
                        forLogDataModel.data = new List<faildLogModel>();
                        List<faildLogModel> errorModel = new List<faildLogModel>();
                        faildLogModel errorModelStr = new faildLogModel();
                        errorModelStr.errorMessage = "参数taskdetailid值不存在表tbl_autodialtaskdetail或表tbl_autodialtaskdetail_history里";
                        errorModel.Add(errorModelStr);
                        forLogDataModel.data = errorModel;
                        forLogData.Add(forLogDataModel);
                        context.Response.Write(JsonConvert.SerializeObject(forLogData));
                    }
                }
                else
                {
                    List<errorLogModel> forLogData = new List<errorLogModel>();
                    errorLogModel forLogDataModel = new errorLogModel();
                    forLogDataModel.errno = "-1";
                    forLogDataModel.data = new List<faildLogModel>();
                    List<faildLogModel> errorModel = new List<faildLogModel>();
                    faildLogModel errorModelStr = new faildLogModel();
                    errorModelStr.errorMessage = "查询表tbl_autodialtask或者tbl_autodialtaskdetail或者tbl_autodialtaskdetail_history有问题，是否已损坏";
                    errorModel.Add(errorModelStr);
                    forLogDataModel.data = errorModel;
                    forLogData.Add(forLogDataModel);
                    context.Response.Write(JsonConvert.SerializeObject(forLogData));
                }
            }
            catch (Exception ex)
            {
                // The exception message follows a fixed prefix, so this reply has the same shape
                // as the other error replies.
                List<errorLogModel> forLogData = new List<errorLogModel>();
                errorLogModel forLogDataModel = new errorLogModel();
                forLogDataModel.errno = "-1";
                forLogDataModel.data = new List<faildLogModel>();
                List<faildLogModel> errorModel = new List<faildLogModel>();
                faildLogModel errorModelStr = new faildLogModel();
                errorModelStr.errorMessage = "发生异常：" + ex.Message;
                errorModel.Add(errorModelStr);
                forLogDataModel.data = errorModel;
                forLogData.Add(forLogDataModel);
                context.Response.Write(JsonConvert.SerializeObject(forLogData));
            }
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public string getSuccessJsonStr()
        {
            string json = "";
            return json;
        }

        /// <summary>
        /// Returning false tells ASP.NET not to reuse this instance for another request, so each
        /// request gets a new handler object.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// susscssLogModel 的摘要说明
    /// </summary>
    public class susscssLogModel
    {
        /// <summary>
        /// Set to "0" wherever this model is written; failures use errorLogModel instead.
        /// </summary>
        public string errno { set; get; }
        /// <summary>
        /// Holds the single TaskModel built from the first result row.
        /// </summary>
        public List<TaskModel> data { set; get; }
    }
    public class TaskModel
    {
        /// <summary>
        /// All four values are strings, including the numeric id and status code, and a NULL
        /// database value appears as an empty string.
        /// </summary>
        public string taskid { set; get; }
        public string taskname { set; get; }
        public string state { set; get; }
        public string dialtype { set; get; }
    }

    /// <summary>
    /// errorLogModel 的摘要说明
    /// </summary>
    public class errorLogModel
    {
        /// <summary>
        /// Set to "-1" for every error reply in both handlers.
        /// </summary>
        public string errno { set; get; }
        /// <summary>
        /// Each error reply built in these handlers puts exactly one message in this list.
        /// </summary>
        public List<faildLogModel> data { set; get; }
    }
    public class faildLogModel
    {
        public string errorMessage { set; get; }
    }
}
