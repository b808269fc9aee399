/*
 * Resubmits an auto-dial task over HTTP. It takes a detail row id (taskdetailid), a login name
 * (logname) and an optional new name (taskname). It validates the input, finds the parent task in
 * the live or history tables, and copies that task, its user rows and its detail rows into new
 * rows of the live tables. ProcessRequest does the validation and lookup and then calls
 * toAddAutoTask. toAddAutoTask inserts the new task and its user rows and calls AddMorePhoneByTask
 * to copy the detail rows. Results go back as JSON: a one-element list with errno "-1" and a
 * message on failure, or errno "0" with the new phone/detail-id pairs on success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.Odbc;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using BRAVONOR;
using System.Web.UI;


namespace BRAVONOR.handle.task
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class ResubmitTask : IHttpHandler
    {

        /// <summary>
        /// Runs the checks in a fixed order: taskdetailid first, then logname, then the lookup.
        /// Each failed check writes its error JSON and returns at once, so later checks and the
        /// database work only run for input that passed everything before them.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // The body is JSON text, but it is labelled text/plain.
            context.Response.ContentType = "text/plain";

            //数据检查开始：

            string taskDetailId = "0",
                taskname,
                uid;

            // Only a present, non-empty value gets to the numeric check. A missing or empty
            // parameter falls to the else-if branch below.
            if (context.Request["taskdetailid"] != "" && context.Request["taskdetailid"] != null)
            {//有输入值
                taskDetailId = context.Request["taskdetailid"].ToString();
                int iTaskdetailid;

                // TryParse fails for text and for values outside the int range, so "abc" or
                // "99999999999" take the not-a-number branch. "0" or "-5" parse but are rejected
                // by the <= 0 test.
                if (int.TryParse(taskDetailId, out iTaskdetailid))
                {//输入的值为数字
                    if (iTaskdetailid <= 0)
                    {//输入的值小于等于零

                        // Builds the common error envelope: a list holding one errorLogModel with
                        // errno "-1", whose data list holds one faildLogModel with the message.
                        // The empty list assigned to data first is replaced a few lines later.
                        List<errorLogModel> loglist = new List<errorLogModel>();
                        errorLogModel log = new errorLogModel();
                        log.errno = "-1";
                        log.data = new List<faildLogModel>();

                        List<faildLogModel> faildLoglist = new List<faildLogModel>();
                        faildLogModel faildLog = new faildLogModel();
                        faildLog.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                        faildLoglist.Add(faildLog);
                        log.data = faildLoglist;
                        loglist.Add(log);
                        context.Response.Write(JsonConvert.SerializeObject(loglist));
                        return;
                    }
                }
                else
                {//输入的值不是数字，

                    List<errorLogModel> loglist = new List<errorLogModel>();
                    errorLogModel log = new errorLogModel();
                    log.errno = "-1";
                    log.data = new List<faildLogModel>();

                    List<faildLogModel> faildLoglist = new List<faildLogModel>();
                    faildLogModel faildLog = new faildLogModel();
                    faildLog.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                    faildLoglist.Add(faildLog);
                    log.data = faildLoglist;
                    loglist.Add(log);
                    context.Response.Write(JsonConvert.SerializeObject(loglist));
                    return;
                }
            }
            else if (context.Request["taskdetailid"] == null || context.Request["taskdetailid"] == "" && context.Request["taskdetailid"] != null)
            {//没有输入值，或者输入空值

                List<errorLogModel> loglist = new List<errorLogModel>();
                errorLogModel log = new errorLogModel();
                log.errno = "-1";
                log.data = new List<faildLogModel>();

                List<faildLogModel> faildLoglist = new List<faildLogModel>();
                faildLogModel faildLog = new faildLogModel();
                faildLog.errorMessage = "参数taskdetailid值输入不对！只能是大于0的数字";
                faildLoglist.Add(faildLog);
                log.data = faildLoglist;
                loglist.Add(log);
                context.Response.Write(JsonConvert.SerializeObject(loglist));
                return;
            }

            // The task name is optional. When it is absent it stays "", and toAddAutoTask then
            // builds a name from the source task's name.
            taskname = "";
            if (context.Request["taskname"] != "" && context.Request["taskname"] != null)
            {
                // The name is URL-decoded before use, and toAddAutoTask stores it as the new
                // task's TaskName.
                taskname = context.Server.UrlDecode(context.Request["taskname"].ToString());
            }

            uid = "";
            if (context.Request["logname"] != "" && context.Request["logname"] != null)
            {
                // Any non-empty logname is taken as the user id and then checked against tbl_user.
                uid = context.Request["logname"]?.ToString() ?? string.Empty;

                string sql = "select count(id) from tbl_user where logname = ?";
                MySqlParameter[] parameters = new MySqlParameter[]
                {
                    new MySqlParameter("@LogName",uid)
                };

                // The count of tbl_user rows with this logname decides acceptance. Only a count of
                // exactly 0 rejects the request; a null scalar lets it continue.
                object count = MyEnum.DBDB.ExecuteScalar(CommandType.Text, sql, parameters);

                if (count != null && Convert.ToInt32(count) == 0)
                {
                    List<errorLogModel> loglist = new List<errorLogModel>();
                    errorLogModel log = new errorLogModel();
                    log.errno = "-1";
                    log.data = new List<faildLogModel>();

                    List<faildLogModel> faildLoglist = new List<faildLogModel>();
                    faildLogModel faildLog = new faildLogModel();
                    faildLog.errorMessage = "参数logname值输入不对！工号不存在";
                    faildLoglist.Add(faildLog);
                    log.data = faildLoglist;
                    loglist.Add(log);
                    context.Response.Write(JsonConvert.SerializeObject(loglist));
                    return;
                }
            }
            // uid is still "" only when logname was missing or empty, because the branch above
            // assigns any non-empty value.
            if (uid == "")
            {


                List<errorLogModel> loglist = new List<errorLogModel>();
                errorLogModel log = new errorLogModel();
                log.errno = "-1";
                log.data = new List<faildLogModel>();

                List<faildLogModel> faildLoglist = new List<faildLogModel>();
                faildLogModel faildLog = new faildLogModel();
                faildLog.errorMessage = "参数logname值不能为空";
                faildLoglist.Add(faildLog);
                log.data = faildLoglist;
                loglist.Add(log);
                context.Response.Write(JsonConvert.SerializeObject(loglist));
                return;
            }
            //数据检查结束

            try
            {
                // The first half finds the detail row in the live table only when its parent task
                // has Workstatus 0, since that WHERE condition also drops LEFT JOIN rows with no
                // matching task. The second half searches the history tables with no status
                // condition. The constant ishistory column (0 or 1) later tells toAddAutoTask
                // which pair of source tables to copy from.
                string selectSql = @"
                        SELECT 
                            t.Id as taskID,
                            d.Id as detailTaskId,
                            0 as ishistory 
                        FROM tbl_autodialtaskdetail d 
                        LEFT JOIN tbl_autodialtask t ON t.Id=d.TaskID 
                        WHERE d.Id = ? AND t.Workstatus=0 

                        UNION 

                        SELECT 
                            t.Id as taskID,
                            d.Id as detailTaskId,
                            1 as ishistory 
                        FROM tbl_autodialtaskdetail_history d 
                        LEFT JOIN tbl_autodialtask_history t ON t.Id=d.TaskID 
                        WHERE d.Id = ?";
                // The same detail id is bound once for each half of the UNION.
                MySqlParameter[] parametersSelect = new MySqlParameter[]
                {
                    new MySqlParameter("@Param1", OdbcType.Int ){Value=taskDetailId},
                    new MySqlParameter("@Param2", OdbcType.Int){Value=taskDetailId}
                };

                DataSet dataSetSelect = MyEnum.DBDB.ExecuteQuery(CommandType.Text, selectSql, parametersSelect);

                // A null DataSet or one with no tables is reported as a problem with the detail or
                // history tables, which is different from simply finding no row.
                if (dataSetSelect != null && dataSetSelect.Tables.Count > 0)
                {
                    // Only the first returned row is used, even if both the live and history
                    // halves matched.
                    if (dataSetSelect.Tables[0].Rows.Count > 0)
                    {
                        // A resubmit needs both the parent task id and the detail id. Only then is
                        // toAddAutoTask called, with seconds 0 and type 0, so it copies every
                        // detail row of the task under the "-RP" name suffix.
                        if ((dataSetSelect.Tables[0].Rows[0]["taskID"]?.ToString() ?? "") != "")
                        {
                            if ((dataSetSelect.Tables[0].Rows[0]["detailTaskId"]?.ToString() ?? "") != "")
                            {
                                //执行提交
                                string str = toAddAutoTask(Convert.ToInt32(dataSetSelect.Tables[0].Rows[0]["taskID"]), uid,
                              0, 0, taskname, Convert.ToInt32(dataSetSelect.Tables[0].Rows[0]["ishistory"]));
                                // toAddAutoTask returns the complete JSON response, success or
                                // error, so it is written as-is.
                                context.Response.Write(str);
                                return;
                            }
                        }

                        // This case is a detail row whose parent task is missing. It can only come
                        // from the history half, because the live half's Workstatus filter removes
                        // rows where the LEFT JOIN found no task.
                        if ((dataSetSelect.Tables[0].Rows[0]["taskID"]?.ToString() ?? "") == "" && (dataSetSelect.Tables[0].Rows[0]["detailTaskId"]?.ToString() ?? "") != "")
                        {
                            List<errorLogModel> loglist = new List<errorLogModel>();
                            errorLogModel log = new errorLogModel();
                            log.errno = "-1";
                            log.data = new List<faildLogModel>();

                            List<faildLogModel> faildLoglist = new List<faildLogModel>();
                            faildLogModel faildLog = new faildLogModel();
                            faildLog.errorMessage = "参数taskdetailid值不对，从子任务表查到的主任务Id不在表主任务里";
                            faildLoglist.Add(faildLog);
                            log.data = faildLoglist;
                            loglist.Add(log);
                            context.Response.Write(JsonConvert.SerializeObject(loglist));
                            return;
                        }
                    }
                    else
                    {

                        List<errorLogModel> loglist = new List<errorLogModel>();
                        errorLogModel log = new errorLogModel();
                        log.errno = "-1";
                        log.data = new List<faildLogModel>();

                        List<faildLogModel> faildLoglist = new List<faildLogModel>();
                        faildLogModel faildLog = new faildLogModel();
                        // No row means the id is in neither detail table, or it is in the live
                        // table but its task's Workstatus is not 0.
                        faildLog.errorMessage = "参数taskdetailid值不存在表tbl_autodialtaskdetail或者tbl_autodialtaskdetail_history里，注：表tbl_autodialtaskdetail查询只能是等待状态的任务才能重新提交";
                        faildLoglist.Add(faildLog);
                        log.data = faildLoglist;
                        loglist.Add(log);
                        context.Response.Write(JsonConvert.SerializeObject(loglist));
                        return;
                    }
                }
                else
                {

                    List<errorLogModel> loglist = new List<errorLogModel>();
                    errorLogModel log = new errorLogModel();
                    log.errno = "-1";
                    log.data = new List<faildLogModel>();

                    List<faildLogModel> faildLoglist = new List<faildLogModel>();
                    faildLogModel faildLog = new faildLogModel();
                    faildLog.errorMessage = "查询表detail或者历史表detail_history有缺失，是否已损坏";
                    faildLoglist.Add(faildLog);
                    log.data = faildLoglist;
                    loglist.Add(log);
                    context.Response.Write(JsonConvert.SerializeObject(loglist));
                }

            }
            catch (Exception ex)
            {
                //出现异常

                List<errorLogModel> loglist = new List<errorLogModel>();
                // Any exception from the lookup or from work that is not caught inside
                // toAddAutoTask ends here, and the exception message is appended to the error text
                // returned to the client.
                errorLogModel log = new errorLogModel();
                log.errno = "-1";
                log.data = new List<faildLogModel>();

                List<faildLogModel> faildLoglist = new List<faildLogModel>();
                faildLogModel faildLog = new faildLogModel();
                faildLog.errorMessage = "发生异常：" + ex.Message;
                faildLoglist.Add(faildLog);
                log.data = faildLoglist;
                loglist.Add(log);
                context.Response.Write(JsonConvert.SerializeObject(loglist));
            }
        }

        /// <summary>
        /// Creates the new task and returns the whole JSON response as a string. The steps run in
        /// order: insert a copy of the task row and read its new id, read that row's Upperlimit,
        /// copy the user rows, copy the detail rows through AddMorePhoneByTask, then list the new
        /// detail rows. Each step needs the new id from the first insert. Exceptions are caught
        /// here and returned as the errno "-1" envelope rather than thrown.
        /// </summary>
        protected string toAddAutoTask(int taskId, string uid, int seconds, int type, string taskName, int ifhistory)
        {
            // Success envelope with errno "0". Its data is filled only if the new task ends up
            // with detail rows; otherwise the method returns an empty JSON list "[]".
            List<susscssTaskDetailLogModel2> susscssTaskDetailLoglist = new List<susscssTaskDetailLogModel2>();
            susscssTaskDetailLogModel2 susscssTaskDetailLog = new susscssTaskDetailLogModel2();
            susscssTaskDetailLog.errno = "0";

            susscssTaskDetailLog.data = new List<TaskDetailModel2>();
            List<TaskDetailModel2> list = new List<TaskDetailModel2>();


            //根据是否历史状态 确定主副表
            string tableName = "tbl_autodialtask", userTableName = "tbl_autodialuser";

            // ifhistory 1 switches both source tables to their history versions. The destination
            // tables stay the live ones in every case.
            if (ifhistory == 1)
            {
                tableName = "tbl_autodialtask_history";
                userTableName = "tbl_autodialuser_history";
            }

            try
            {
                string taskNameRemark = "";
                if (type == 0)
                {
                    // type 0 gives the "-RP" suffix and any other type gives "-FL". Both are
                    // passed through MyCode.gb2312_iso8859, the same call the supplied task name
                    // goes through.
                    taskNameRemark = MyCode.gb2312_iso8859("-RP");
                }
                else
                {
                    taskNameRemark = MyCode.gb2312_iso8859("-FL");
                }

                DataSet dataSetSelect = null;
                string sql = "";
                MySqlParameter[] parameters = null;

                //根据主从表确定查询的主表
                if (!new List<string> { "tbl_autodialtask", "tbl_autodialtask_history" }.Contains(tableName))
                {
                    // tableName is spliced into the SQL text rather than bound as a parameter, so
                    // this list check keeps the spliced value to the two known task tables.
                    List<errorLogModel> loglist = new List<errorLogModel>();
                    errorLogModel log = new errorLogModel();
                    log.errno = "-1";
                    log.data = new List<faildLogModel>();

                    List<faildLogModel> faildLoglist = new List<faildLogModel>();
                    faildLogModel faildLog = new faildLogModel();
                    faildLog.errorMessage = "非法的表名，拒绝执行操作：";
                    faildLoglist.Add(faildLog);
                    log.data = faildLoglist;
                    loglist.Add(log);
                    return JsonConvert.SerializeObject(loglist);
                }

                if (taskName != "")
                {
                    // Copies the source task row into the live tbl_autodialtask under the caller's
                    // name. It resets Workstatus to 0, sets UserID to uid and stamps Addtime and
                    // LogDate with now(). The trailing SELECT last_insert_id() returns the new
                    // row's id in the same call.
                    sql = @"
                        INSERT INTO tbl_autodialtask(
                            EnterID, TaskName, startTime, endtime, ReDialQty, IntervalTime,ChannelQty,
                            AllowVirtual, trunks, Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,
                            ContentVocPath,Picksort,SubmitType,Workstatus,UserID, Addtime, LogDate,
                            Percent,answermode,Upperlimit,Resettime,PlayTimes,
                            CallPeriodStartTime,CallPeriodStartTime2,CallPeriodStartTime3,
                            CallPeriodEndTime,CallPeriodEndTime2,CallPeriodEndTime3,
                            stopKeyValueStr,roamTrunks,limitChannelRestart,outIVRProcessId
                        )
                        SELECT 
                            EnterID,@taskName,startTime, endtime, ReDialQty, IntervalTime,ChannelQty,
                            AllowVirtual, trunks, Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,
                            ContentVocPath,Picksort,SubmitType,0 as Workstatus,@uid as UserID,
                            now() as Addtime, now() as LogDate,
                            Percent,answermode,Upperlimit,Resettime,PlayTimes,
                            CallPeriodStartTime,CallPeriodStartTime2,CallPeriodStartTime3,
                            CallPeriodEndTime,CallPeriodEndTime2,CallPeriodEndTime3,
                            stopKeyValueStr,roamTrunks,limitChannelRestart,outIVRProcessId 
                        FROM " + tableName + " t where id=@taskId;" +
                        "SELECT last_insert_id();";

                    // Only this branch binds @taskName; this SQL does not use @taskNameRemark.
                    parameters = new MySqlParameter[]
                    {
                        new MySqlParameter("@taskName",MyCode.gb2312_iso8859(taskName)),
                        new MySqlParameter("@uid",uid),
                        new MySqlParameter("@taskId",taskId)
                    };
                }
                else
                {
                    // With no supplied name, the new name is the old TaskName, then the remark,
                    // then a random whole number from rand()*100. For example, a task named
                    // "Batch" resubmitted with type 0 might become "Batch-RP37", depending on how
                    // MyCode.gb2312_iso8859 renders the remark.
                    sql = @"
                            INSERT INTO tbl_autodialtask(
                                EnterID, TaskName, startTime, endtime, ReDialQty, IntervalTime,ChannelQty,
                                AllowVirtual, trunks, Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,
                                ContentVocPath,Picksort,SubmitType,Workstatus,UserID, Addtime, LogDate,
                                Percent,answermode,Upperlimit,Resettime,PlayTimes,
                                CallPeriodStartTime,CallPeriodStartTime2,CallPeriodStartTime3,
                                CallPeriodEndTime,CallPeriodEndTime2,CallPeriodEndTime3,
                                stopKeyValueStr,roamTrunks,limitChannelRestart,outIVRProcessId
                            )
                            SELECT 
                                EnterID, CONCAT(TaskName,@taskNameRemark,CAST(rand()*100 AS signed)) as TaskName,
                                startTime, endtime, ReDialQty, IntervalTime,ChannelQty,
                                AllowVirtual, trunks, Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,
                                ContentVocPath,Picksort,SubmitType,0 as Workstatus,@uid as UserID,
                                now() as Addtime, now() as LogDate,
                                Percent,answermode,Upperlimit,Resettime,PlayTimes,
                                CallPeriodStartTime,CallPeriodStartTime2,CallPeriodStartTime3,
                                CallPeriodEndTime,CallPeriodEndTime2,CallPeriodEndTime3,
                                stopKeyValueStr,roamTrunks,limitChannelRestart,outIVRProcessId 
                            FROM " + tableName + " t where id=@taskId;" +
                              "SELECT last_insert_id();";

                    parameters = new MySqlParameter[]
                    {
                        new MySqlParameter("@taskNameRemark",taskNameRemark),
                        new MySqlParameter("@uid",uid),
                        new MySqlParameter("@taskId",taskId)
                    };
                }

                // The INSERT returns no result set, so the first table holds the single row from
                // last_insert_id(). Its first cell is read as the new task id.
                dataSetSelect = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, parameters);
                // If no id row comes back, the copy steps are skipped and the empty success list
                // "[]" is returned.
                if (dataSetSelect != null && dataSetSelect.Tables.Count > 0 && dataSetSelect.Tables[0].Rows.Count > 0)
                {
                    //新的资源id
                    int newTaskId = Convert.ToInt32(dataSetSelect.Tables[0].Rows[0][0].ToString());


                    // Reads back the Upperlimit that was copied into the new task row to work out
                    // the redial count for its detail rows.
                    string sql2 = "select Upperlimit from tbl_autodialtask where Id = @newTaskId";
                    string sqlParm2 = "@newTaskId";
                    MySqlParameter[] parameters2 = new MySqlParameter[]
                    {
                        new MySqlParameter(sqlParm2,MySqlDbType.Int32){Value=newTaskId}
                    };

                    DataSet dataset2 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql2, parameters2);

                    // Each copied detail row gets a NeedRecallDialtime of Upperlimit plus one. For
                    // example, Upperlimit 3 gives 4. If the row cannot be read, the value stays 0.
                    int needRecallDialtime = 0;
                    if (dataset2 != null && dataset2.Tables.Count > 0 && dataset2.Tables[0].Rows.Count > 0)
                    {
                        needRecallDialtime = Convert.ToInt32(dataset2.Tables[0].Rows[0][0].ToString()) + 1;
                    }




                    // userTableName is spliced into sql3, so it is held to the two known user
                    // tables. A mismatch throws, and the catch below turns that into the error
                    // JSON.
                    if (!new List<string> { "tbl_autodialuser", "tbl_autodialuser_history" }.Contains(userTableName))
                    {
                        throw new ArgumentException("非法的表名，拒绝执行操作");
                    }


                    // Copies every user row of the source task to the new task id, with LogDate
                    // set to the current date from CURDATE().
                    string sql3 = $@"
                            INSERT INTO tbl_autodialuser(`EnterID`, `TaskID`, `UserID`, `sortNo`, `LogDate`,`IvrKey`)
                            SELECT 
                                `EnterID`, 
                                @newTaskId as `TaskID`, 
                                `UserID`, 
                                `sortNo`, 
                                CURDATE() as `LogDate`,
                                `IvrKey` 
                            FROM {userTableName} 
                            WHERE taskid = @taskId";

                    MySqlParameter[] parameters3 = new MySqlParameter[]
                    {
                        new MySqlParameter("@newTaskId",MySqlDbType.Int32){Value=newTaskId},
                        new MySqlParameter("@taskId",MySqlDbType.Int32){Value=taskId}
                    };

                    MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql3, parameters3);



                    // Copies the detail rows into the live detail table under the new id. The
                    // affected-row count it returns is not used here.
                    AddMorePhoneByTask(taskId, newTaskId, seconds, type, needRecallDialtime, ifhistory);
                    //取当前任务下所有号码添加到号码库


                    string sql4 = "select Phone, Id from tbl_autodialtaskdetail where TaskID = ?";
                    string sqlParam4 = "@newTaskId";
                    MySqlParameter[] parameters4 = new MySqlParameter[]
                    {
                        new MySqlParameter(sqlParam4, OdbcType.Int){Value=newTaskId}
                    };

                    // Lists the detail rows now stored under the new task id. Their Phone and Id
                    // values become the data of the success response.
                    DataSet dataSetPhone = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql4, parameters4);

                    // With no detail rows, the success envelope is never added to the list, and
                    // the response is "[]".
                    if (dataSetPhone != null && dataSetPhone.Tables.Count > 0 && dataSetPhone.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow row in dataSetPhone.Tables[0].Rows)
                        {
                            TaskDetailModel2 taskDetailModel = new TaskDetailModel2();
                            taskDetailModel.phone = row["Phone"]?.ToString() ?? "";
                            taskDetailModel.taskdetailid = row["Id"]?.ToString() ?? "";
                            list.Add(taskDetailModel);
                        }
                        // Each entry pairs a phone with the Id of its new detail row, both as
                        // strings, with null becoming "".
                        susscssTaskDetailLog.data = list;

                        susscssTaskDetailLoglist.Add(susscssTaskDetailLog);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above, including the table-name exception, returns the
                // errno "-1" envelope with the exception message. Rows inserted before the failure
                // are left in place.
                List<errorLogModel> loglist = new List<errorLogModel>();
                errorLogModel log = new errorLogModel();
                log.errno = "-1";
                log.data = new List<faildLogModel>();

                List<faildLogModel> faildLoglist = new List<faildLogModel>();
                faildLogModel faildLog = new faildLogModel();
                faildLog.errorMessage = "发生异常：" + ex.Message;
                faildLoglist.Add(faildLog);
                log.data = faildLoglist;
                loglist.Add(log);
                return JsonConvert.SerializeObject(loglist);
            }

            return JsonConvert.SerializeObject(susscssTaskDetailLoglist);
        }

        /// <summary>
        /// Copies detail rows from the source task into the live tbl_autodialtaskdetail under
        /// newTaskId. Each copy gets Status 0, today's date as LogDate and the given
        /// NeedRecallDialtime. ifhistory picks the source table: the live detail table for 0, the
        /// history detail table otherwise. type picks whether every row is copied (0) or only rows
        /// selected through the call-record join. It returns the affected-row count from
        /// ExecuteNonQuery.
        /// </summary>
        public int AddMorePhoneByTask(int taskid, int newTaskId, int seconds, int type, int NeedRecallDialtime, int ifhistory)
        {
            string sql = "";
            MySqlParameter[] parameters = null;

            // The order matters: Take(4) below keeps the first four parameters and drops @seconds,
            // which only the call-record queries use.
            List<MySqlParameter> mysqlParam = new List<MySqlParameter> {
                new MySqlParameter("@newTaskId", MySqlDbType.Int32) { Value = newTaskId },
                new MySqlParameter("@taskid", MySqlDbType.Int32) { Value = taskid },
                new MySqlParameter("@NeedRecallDialtime", MySqlDbType.Int32) { Value = NeedRecallDialtime },
                new MySqlParameter("@LogDate", MySqlDbType.Date) { Value = DateTime.Now.Date },
                new MySqlParameter("@seconds", MySqlDbType.Int32) { Value = seconds },
            };

            if (ifhistory == 0)
            {
                if (type == 0)
                {
                    // type 0 copies every detail row of the source task, keeping its customer,
                    // phone and user columns.
                    sql = @"
                        INSERT INTO tbl_autodialtaskdetail(
                            `EnterID`,`TaskID`,Vistorid,Khname,Kharea,`Phone`,`UserID`,`Status`,LogDate,NeedRecallDialtime
                        ) 
                        SELECT 
                            `EnterID`,@newTaskId,Vistorid,Khname,Kharea,`Phone`,`UserID`,0,@LogDate,@NeedRecallDialtime 
                        FROM tbl_autodialtaskdetail 
                        WHERE TaskID = @taskid";
                    parameters = mysqlParam.Take(4).ToArray();
                }
                else
                {
                    // For other types the copied values come from the call-record rows (b) joined
                    // to the source detail rows. The CallTime <= @seconds condition keeps only
                    // joined rows with a call record in that range; for example, seconds 10 keeps
                    // calls of 10 or less.
                    sql = @"
                    INSERT INTO tbl_autodialtaskdetail(
                        `EnterID`,`TaskID`,Vistorid,Khname,Kharea,`Phone`,`UserID`,`Status`,LogDate,NeedRecallDialtime
                    ) 
                    SELECT 
                        b.`EnterID`,@newTaskId,b.Vistorid,b.Khname,b.Kharea,b.`Phone`,b.`UserID`,0,@LogDate,@NeedRecallDialtime 
                    FROM tbl_autodialtaskdetail a 
                    LEFT OUTER JOIN tbl_callrecord b ON a.id=b.AutodialTaskDetailid 
                    WHERE a.TaskId = @taskid AND b.CallTime <= @seconds";
                    parameters = mysqlParam.ToArray();
                }
            }
            else
            {
                if (type == 0)
                {
                    // The same full copy as the live type 0 case, but read from the history detail
                    // table. The destination is still the live table.
                    sql = @"
                        INSERT INTO tbl_autodialtaskdetail(
                            `EnterID`,`TaskID`,Vistorid,Khname,Kharea,`Phone`,`UserID`,`Status`,LogDate,NeedRecallDialtime
                        ) 
                        SELECT 
                            `EnterID`,@newTaskId,Vistorid,Khname,Kharea,`Phone`,`UserID`,0,@LogDate,@NeedRecallDialtime 
                        FROM tbl_autodialtaskdetail_history 
                        WHERE TaskID = @taskid";
                    parameters = mysqlParam.Take(4).ToArray();
                }
                else
                {
                    // The history version of the call-record copy. It writes into the live detail
                    // table with the same CallTime limit.
                    sql = @"
                    INSERT INTO tbl_autodialtaskdetail(
                        `EnterID`,`TaskID`,Vistorid,Khname,Kharea,`Phone`,`UserID`,`Status`,LogDate,NeedRecallDialtime
                    ) 
                    SELECT 
                        b.`EnterID`,@newTaskId,b.Vistorid,b.Khname,b.Kharea,b.`Phone`,b.`UserID`,0,@LogDate,@NeedRecallDialtime 
                    FROM tbl_autodialtaskdetail_history a 
                    LEFT OUTER JOIN tbl_callrecord b ON a.id=b.AutodialTaskDetailid 
                    WHERE a.TaskId = @taskid AND b.CallTime <= @seconds";
                    parameters = mysqlParam.ToArray();
                }
            }


            return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, parameters);
        }





        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }

    /// <summary>
    /// One row of the success response: a new detail row's Id and its phone number, both as
    /// strings.
    /// </summary>
    public class TaskDetailModel2
    {
        public string taskdetailid { get; set; }
        public string phone { get; set; }
    }


    /// <summary>
    /// The success envelope, in the same shape as the error envelope. errno is set to "0" and data
    /// lists the new detail rows.
    /// </summary>
    public class susscssTaskDetailLogModel2
    {
        public string errno { get; set; }
        public List<TaskDetailModel2> data { get; set; }
    }
}
