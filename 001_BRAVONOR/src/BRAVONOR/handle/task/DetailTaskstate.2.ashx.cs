/*
 * Returns the phone number, status and id of one auto-dial task detail as JSON, looked up by the
 * positive integer `taskdetailid` request parameter. ProcessRequest first checks that parameter
 * and stops with an error if it is bad. It then queries the live detail table and its history
 * table together and reports the first row found. Success and failure both use a one-element JSON
 * array. On success the object has errno "0" and a data list of TaskDetailModel. On failure it has
 * errno "-1" and a data list holding one faildLogModel with an errorMessage.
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
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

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
        /// Runs one request from top to bottom: validate the id, query both tables, then write
        /// exactly one JSON body. Each early `return` comes right after an error body is written,
        /// so the query never runs on bad input.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string taskdetailid = "0";
            // A missing, empty, non-numeric or non-positive id all produce the same error text.
            // For example, "abc" fails TryParse, "0" and "-3" fail the `<= 0` check, and "42"
            // passes.
            if (context.Request["taskdetailid"] != "" && context.Request["taskdetailid"] != null)
            {
                taskdetailid = context.Request["taskdetailid"].ToString();
                int taskdetailid_int = 0;
                if(int.TryParse(taskdetailid, out taskdetailid_int))
                {
                    if (taskdetailid_int <= 0)
                    {
                        //错误信息
                        List<errorLogModel> mm = new List<errorLogModel>();
                        // Builds the error envelope: a list holding one errorLogModel whose data
                        // is a list holding one faildLogModel. The empty list assigned to
                        // `ww.data` is replaced by `qq` a few lines later.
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
            try
            {
                // The id text reaching this point has already parsed as a positive integer. UNION
                // also merges identical rows from the live and history tables into one.
                string strsql = "select Phone,Status,Id from tbl_autodialtaskdetail where Id=" + taskdetailid;
                strsql += " UNION select Phone, Status, Id from tbl_autodialtaskdetail_history where Id = "+taskdetailid;
                DataSet ds_1 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strsql);
                if (ds_1 != null && ds_1.Tables.Count > 0)
                {
                    // No row means the id exists in neither the live nor the history table.
                    if (ds_1.Tables[0].Rows.Count > 0)
                    {
                        List<susscssTaskDetailLogModel> list = new List<susscssTaskDetailLogModel>();
                        susscssTaskDetailLogModel model = new susscssTaskDetailLogModel();
                        model.errno = "0";
                        model.data = new List<TaskDetailModel>();

                        List<TaskDetailModel> tList = new List<TaskDetailModel>();
                        TaskDetailModel tModel = new TaskDetailModel();

                        // A NULL column comes back as DBNull, whose ToString() is "". So NULL
                        // phone, status or id values serialize as empty strings, not null.
                        tModel.phone = ds_1.Tables[0].Rows[0]["Phone"]?.ToString() ?? "";
                        tModel.state = ds_1.Tables[0].Rows[0]["Status"]?.ToString() ?? "";
                        tModel.taskdetailid = ds_1.Tables[0].Rows[0]["Id"]?.ToString() ?? "";

                        tList.Add(tModel);
                        model.data = tList;
                        list.Add(model);

                        // Only the first row is reported, even if the UNION returned more than
                        // one.
                        context.Response.Write(JsonConvert.SerializeObject(list));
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
                        ee.errorMessage = "参数taskdetailid值不存在表tbl_autodialtaskdetail里";
                        qq.Add(ee);
                        ww.data = qq;
                        mm.Add(ww);

                        context.Response.Write(JsonConvert.SerializeObject(mm));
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
                    // Reached when the query helper returns null or a DataSet with no tables.
                    ee.errorMessage = "查询表tbl_autodialtaskdetail有问题，是否已损坏";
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
                errorLogModel ww = new errorLogModel();
                ww.errno = "-1";
                ww.data = new List<faildLogModel>();
                List<faildLogModel> qq = new List<faildLogModel>();

                faildLogModel ee = new faildLogModel();
                // Any exception from the query or serialization becomes an error body carrying the
                // exception message, so the request still gets a JSON array.
                ee.errorMessage = "发生异常："+ex.Message;
                qq.Add(ee);
                ww.data = qq;
                mm.Add(ww);

                context.Response.Write(JsonConvert.SerializeObject(mm));
            }
        }

        /// <summary>
        /// False makes ASP.NET create a fresh handler instance for each request.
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
    /// Payload for one detail row; the state property carries the Status column as text.
    /// </summary>
    public class TaskDetailModel
    {
        public string taskdetailid { get; set; }
        public string phone { get; set; }
        public string state { get; set; }
    }
    /// <summary>
    /// Success wrapper: errno "0" with the detail list, serialized inside a one-element array like
    /// the error envelope.
    /// </summary>
    public class susscssTaskDetailLogModel
    {
        public string errno { get; set; }
        public List<TaskDetailModel> data { get; set; }
    }
}
