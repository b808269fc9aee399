/*
 * Changes the work status of the parent auto-dial task that owns a given detail row, using the
 * taskdetailid and workstatus request values. ProcessRequest validates taskdetailid first and
 * workstatus second, and reports only the first failure. It then looks up the detail in the live
 * tables only, left-joined to its parent task. When both ids come back, one UPDATE that joins the
 * two tables sets the parent's workstatus, and a fixed success JSON is written. Otherwise an error
 * reply says whether the detail row, its parent or the query result is missing. Replies reuse the
 * errorLogModel and faildLogModel types declared next to the Taskstate handler.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Collections.Generic;
using Newtonsoft.Json;
using DBUtility;

namespace BRAVONOR.handle.task
{
    /// <summary>
    /// updateTaskState 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class updateTaskState : IHttpHandler
    {

        /// <summary>
        /// Validation failures return early, so the database is touched only after both parameters
        /// have passed, and each path writes one JSON array.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            /// <param name="taskdetailid">子任务Id</param>
            string taskdetailid = "0";
            // Same rule as the Taskstate handler: taskdetailid must parse as an int greater than
            // zero. For example "7" passes, while "0", "-1", "7x" or a value beyond the int range
            // fail with one shared message.
            if (context.Request["taskdetailid"] != "" && context.Request["taskdetailid"] != null)
            { //taskdetailid
                taskdetailid = context.Request["taskdetailid"].ToString();
                int iTaskdetailid;
                if (int.TryParse(taskdetailid, out iTaskdetailid))
                {
                    if (iTaskdetailid <= 0)
                    {
                        // The error reply serializes as a one-element array:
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
            /// <param name="workstatus">任务状态</param>
            string workstatus = "";
            // workstatus is checked only after taskdetailid has passed, so a request that is bad
            // in both ways gets the taskdetailid error.
            if (context.Request["workstatus"] != "" && context.Request["workstatus"] != null)
            { //workstatus
                workstatus = context.Request["workstatus"].ToString();
                int iWorkstatus;
                if (int.TryParse(workstatus, out iWorkstatus))
                {
                    // Only 0, 2, 3 and 4 are accepted. 1 and any other integer, such as 5 or -2,
                    // fall to the default branch and are rejected.
                    switch (iWorkstatus)
                    {
                        case 0:
                        case 2:
                        case 3:
                        case 4:
                            // Accepted values leave the switch, and workstatus still holds the
                            // original request text for the UPDATE.
                            break;
                        default:
                            List<errorLogModel> forLogData = new List<errorLogModel>();
                            errorLogModel forLogDataModel = new errorLogModel();
                            forLogDataModel.errno = "-1";
                            forLogDataModel.data = new List<faildLogModel>();
                            List<faildLogModel> errorModel = new List<faildLogModel>();
                            faildLogModel errorModelStr = new faildLogModel();
                            errorModelStr.errorMessage = "参数workstatus值输入不对！任务状态只能是0,2,3,4的数字之一";
                            errorModel.Add(errorModelStr);
                            forLogDataModel.data = errorModel;
                            forLogData.Add(forLogDataModel);
                            context.Response.Write(JsonConvert.SerializeObject(forLogData));
                            return;
                    }
                }
                else
                {
                    // Non-numeric text, or a number outside the int range, gets the same message
                    // as an integer outside the accepted set.
                    List<errorLogModel> forLogData = new List<errorLogModel>();
                    errorLogModel forLogDataModel = new errorLogModel();
                    forLogDataModel.errno = "-1";
                    forLogDataModel.data = new List<faildLogModel>();
                    List<faildLogModel> errorModel = new List<faildLogModel>();
                    faildLogModel errorModelStr = new faildLogModel();
                    errorModelStr.errorMessage = "参数workstatus值输入不对！任务状态只能是0,2,3,4的数字之一";
                    errorModel.Add(errorModelStr);
                    forLogDataModel.data = errorModel;
                    forLogData.Add(forLogDataModel);
                    context.Response.Write(JsonConvert.SerializeObject(forLogData));
                    return;
                }

            }
            else if (context.Request["workstatus"] == null || (context.Request["workstatus"] == "" && context.Request["workstatus"] != null))
            {
                List<errorLogModel> forLogData = new List<errorLogModel>();
                errorLogModel forLogDataModel = new errorLogModel();
                forLogDataModel.errno = "-1";
                forLogDataModel.data = new List<faildLogModel>();
                List<faildLogModel> errorModel = new List<faildLogModel>();
                faildLogModel errorModelStr = new faildLogModel();
                errorModelStr.errorMessage = "参数workstatus值输入不对！任务状态只能是0,2,3,4的数字之一";
                errorModel.Add(errorModelStr);
                forLogDataModel.data = errorModel;
                forLogData.Add(forLogDataModel);
                context.Response.Write(JsonConvert.SerializeObject(forLogData));
                return;
            }
            // Exceptions from either the lookup or the UPDATE are caught below and turned into an
            // error reply.
            try
            {
                // Only the live detail table is searched, so an id that exists only in the history
                // tables gets the not-found reply. The left join keeps the detail row even with no
                // matching parent, leaving taskID as DBNull.
                string strSql = @"select t.Id as taskID,d.Id as detailTaskId from tbl_autodialtaskdetail d left join tbl_autodialtask t on t.Id=d.TaskID where d.Id=" + taskdetailid; //子任务id
                System.Data.DataSet datasetT = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, strSql);
                if (datasetT != null && datasetT.Tables.Count > 0)
                {
                    // At least one row means the detail id exists; only the first row is
                    // inspected.
                    if (datasetT.Tables[0].Rows.Count > 0)
                    {
                        // DBNull.ToString() gives an empty string, so an empty taskID means the
                        // left join found no parent task for this detail row.
                        if ((datasetT.Tables[0].Rows[0]["taskID"]?.ToString() ?? "") != "")
                        {
                            // detailTaskId is the matched d.Id itself; the update runs only when
                            // both ids are present.
                            if ((datasetT.Tables[0].Rows[0]["detailTaskId"]?.ToString() ?? "") != "")
                            {
                                // The UPDATE names both tables and joins them in its WHERE clause,
                                // so only the parent task linked to this detail id changes. Both
                                // values are the validated request strings concatenated into the
                                // statement.
                                string strUSql = "update tbl_autodialtask t,tbl_autodialtaskdetail d set t.workstatus=" + workstatus + " where t.Id=d.TaskID and d.Id=" + taskdetailid;
                                // The affected-row count is not read, so the success reply below
                                // is written whenever the statement runs without throwing, even if
                                // nothing changed.
                                MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, strUSql);
                                // The success reply is a literal string rather than a serialized
                                // model: errno "0" with an empty data array.
                                context.Response.Write("[{\"errno\":\"0\",\"data\":[]}]");
                            }
                        }
                        // The detail row was found but its parent task is missing, so nothing is
                        // updated and the error explains the broken link.
                        if ((datasetT.Tables[0].Rows[0]["taskID"]?.ToString() ?? "") == "" && (datasetT.Tables[0].Rows[0]["detailTaskId"]?.ToString() ?? "") != "")
                        {
                            List<errorLogModel> forLogData = new List<errorLogModel>();
                            errorLogModel forLogDataModel = new errorLogModel();
                            forLogDataModel.errno = "-1";
                            forLogDataModel.data = new List<faildLogModel>();
                            List<faildLogModel> errorModel = new List<faildLogModel>();
                            faildLogModel errorModelStr = new faildLogModel();
                            errorModelStr.errorMessage = "参数taskdetailid值不对，从子任务表查到的主任务Id不在表主任务里";
                            errorModel.Add(errorModelStr);
                            forLogDataModel.data = errorModel;
                            forLogData.Add(forLogDataModel);
                            context.Response.Write(JsonConvert.SerializeObject(forLogData));
                        }
                    }
                    else
                    {
                        // No live detail row has this id, so no update is attempted.
                        List<errorLogModel> forLogData = new List<errorLogModel>();
                        errorLogModel forLogDataModel = new errorLogModel();
                        forLogDataModel.errno = "-1";
                        forLogDataModel.data = new List<faildLogModel>();
                        List<faildLogModel> errorModel = new List<faildLogModel>();
                        faildLogModel errorModelStr = new faildLogModel();
                        errorModelStr.errorMessage = "参数taskdetailid值不存在表tbl_autodialtaskdetail里";
                        errorModel.Add(errorModelStr);
                        forLogDataModel.data = errorModel;
                        forLogData.Add(forLogDataModel);
                        context.Response.Write(JsonConvert.SerializeObject(forLogData));
                    }
                }
                else
                {
                    // A null dataset or one with no tables is reported separately from the
                    // no-match case.
                    List<errorLogModel> forLogData = new List<errorLogModel>();
                    errorLogModel forLogDataModel = new errorLogModel();
                    forLogDataModel.errno = "-1";
                    forLogDataModel.data = new List<faildLogModel>();
                    List<faildLogModel> errorModel = new List<faildLogModel>();
                    faildLogModel errorModelStr = new faildLogModel();
                    errorModelStr.errorMessage = "查询表tbl_autodialtaskdetail有问题，是否已损坏";
                    errorModel.Add(errorModelStr);
                    forLogDataModel.data = errorModel;
                    forLogData.Add(forLogDataModel);
                    context.Response.Write(JsonConvert.SerializeObject(forLogData));
                }
            }
            catch (Exception ex)
            {
                // If the UPDATE itself throws, the success reply has not been written yet, so the
                // client receives only this error.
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
        /// Returning false makes ASP.NET create a new handler instance for each request instead of
        /// reusing this one.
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
