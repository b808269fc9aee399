/*
 * Re-submits an auto-dial task from one of its detail rows. It clones the parent task into a new
 * pending task in the live tables, together with its user assignments and phone rows, and returns
 * the new detail rows as JSON. ProcessRequest validates `taskdetailid`, checks that `logname`
 * exists in tbl_user, and looks up the parent task id plus an `ishistory` flag showing whether the
 * live or the history tables held it. toAddAutoTask uses that flag to pick its source tables. It
 * inserts the new task, reads back its id and copies the user rows, then calls AddMorePhoneByTask
 * to copy the detail rows. Errors use the errno "-1" envelope; success uses errno "0".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Web.Services.Description;
using static handle.Global;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;
using System.Windows.Forms;

namespace BRAVONOR.handle.task
{
    /// <summary>
    /// ResubmitTask 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class ResubmitTask : IHttpHandler
    {
        /// <summary>
        /// Validation order is taskdetailid, then taskname, then logname, then the lookup. Each
        /// failure writes one error body and returns before any insert happens.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string taskdetailid = "0";
            // Same check as the detail-status handler: the id must parse as an integer greater
            // than 0. "abc", "", "0" and a missing parameter all get the same message.
            if (context.Request["taskdetailid"] != "" && context.Request["taskdetailid"] != null)
            {
                taskdetailid = context.Request["taskdetailid"].ToString();
                int taskdetailid_int = 0;
                if (int.TryParse(taskdetailid, out taskdetailid_int))
                {
                    if (taskdetailid_int <= 0)
                    {
                        //错误信息
                        List<errorLogModel> mm = new List<errorLogModel>();
                        errorLogModel ww = new errorLogModel();
                        ww.errno = "-1";
                        ww.data = new List<faildLogModel>();
                        List<faildLogModel> qq = new List<faildLogModel>();

                        faildLogModel ee = new faildLogModel();
                        ee.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                        qq.Add(ee);
                        ww.data = qq;
                        mm.Add(ww);

                        context.Response.Write(JsonConvert.SerializeObject(mm));
                        return;
                    }
                }
                else
                {
                    //错误信息
                    List<errorLogModel> mm = new List<errorLogModel>();
                    errorLogModel ww = new errorLogModel();
                    ww.errno = "-1";
                    ww.data = new List<faildLogModel>();
                    List<faildLogModel> qq = new List<faildLogModel>();

                    faildLogModel ee = new faildLogModel();
                    ee.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                    qq.Add(ee);
                    ww.data = qq;
                    mm.Add(ww);

                    context.Response.Write(JsonConvert.SerializeObject(mm));
                    return;
                }
            }
            else if (context.Request["taskdetailid"] == null || (context.Request["taskdetailid"] == "" && context.Request["taskdetailid"] != null))
            {
                //错误信息
                List<errorLogModel> mm = new List<errorLogModel>();
                errorLogModel ww = new errorLogModel();
                ww.errno = "-1";
                ww.data = new List<faildLogModel>();
                List<faildLogModel> qq = new List<faildLogModel>();

                faildLogModel ee = new faildLogModel();
                ee.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                qq.Add(ee);
                ww.data = qq;
                mm.Add(ww);

                context.Response.Write(JsonConvert.SerializeObject(mm));
                return;
            }
            // Optional. When it is empty, toAddAutoTask builds the new task's name from the old
            // name instead.
            string taskname = "";
            if(context.Request["taskname"] != "" && context.Request["taskname"] != null)
            {
                // The value is passed through Server.UrlDecode before it is handed on as the new
                // task name.
                taskname = context.Server.UrlDecode(context.Request["taskname"].ToString());
            }

            // Required. It becomes the UserID of the new task and must match a logname in
            // tbl_user.
            string logname = "";
            if (context.Request["logname"] != "" && context.Request["logname"] != null)
            {
                logname = context.Request["logname"].ToString();

                MySqlParameter p_logname = new MySqlParameter("@logname", logname);
                object obj = MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select count(id) from tbl_user where logname=@logname", p_logname);
                // A count of 0 rejects the request. A null scalar does not, so the request then
                // continues to the empty-name check below.
                if(obj != null && Convert.ToInt32(obj) == 0)
                {
                    //错误信息
                    List<errorLogModel> mm = new List<errorLogModel>();
                    errorLogModel ww = new errorLogModel();
                    ww.errno = "-1";
                    ww.data = new List<faildLogModel>();
                    List<faildLogModel> qq = new List<faildLogModel>();

                    faildLogModel ee = new faildLogModel();
                    ee.errorMessage = "参数logname值输入不对！工号不存在";
                    qq.Add(ee);
                    ww.data = qq;
                    mm.Add(ww);

                    context.Response.Write(JsonConvert.SerializeObject(mm));
                    return;
                }

            }
            // Covers a missing or empty logname; a non-empty one has already passed the tbl_user
            // check.
            if (logname == "")
            {
                //错误信息
                List<errorLogModel> mm = new List<errorLogModel>();
                errorLogModel ww = new errorLogModel();
                ww.errno = "-1";
                ww.data = new List<faildLogModel>();
                List<faildLogModel> qq = new List<faildLogModel>();

                faildLogModel ee = new faildLogModel();
                ee.errorMessage = "参数logname值不能为空";
                qq.Add(ee);
                ww.data = qq;
                mm.Add(ww);

                context.Response.Write(JsonConvert.SerializeObject(mm));
                return;
            }
            

            try
            {
                // The live branch keeps only details whose parent task has Workstatus 0, because
                // the WHERE on `t.Workstatus` drops rows where the left join found no task. The
                // history branch has no such filter, so its taskID can be NULL when the history
                // task row is missing. The literal `ishistory` column, 0 or 1, records which
                // branch a row came from.
                string strsql = "select t.Id as taskID,d.Id as detailTaskId,0 as ishistory from tbl_autodialtaskdetail d left join tbl_autodialtask t on t.Id=d.TaskID where d.Id=" + taskdetailid+" and t.Workstatus=0";
                strsql += " UNION select t.Id as taskID,d.Id as detailTaskId,1 as ishistory from tbl_autodialtaskdetail_history d left join tbl_autodialtask_history t on t.Id=d.TaskID where d.Id=" + taskdetailid;
                DataSet ds_1 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strsql);
                if (ds_1 != null && ds_1.Tables.Count > 0)
                {
                    if (ds_1.Tables[0].Rows.Count > 0)
                    {
                        // A NULL taskID reads back as "" through DBNull.ToString(), so this test
                        // means the parent task was found.
                        if((ds_1.Tables[0].Rows[0]["taskID"]?.ToString() ?? "") != "")
                        {
                            if ((ds_1.Tables[0].Rows[0]["detailTaskId"]?.ToString() ?? "") != "")
                            {
                                // The request path passes seconds 0 and type 0. So the copy uses
                                // the "-RP" remark and takes every detail row of the parent task,
                                // not just those filtered by call records.
                                string strResult = toAddAutoTask(Convert.ToInt32(ds_1.Tables[0].Rows[0]["taskID"]),logname,0,0,taskname, Convert.ToInt32(ds_1.Tables[0].Rows[0]["ishistory"]));

                                context.Response.Write(strResult);
                                return;
                            }
                        }
                        else if ((ds_1.Tables[0].Rows[0]["taskID"]?.ToString() ?? "") == "" && (ds_1.Tables[0].Rows[0]["detailTaskId"]?.ToString() ?? "") != "")
                        {
                            //错误信息
                            List<errorLogModel> mm = new List<errorLogModel>();
                            // Reached when the history branch found the detail but no matching
                            // history task, which left taskID NULL.
                            errorLogModel ww = new errorLogModel();
                            ww.errno = "-1";
                            ww.data = new List<faildLogModel>();
                            List<faildLogModel> qq = new List<faildLogModel>();

                            faildLogModel ee = new faildLogModel();
                            ee.errorMessage = "参数taskdetailid值不对，从子任务表查到的主任务Id不在表主任务里";
                            qq.Add(ee);
                            ww.data = qq;
                            mm.Add(ww);

                            context.Response.Write(JsonConvert.SerializeObject(mm));
                            return;
                        }
                    }
                    else
                    {
                        //错误信息
                        List<errorLogModel> mm = new List<errorLogModel>();
                        // No row means the detail is in neither table, or it is only in the live
                        // table and its task's Workstatus is not 0.
                        errorLogModel ww = new errorLogModel();
                        ww.errno = "-1";
                        ww.data = new List<faildLogModel>();
                        List<faildLogModel> qq = new List<faildLogModel>();

                        faildLogModel ee = new faildLogModel();
                        ee.errorMessage = "参数taskdetailid值不存在表tbl_autodialtaskdetail或者tbl_autodialtaskdetail_history里，注：表tbl_autodialtaskdetail查询只能是等待状态的任务才能重新提交";
                        qq.Add(ee);
                        ww.data = qq;
                        mm.Add(ww);

                        context.Response.Write(JsonConvert.SerializeObject(mm));
                        return;
                    }
                }
                else
                {
                    //错误信息
                    List<errorLogModel> mm = new List<errorLogModel>();
                    errorLogModel ww = new errorLogModel();
                    ww.errno = "-1";
                    ww.data = new List<faildLogModel>();
                    List<faildLogModel> qq = new List<faildLogModel>();

                    faildLogModel ee = new faildLogModel();
                    ee.errorMessage = "查询表tbl_autodialtaskdetail或者历史表tbl_autodialtaskdetail_history有缺失，是否已损坏";
                    qq.Add(ee);
                    ww.data = qq;
                    mm.Add(ww);

                    context.Response.Write(JsonConvert.SerializeObject(mm));
                }
            }
            catch (Exception ex)
            {

                //错误信息
                List<errorLogModel> mm = new List<errorLogModel>();
                // Exceptions from the lookup and from the logname check's later steps surface here
                // as an error body with the exception message.
                errorLogModel ww = new errorLogModel();
                ww.errno = "-1";
                ww.data = new List<faildLogModel>();
                List<faildLogModel> qq = new List<faildLogModel>();

                faildLogModel ee = new faildLogModel();
                ee.errorMessage = "发生异常：" + ex.Message;
                qq.Add(ee);
                ww.data = qq;
                mm.Add(ww);

                context.Response.Write(JsonConvert.SerializeObject(mm));
            }
        }

        /// <summary>
        /// Clones task `taskId` into a new live task and returns the serialized JSON body. The
        /// steps are: insert the task row, read its new id, compute NeedRecallDialtime from
        /// Upperlimit, copy user rows, copy detail rows, then read the new detail rows back. `uid`
        /// is stored as the new task's UserID.
        /// </summary>
        protected string toAddAutoTask(int taskId, string uid, int seconds, int type,string taskName,int ifhistory)
        {
            List<susscssTaskDetailLogModel2> susscssTaskDetailLoglist = new List<susscssTaskDetailLogModel2>();
            susscssTaskDetailLogModel2 susscssTaskDetailLog = new susscssTaskDetailLogModel2();
            susscssTaskDetailLog.errno = "0";
            susscssTaskDetailLog.data = new List<TaskDetailModel2>();

            List<TaskDetailModel2> list = new List<TaskDetailModel2>();
            string _tbl_autodialtask = "tbl_autodialtask";
            string _tbl_autodialuser = "tbl_autodialuser";
            // Only the source tables change with the history flag; every insert in this method
            // targets the live tables.
            if(ifhistory == 1)
            {
                _tbl_autodialtask = "tbl_autodialtask_history";
                _tbl_autodialuser = "tbl_autodialuser_history";
            }
            try
            {
                string taskNameRemark = "";
                // The remark is used only when no taskName is given: type 0 adds "-RP" and any
                // other type adds "-FL", both passed through MyCode.gb2312_iso8859.
                if (type == 0)
                {
                    taskNameRemark = MyCode.gb2312_iso8859("-RP");
                }
                else
                {
                    taskNameRemark = MyCode.gb2312_iso8859("-FL");
                }
                DataSet ds = null;
                string strsql = "";
                // A caller-supplied name is used as given, after MyCode.gb2312_iso8859 and as a
                // parameter. Otherwise the name is derived in SQL.
                if (taskName != "")
                {
                    // Copies the source task row's settings, resets Workstatus to 0, sets UserID
                    // to `@uid`, and stamps Addtime and LogDate with now(). The trailing `select
                    // last_insert_id()` produces the first result table, which holds the new
                    // task's id.
                    strsql = @"insert into tbl_autodialtask(EnterID, TaskName, startTime, endtime, ReDialQty, IntervalTime,ChannelQty
                ,AllowVirtual, trunks, Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,ContentVocPath,Picksort,SubmitType,Workstatus,UserID, Addtime, LogDate,Percent,answermode,Upperlimit,Resettime,PlayTimes,CallPeriodStartTime,CallPeriodStartTime2,CallPeriodStartTime3,CallPeriodEndTime,CallPeriodEndTime2,CallPeriodEndTime3,stopKeyValueStr,roamTrunks,limitChannelRestart,outIVRProcessId)
                select EnterID,@taskName,startTime, endtime, ReDialQty, IntervalTime,ChannelQty,AllowVirtual, trunks, Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,ContentVocPath,Picksort,SubmitType,0 as Workstatus,@uid as UserID,now() as Addtime, now() as LogDate,Percent,answermode,Upperlimit,Resettime,PlayTimes,CallPeriodStartTime,CallPeriodStartTime2,CallPeriodStartTime3,CallPeriodEndTime,CallPeriodEndTime2,CallPeriodEndTime3,stopKeyValueStr,roamTrunks,limitChannelRestart,outIVRProcessId from "+ _tbl_autodialtask + @" t where id=" + taskId.ToString() + ";select last_insert_id();";

                    MySqlParameter p1 = new MySqlParameter("@uid", uid);
                    MySqlParameter p2 = new MySqlParameter("@taskName", MyCode.gb2312_iso8859(taskName));

                     ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strsql, p1, p2);
                }
                else
                {
                    // The new name is the old TaskName, then the converted remark, then the
                    // integer CAST of rand()*100. For example, a task named "Spring" with type 0
                    // becomes "Spring" plus the converted "-RP" plus a number such as 37.
                    strsql = @"insert into tbl_autodialtask(EnterID, TaskName, startTime, endtime, ReDialQty, IntervalTime,ChannelQty
                ,AllowVirtual, trunks, Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,ContentVocPath,Picksort,SubmitType,Workstatus,UserID, Addtime, LogDate,Percent,answermode,Upperlimit,Resettime,PlayTimes,CallPeriodStartTime,CallPeriodStartTime2,CallPeriodStartTime3,CallPeriodEndTime,CallPeriodEndTime2,CallPeriodEndTime3,stopKeyValueStr,roamTrunks,limitChannelRestart,outIVRProcessId)
                select EnterID, CONCAT(TaskName,'" + taskNameRemark + @"',CAST(rand()*100 AS signed)) as TaskName,startTime, endtime, ReDialQty, IntervalTime,ChannelQty,AllowVirtual, trunks, Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,ContentVocPath,Picksort,SubmitType,0 as Workstatus,@uid as UserID,now() as Addtime, now() as LogDate,Percent,answermode,Upperlimit,Resettime,PlayTimes,CallPeriodStartTime,CallPeriodStartTime2,CallPeriodStartTime3,CallPeriodEndTime,CallPeriodEndTime2,CallPeriodEndTime3,stopKeyValueStr,roamTrunks,limitChannelRestart,outIVRProcessId from " + _tbl_autodialtask + @" t where id=" + taskId.ToString() + ";select last_insert_id();";

                    MySqlParameter p1 = new MySqlParameter("@uid", uid);

                    ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strsql, p1);
                }

                // If no id row comes back, nothing further runs and the method returns "[]" with
                // no errno.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    int newTaskId = Convert.ToInt32(ds.Tables[0].Rows[0][0].ToString());

                    // Upperlimit is read from the new row, which copied it from the source task.
                    string strsql_1 = "select Upperlimit from tbl_autodialtask where Id=" + newTaskId.ToString();

                    DataSet ds_1 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strsql_1);
                    int NeedRecallDialtime = 0;
                    if (ds_1 != null && ds_1.Tables.Count > 0 && ds_1.Tables[0].Rows.Count > 0)
                    {
                        // NeedRecallDialtime is one more than Upperlimit: Upperlimit 2 gives 3.
                        // With no row it stays 0. A NULL Upperlimit yields "", which makes
                        // Convert.ToInt32 throw, and the catch below turns that into an error
                        // body.
                        NeedRecallDialtime = Convert.ToInt32(ds_1.Tables[0].Rows[0][0].ToString()) + 1;
                    }

                     // Copies the source task's user assignments under the new task id, with
                     // LogDate set to CURDATE().
                     string strsql2 = "insert into tbl_autodialuser(`EnterID`, `TaskID`, `UserID`, `sortNo`, `LogDate`,`IvrKey`)select `EnterID`, " + newTaskId.ToString() + @" as `TaskID`, `UserID`, `sortNo`, CURDATE() as `LogDate`,`IvrKey` from "+ _tbl_autodialuser + " where taskid=" + taskId.ToString();
                    MyEnum.DBDB.ExecuteQuery(CommandType.Text, strsql2);

                    // The returned row count is not used.
                    AddMorePhoneByTask(taskId, newTaskId, seconds, type, NeedRecallDialtime, ifhistory);

                    // Reads the detail rows just created for the new task. If none exist,
                    // `susscssTaskDetailLoglist` stays empty and the body is "[]".
                    string strsql3 = @"select Phone,Id from tbl_autodialtaskdetail  where TaskID=" + newTaskId.ToString();
                    DataSet ds_3 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strsql3);
                    if (ds_3 != null && ds_3.Tables.Count > 0 && ds_3.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in ds_3.Tables[0].Rows)
                        {
                            TaskDetailModel2 taskDetailModel = new TaskDetailModel2();

                            taskDetailModel.phone = dr["Phone"]?.ToString() ?? "";
                            taskDetailModel.taskdetailid = dr["Id"]?.ToString() ?? "";

                            list.Add(taskDetailModel);
                        }
                        
                        // The wrapper is added only when at least one detail row exists.
                        susscssTaskDetailLog.data = list;
                        susscssTaskDetailLoglist.Add(susscssTaskDetailLog);
                    }
                }
            }
            catch (Exception ex)
            {
                //错误信息
                List<errorLogModel> mm = new List<errorLogModel>();
                errorLogModel ww = new errorLogModel();
                ww.errno = "-1";
                ww.data = new List<faildLogModel>();
                List<faildLogModel> qq = new List<faildLogModel>();

                faildLogModel ee = new faildLogModel();
                ee.errorMessage = "发生异常："+ex.Message;
                qq.Add(ee);
                ww.data = qq;
                mm.Add(ww);

                // An exception at any step returns an error body in place of the success list.
                // Rows inserted before the failure are not removed here.
                return JsonConvert.SerializeObject(mm);
            }

            // On success this is a one-element array with errno "0" and one `{taskdetailid,
            // phone}` entry per new detail row.
            return JsonConvert.SerializeObject(susscssTaskDetailLoglist);
        }
        /// <summary>
        /// Inserts detail rows for `newTaskId` into the live detail table, copied from task
        /// `taskid` in the live table (ifhistory 0) or the history table (otherwise). Every copied
        /// row gets Status 0, the server's current date as a year-month-day string, and the same
        /// NeedRecallDialtime. It returns the count from ExecuteNonQuery, which toAddAutoTask
        /// ignores.
        /// </summary>
        public int AddMorePhoneByTask(int taskid, int newTaskId, int seconds, int type,int NeedRecallDialtime, int ifhistory)
        {
            string strsql = "";
            if (ifhistory == 0)
            {
                #region 添加rpa任务
                if (type == 0)
                {
                    // Type 0 copies every detail row of the old task.
                    strsql = @"insert into tbl_autodialtaskdetail(`EnterID`,`TaskID`,Vistorid,Khname,Kharea,`Phone`,`UserID`,`Status`,LogDate,NeedRecallDialtime)
                        select `EnterID`," + newTaskId.ToString() + @",Vistorid,Khname,Kharea,`Phone`,`UserID`,0,'" + DateTime.Now.ToString("yyyy-MM-dd") + @"'," + NeedRecallDialtime.ToString() + @" from tbl_autodialtaskdetail where TaskID= " + taskid.ToString();

                    return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strsql);
                }
                #endregion

                #region 添加追呼任务
                // Other types copy one row per call record of the old task with CallTime <=
                // seconds. The WHERE on `b.CallTime` drops details that have no call record. For
                // example, with seconds 30, a detail with call records of 12 and 45 seconds yields
                // one new row, and one with two records under 30 yields two.
                strsql = @"insert into tbl_autodialtaskdetail(`EnterID`,`TaskID`,Vistorid,Khname,Kharea,`Phone`,`UserID`,`Status`,LogDate,NeedRecallDialtime)
                        select b.`EnterID`," + newTaskId.ToString() + @",b.Vistorid,b.Khname,b.Kharea,b.`Phone`,b.`UserID`,0,'" + DateTime.Now.ToString("yyyy-MM-dd") + @"'," + NeedRecallDialtime.ToString() + @" from tbl_autodialtaskdetail a left outer join tbl_callrecord b on a.id=b.AutodialTaskDetailid where a.TaskId= " + taskid.ToString() + " and b.CallTime<=" + seconds.ToString();
                #endregion

                return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strsql);
            }
            else
            {
                #region 添加rpa任务
                if (type == 0)
                {
                    // Same as the live type-0 copy, but the rows are read from
                    // tbl_autodialtaskdetail_history.
                    strsql = @"insert into tbl_autodialtaskdetail(`EnterID`,`TaskID`,Vistorid,Khname,Kharea,`Phone`,`UserID`,`Status`,LogDate,NeedRecallDialtime)
                        select `EnterID`," + newTaskId.ToString() + @",Vistorid,Khname,Kharea,`Phone`,`UserID`,0,'" + DateTime.Now.ToString("yyyy-MM-dd") + @"'," + NeedRecallDialtime.ToString() + @" from tbl_autodialtaskdetail_history where TaskID= " + taskid.ToString();

                    return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strsql);
                }
                #endregion

                #region 添加追呼任务
                // Same call-record filter as the live branch, reading details from the history
                // table.
                strsql = @"insert into tbl_autodialtaskdetail(`EnterID`,`TaskID`,Vistorid,Khname,Kharea,`Phone`,`UserID`,`Status`,LogDate,NeedRecallDialtime)
                        select b.`EnterID`," + newTaskId.ToString() + @",b.Vistorid,b.Khname,b.Kharea,b.`Phone`,b.`UserID`,0,'" + DateTime.Now.ToString("yyyy-MM-dd") + @"'," + NeedRecallDialtime.ToString() + @" from tbl_autodialtaskdetail_history a left outer join tbl_callrecord b on a.id=b.AutodialTaskDetailid where a.TaskId= " + taskid.ToString() + " and b.CallTime<=" + seconds.ToString();
                #endregion

                return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strsql);
            }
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
    /// <summary>
    /// Per-row payload of a resubmit response; unlike TaskDetailModel, it has no state field.
    /// </summary>
    public class TaskDetailModel2
    {
        public string taskdetailid { get; set; }
        public string phone { get; set; }
    }
    /// <summary>
    /// Success wrapper for resubmit results: errno "0" plus the new detail rows.
    /// </summary>
    public class susscssTaskDetailLogModel2
    {
        public string errno { get; set; }
        public List<TaskDetailModel2> data { get; set; }
    }
}
