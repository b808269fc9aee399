/*
 * Changes the work status of the task that a task-detail id belongs to. ProcessRequest validates
 * two request values in order: taskdetailid must be an integer above zero, and workstatus must be
 * one of 0, 2, 3 or 4. At the first failure it answers with an error array and returns. It then
 * checks that the detail row exists in tbl_autodialtaskdetail and that its task exists in
 * tbl_autodialtask, and only then runs an UPDATE that writes the new status onto the task row.
 * Responses reuse the errorLogModel and faildLogModel envelopes declared beside the Taskstate
 * handler; success has errno "0" and an empty data list.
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
    /// updateTaskState 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class updateTaskState : IHttpHandler
    {
        //修改任务执行状态
        public void ProcessRequest(HttpContext context)
        {
            // The body is JSON despite the plain-text content type, and every exit writes a
            // one-element array with an errno field. For example, taskdetailid=17 and
            // workstatus=3, where detail 17 belongs to task 5, sets task 5's workstatus to 3 and
            // writes [{"errno":"0","data":[]}].
            context.Response.ContentType = "text/plain";
            // This default is overwritten by the request value on every path that gets past
            // validation.
            string taskDetailId = "0";
            // Same checks as in Taskstate: a missing, empty, non-integer or non-positive id gets
            // the same error message.
            if (context.Request["taskdetailid"] != "" && context.Request["taskdetailid"] != null)
            {
                // The raw string is kept and later bound to both queries; the parsed integer is
                // used only for the range check.
                taskDetailId = context.Request["taskdetailid"].ToString();
                int temtaskdetailid;
                bool istemtaskdetailid = int.TryParse(taskDetailId, out temtaskdetailid);
                if (istemtaskdetailid == true)
                {
                    // Ids such as "0" or "-8" parse but are refused.
                    if (temtaskdetailid <= 0)
                    {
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
                else
                {
                    // Text that int.TryParse cannot read, such as "abc" or a number beyond the
                    // Int32 range, ends here.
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
                // This branch is reached only when taskdetailid is null or empty, since the first
                // test covered every other value.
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


            // workstatus is checked only after taskdetailid passes, so a request that is wrong in
            // both gets only the taskdetailid error.
            string workstatus = "";
            if (context.Request["workstatus"] != "" && context.Request["workstatus"] != null)
            {
                workstatus = context.Request["workstatus"].ToString();
                int tempworkstatus;
                // As with the id, the raw text is what gets bound later; the parsed value only
                // drives the switch.
                bool istempworkstatus = int.TryParse(workstatus, out tempworkstatus);
                if (istempworkstatus == true)
                {
                    // Values 0, 2, 3 and 4 break out and go on to the query. Any other integer,
                    // for instance 1 or 5, is refused with the message that lists the allowed
                    // values.
                    switch (tempworkstatus)
                    {
                        case 0:
                            break;
                        case 2:
                            break;
                        case 3:
                            break;
                        case 4:
                            break;
                        default:
                            var errorModels = new List<errorLogModel>();
                            errorLogModel errorModel = new errorLogModel();
                            errorModel.errno = "-1";
                            errorModel.data = new List<faildLogModel>();
                            List<faildLogModel> errorDataModels = new List<faildLogModel>();
                            faildLogModel errorDataModel = new faildLogModel();
                            errorDataModel.errorMessage = "参数workstatus值输入不对！任务状态只能是0,2,3,4的数字之一";
                            errorDataModels.Add(errorDataModel);
                            errorModel.data = errorDataModels;
                            errorModels.Add(errorModel);
                            context.Response.Write(JsonConvert.SerializeObject(errorModels));
                            return;
                    }
                }
                else
                {
                    // Non-numeric workstatus gets the same message as an out-of-set number.
                    var errorModels = new List<errorLogModel>();
                    errorLogModel errorModel = new errorLogModel();
                    errorModel.errno = "-1";
                    errorModel.data = new List<faildLogModel>();
                    List<faildLogModel> errorDataModels = new List<faildLogModel>();
                    faildLogModel errorDataModel = new faildLogModel();
                    errorDataModel.errorMessage = "参数workstatus值输入不对！任务状态只能是0,2,3,4的数字之一";
                    errorDataModels.Add(errorDataModel);
                    errorModel.data = errorDataModels;
                    errorModels.Add(errorModel);
                    context.Response.Write(JsonConvert.SerializeObject(errorModels));
                    return;
                }
            }
            else if (context.Request["workstatus"] == null || (context.Request["workstatus"] == "" && context.Request["workstatus"] != null))
            {
                // Reached only when workstatus is null or empty, with the same message as the
                // other workstatus errors.
                var errorModels = new List<errorLogModel>();
                errorLogModel errorModel = new errorLogModel();
                errorModel.errno = "-1";
                errorModel.data = new List<faildLogModel>();
                List<faildLogModel> errorDataModels = new List<faildLogModel>();
                faildLogModel errorDataModel = new faildLogModel();
                errorDataModel.errorMessage = "参数workstatus值输入不对！任务状态只能是0,2,3,4的数字之一";
                errorDataModels.Add(errorDataModel);
                errorModel.data = errorDataModels;
                errorModels.Add(errorModel);
                context.Response.Write(JsonConvert.SerializeObject(errorModels));
                return;
            }

            try
            {
                // Unlike Taskstate, this lookup reads only the live detail table, so an id that
                // exists only in tbl_autodialtaskdetail_history is reported as not found. The LEFT
                // JOIN keeps the detail row even when its task is gone, and taskID then comes back
                // null.
                string sql = @"
                    SELECT t.Id as taskID, d.Id as detailTaskId 
                    FROM tbl_autodialtaskdetail d 
                    LEFT JOIN tbl_autodialtask t ON t.Id = d.TaskID 
                    WHERE d.Id = ?";
                // A single parameter for the single placeholder, carrying the id string.
                var paras = new MySqlParameter[] {
                        new MySqlParameter("@TaskDetailId",MySqlDbType.Int32) { Value =taskDetailId }
                };


                DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql, paras);
                // A null DataSet, or one with no tables, is reported as a possible table fault.
                if (ds != null && ds.Tables.Count > 0)
                {
                    // No row means the detail id is not in the live detail table.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // DBNull.ToString() returns "", so this test is false when the LEFT JOIN
                        // found no task. Only a row with both ids present reaches the UPDATE.
                        if ((ds.Tables[0].Rows[0]["taskID"]?.ToString() ?? "") != "")
                        {
                            if ((ds.Tables[0].Rows[0]["detailTaskId"]?.ToString() ?? "") != "")
                            {
                                // This multi-table UPDATE joins the task to the detail again and
                                // sets workstatus on the task row only; the detail table is read,
                                // not changed.
                                string sql2 = @"
                            UPDATE tbl_autodialtask t, tbl_autodialtaskdetail d 
                            SET t.workstatus = ? 
                            WHERE t.Id = d.TaskID AND d.Id = ?";
                                // Listed in the order the placeholders appear in sql2: the new
                                // status first, then the detail id.
                                var paras2 = new MySqlParameter[] {
                             new MySqlParameter("@WorkStatus",MySqlDbType.Int32) { Value = workstatus },
                             new MySqlParameter("@TaskDetailId",MySqlDbType.Int32) { Value = taskDetailId }
                         };
                                // ExecuteNonQuery returns the number of affected rows. A count
                                // above zero is taken as success, and zero is reported as "修改失败".
                                if (MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql2, paras2) > 0)
                                {
                                    // The success body is written as a literal string in the same
                                    // envelope shape, with an empty data list.
                                    context.Response.Write("[{\"errno\":\"0\",\"data\":[]}]");
                                }
                                else
                                {
                                    var errorModels = new List<errorLogModel>();
                                    errorLogModel errorModel = new errorLogModel();
                                    errorModel.errno = "-1";
                                    errorModel.data = new List<faildLogModel>();
                                    List<faildLogModel> errorDataModels = new List<faildLogModel>();
                                    faildLogModel errorDataModel = new faildLogModel();
                                    errorDataModel.errorMessage = "修改失败";
                                    errorDataModels.Add(errorDataModel);
                                    errorModel.data = errorDataModels;
                                    errorModels.Add(errorModel);
                                    context.Response.Write(JsonConvert.SerializeObject(errorModels));
                                }
                                // Returns after either outcome, so the checks below are skipped
                                // once the UPDATE has run.
                                return;
                            }
                        }
                        // Reached when the task join came back null: the detail exists but the
                        // task it points to is not in tbl_autodialtask.
                        if ((ds.Tables[0].Rows[0]["taskID"]?.ToString() ?? "") == "" && (ds.Tables[0].Rows[0]["detailTaskId"]?.ToString() ?? "") != "")
                        {
                            var errorModels = new List<errorLogModel>();
                            errorLogModel errorModel = new errorLogModel();
                            errorModel.errno = "-1";
                            errorModel.data = new List<faildLogModel>();
                            List<faildLogModel> errorDataModels = new List<faildLogModel>();
                            faildLogModel errorDataModel = new faildLogModel();
                            errorDataModel.errorMessage = "参数taskdetailid值不对，从子任务表查到的主任务Id不在表主任务里";
                            errorDataModels.Add(errorDataModel);
                            errorModel.data = errorDataModels;
                            errorModels.Add(errorModel);
                            context.Response.Write(JsonConvert.SerializeObject(errorModels));
                            return;
                        }


                    }
                    else
                    {
                        // The id passed validation but is not in tbl_autodialtaskdetail.
                        var errorModels = new List<errorLogModel>();
                        errorLogModel errorModel = new errorLogModel();
                        errorModel.errno = "-1";
                        errorModel.data = new List<faildLogModel>();
                        List<faildLogModel> errorDataModels = new List<faildLogModel>();
                        faildLogModel errorDataModel = new faildLogModel();
                        errorDataModel.errorMessage = "参数taskdetailid值不存在表taskdetail里";
                        errorDataModels.Add(errorDataModel);
                        errorModel.data = errorDataModels;
                        errorModels.Add(errorModel);
                        context.Response.Write(JsonConvert.SerializeObject(errorModels));
                    }
                }
                else
                {
                    // A null DataSet, or one without tables, is reported as a possible problem
                    // with the detail table.
                    var errorModels = new List<errorLogModel>();
                    errorLogModel errorModel = new errorLogModel();
                    errorModel.errno = "-1";
                    errorModel.data = new List<faildLogModel>();
                    List<faildLogModel> errorDataModels = new List<faildLogModel>();
                    faildLogModel errorDataModel = new faildLogModel();
                    errorDataModel.errorMessage = "查询表taskdetail有问题，是否已损坏";
                    errorDataModels.Add(errorDataModel);
                    errorModel.data = errorDataModels;
                    errorModels.Add(errorModel);
                    context.Response.Write(JsonConvert.SerializeObject(errorModels));

                }
            }
            catch (Exception ex)
            {
                // Exceptions from either query become an error body carrying their message instead
                // of propagating.
                var errorModels = new List<errorLogModel>();
                errorLogModel errorModel = new errorLogModel();
                errorModel.errno = "-1";
                errorModel.data = new List<faildLogModel>();
                List<faildLogModel> errorDataModels = new List<faildLogModel>();
                faildLogModel errorDataModel = new faildLogModel();
                errorDataModel.errorMessage = "发生异常：" + ex.Message;
                errorDataModels.Add(errorDataModel);
                errorModel.data = errorDataModels;
                errorModels.Add(errorModel);
                context.Response.Write(JsonConvert.SerializeObject(errorModels));

            }
        }
        public bool IsReusable
        {
            get
            {
                // Returning false keeps ASP.NET from reusing this handler instance across
                // requests.
                return false;
            }
        }
    }
}
