/*
 * Answers an HTTP request describing one phone channel from call_status, chosen by an optional
 * type filter and an optional channel number no. Type 0 covers every channel, type 1 only
 * channelType 0, and type 2 joins tbl_userpicksort and keeps channelType 2 rows. A missing type
 * behaves as 0, and a missing or empty no means no number filter. After the main query, the first
 * row is enriched from tbl_channelbind or tbl_userpicksort, depending on branch and channelType.
 * Every response is a JSON array of one object: errno "0" with ChannelModel data, or errno "-1"
 * with an errorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;

namespace BRAVONOR.handle.trunk
{
    /// <summary>
    /// list 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class list : IHttpHandler
    {

        /// <summary>
        /// Validates type, then no, and only then queries. Each validation failure writes its error
        /// array and returns before any database call.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // Stays "0" when the type key is absent, so a request without type is handled as type
            // 0.
            string type = "0";
            // Three cases are split here: a non-empty value is parsed and range-checked, an empty
            // one is refused just below, and an absent one keeps the default.
            if (context.Request["type"] != "" && context.Request["type"] != null)
            {
                type = context.Request["type"].ToString();
                int iType = 0;
                if (int.TryParse(type, out iType))
                {
                    // Only 0, 1 and 2 select a branch. Values such as "3" or "-1" parse fine but
                    // are refused here.
                    if (iType != 0 && iType != 1 && iType != 2)
                    {
                        List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                        BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                        model.errno = "-1";
                        model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                        List<task.faildLogModel> fList = new List<task.faildLogModel>();
                        task.faildLogModel faildModel = new task.faildLogModel();
                        faildModel.errorMessage = "参数type值输入不对！只能输入0、1、2的三个数字内";
                        fList.Add(faildModel);
                        model.data = fList;
                        errorModel.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                        return;
                    }
                }
                else
                {
                    // Text that is not an integer, such as "a" or "1.0", gets the same message as
                    // an out-of-range number.
                    List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                    BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                    model.errno = "-1";
                    model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                    List<task.faildLogModel> fList = new List<task.faildLogModel>();
                    task.faildLogModel faildModel = new task.faildLogModel();
                    faildModel.errorMessage = "参数type值输入不对！只能输入0、1、2的三个数字内";
                    fList.Add(faildModel);
                    model.data = fList;
                    errorModel.Add(model);
                    context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                    return;
                }
            }
            else if (context.Request["type"] == "" && context.Request["type"] != null)
            {
                // A type sent with no value, e.g. ?type=, is refused with its own message rather
                // than falling back to type 0.
                List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                model.errno = "-1";
                model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                List<task.faildLogModel> fList = new List<task.faildLogModel>();
                task.faildLogModel faildModel = new task.faildLogModel();
                faildModel.errorMessage = "参数type值不能为空！";
                fList.Add(faildModel);
                model.data = fList;
                errorModel.Add(model);
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                return;
            }
            // Empty means no channel-number filter. Unlike type, an empty no is not rejected; it
            // behaves as if absent.
            string no = "";
            if (context.Request["no"] != "" && context.Request["no"] != null)
            {
                no = context.Request["no"].ToString();
                int iNo = 0;
                if (int.TryParse(no, out iNo))
                {
                    // Zero and negatives are refused, so any no filter that reaches the SQL is at
                    // least 1.
                    if (iNo <= 0)
                    {
                        List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                        BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                        model.errno = "-1";
                        model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                        List<task.faildLogModel> fList = new List<task.faildLogModel>();
                        task.faildLogModel faildModel = new task.faildLogModel();
                        faildModel.errorMessage = "参数no值输入不对！只能是大于等于0的数字";
                        fList.Add(faildModel);
                        model.data = fList;
                        errorModel.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                        return;
                    }
                }
                else
                {
                    // A non-integer no such as "abc" is refused with the same message as a
                    // non-positive one.
                    List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                    BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                    model.errno = "-1";
                    model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                    List<task.faildLogModel> fList = new List<task.faildLogModel>();
                    task.faildLogModel faildModel = new task.faildLogModel();
                    faildModel.errorMessage = "参数no值输入不对！只能是大于等于0的数字";
                    fList.Add(faildModel);
                    model.data = fList;
                    errorModel.Add(model);
                    context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                    return;
                }
            }

            // Any failure in the queries or while reading columns, for example a column name the
            // row lacks, is caught below and returned as errno "-1" with the exception message.
            try
            {
                // Type 0 accepts every channelType. Which extra lookup runs below depends on the
                // row's own channelType value.
                if (type == "0")
                {
                    string sql = "";
                    if (no == "")
                    {
                        sql = "select no,channelType,phonum from call_status";
                    }
                    else
                    {
                        // The validated digits become part of the SQL text; for example, no=5
                        // yields "... from call_status where no=5".
                        sql = "select no,channelType,phonum from call_status where no=" + no;
                    }
                    // The parameter array is empty because any filter value is already inside the
                    // SQL text.
                    DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql, new System.Data.Odbc.OdbcParameter[0]);
                    // A null DataSet, no tables and zero rows all produce the same error message
                    // in the else branch.
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        List<BRAVONOR.handle.trunk.susscssChannelLogModel> list = new List<BRAVONOR.handle.trunk.susscssChannelLogModel>();
                        BRAVONOR.handle.trunk.susscssChannelLogModel model = new BRAVONOR.handle.trunk.susscssChannelLogModel();
                        model.errno = "0";
                        model.data = new List<BRAVONOR.handle.trunk.ChannelModel>();
                        List<BRAVONOR.handle.trunk.ChannelModel> cList = new List<BRAVONOR.handle.trunk.ChannelModel>();
                        BRAVONOR.handle.trunk.ChannelModel cModel = new BRAVONOR.handle.trunk.ChannelModel();
                        // Only Rows[0] becomes output, so without a no filter the response carries
                        // one channel: whichever row the query returns first. phonum maps to
                        // trunknumber and channelType to type.
                        cModel.trunknumber = ds.Tables[0].Rows[0]["phonum"]?.ToString() ?? "" ;
                        cModel.no = ds.Tables[0].Rows[0]["no"]?.ToString() ?? "";
                        cModel.type = ds.Tables[0].Rows[0]["channelType"]?.ToString() ?? "";


                        // channelType is compared as text, so only the exact value "0" triggers
                        // the binding lookup.
                        if ((ds.Tables[0].Rows[0]["channelType"]?.ToString() ?? "") == "0")
                        {
                            // cModel.no was just read from the row, so the bind lookup uses the
                            // database's channel number.
                            string sqlBind = "select * from tbl_channelbind where no=" + cModel.no;
                            DataSet dsBind = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sqlBind, new System.Data.Odbc.OdbcParameter[0]);
                            // With no bind row, channelmode and bindseatlist are never assigned
                            // and stay null, which Json.NET writes as null by default.
                            if (dsBind != null && dsBind.Tables.Count > 0 && dsBind.Tables[0].Rows.Count > 0)
                            {
                                // These defaults apply to a bind row whose TrunksType is neither
                                // "1" nor "0": channelmode "0" and an empty seat list.
                                cModel.channelmode = "0";
                                cModel.bindseatlist = "";
                                // Only the first bind row is read. TrunksType "1" maps to
                                // channelmode "1". TrunksType "0" maps to channelmode "2" plus
                                // that row's username as bindseatlist; e.g. TrunksType 0 with
                                // username u1 gives channelmode "2", bindseatlist "u1".
                                if ((dsBind.Tables[0].Rows[0]["TrunksType"]?.ToString() ?? "") == "1")
                                {
                                    cModel.channelmode = "1";
                                }
                                else if ((dsBind.Tables[0].Rows[0]["TrunksType"]?.ToString() ?? "") == "0")
                                {
                                    cModel.channelmode = "2";
                                    cModel.bindseatlist = dsBind.Tables[0].Rows[0]["username"]?.ToString() ?? "";
                                }

                            }
                        }

                        // Preset so both fields are empty strings, not null, for any channelType
                        // other than "2", and also when no pick row is found.
                        cModel.Extension = "";
                        cModel.logname = "";
                        if ((ds.Tables[0].Rows[0]["channelType"]?.ToString() ?? "") == "2")
                        {
                            // tbl_userpicksort is matched on its channel column against the
                            // channel number, and only the first matching row's Extension and
                            // UserID are used.
                            string sqlUserPick = "select * from tbl_userpicksort where channel=" + cModel.no;
                            DataSet dsUserPick = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sqlUserPick, new System.Data.Odbc.OdbcParameter[0]);
                            if (dsUserPick != null && dsUserPick.Tables.Count > 0 && dsUserPick.Tables[0].Rows.Count > 0)
                            {
                                cModel.Extension = dsUserPick.Tables[0].Rows[0]["Extension"]?.ToString() ?? "";
                                cModel.logname = dsUserPick.Tables[0].Rows[0]["UserID"]?.ToString() ?? ""; 
                            }

                        }
                        
                        

                        // The success array always holds exactly one object with one channel, even
                        // when the query returned several rows.
                        cList.Add(cModel);
                        model.data = cList;
                        list.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(list));
                        return;


                    }
                    else
                    {
                        List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                        BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                        model.errno = "-1";
                        model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                        List<task.faildLogModel> fList = new List<task.faildLogModel>();
                        task.faildLogModel faildModel = new task.faildLogModel();
                        faildModel.errorMessage = "没有查询到符合条件的通道";
                        fList.Add(faildModel);
                        model.data = fList;
                        errorModel.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                        return;
                    }
                }
                else if (type == "1")
                {
                    // The SQL already restricts rows to channelType 0, so the binding lookup below
                    // runs without re-checking channelType.
                    string sql = "";
                    if (no == "")
                    {
                        sql = "select no,channelType,phonum from call_status where channelType=0";
                    }
                    else
                    {
                        sql = "select no,channelType,phonum from call_status where channelType=0 and no=" + no; 
                    }
                    DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql, new System.Data.Odbc.OdbcParameter[0]);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        List<BRAVONOR.handle.trunk.susscssChannelLogModel> list = new List<BRAVONOR.handle.trunk.susscssChannelLogModel>();
                        BRAVONOR.handle.trunk.susscssChannelLogModel model = new BRAVONOR.handle.trunk.susscssChannelLogModel();
                        model.errno = "0";
                        model.data = new List<BRAVONOR.handle.trunk.ChannelModel>();
                        List<BRAVONOR.handle.trunk.ChannelModel> cList = new List<BRAVONOR.handle.trunk.ChannelModel>();
                        BRAVONOR.handle.trunk.ChannelModel cModel = new BRAVONOR.handle.trunk.ChannelModel();
                        cModel.trunknumber = ds.Tables[0].Rows[0]["phonum"]?.ToString() ?? "";
                        cModel.no = ds.Tables[0].Rows[0]["no"]?.ToString() ?? "";
                        cModel.type = ds.Tables[0].Rows[0]["channelType"]?.ToString() ?? "";
                        // Same TrunksType-to-channelmode mapping as in the type 0 branch.
                        // channelmode and bindseatlist stay null when the channel has no bind row.
                        string sqlBind = "select * from tbl_channelbind where no=" + cModel.no;
                        DataSet dsBind = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sqlBind, new System.Data.Odbc.OdbcParameter[0]);
                        if (dsBind != null && dsBind.Tables.Count > 0 && dsBind.Tables[0].Rows.Count > 0)
                        {
                            cModel.channelmode = "0";
                            cModel.bindseatlist = "";
                            if ((dsBind.Tables[0].Rows[0]["TrunksType"]?.ToString() ?? "") == "1")
                            {
                                cModel.channelmode = "1";
                            }
                            else if ((dsBind.Tables[0].Rows[0]["TrunksType"]?.ToString() ?? "") == "0")
                            {
                                cModel.channelmode = "2";
                                cModel.bindseatlist = dsBind.Tables[0].Rows[0]["username"]?.ToString() ?? "";
                            }

                        }
                        // This branch does no tbl_userpicksort lookup, so Extension and logname
                        // are always empty strings.
                        cModel.Extension = "";
                        cModel.logname = "";
                        cList.Add(cModel);
                        model.data = cList;
                        list.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(list));
                        return;


                    }
                    else
                    {
                        List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                        BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                        model.errno = "-1";
                        model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                        List<task.faildLogModel> fList = new List<task.faildLogModel>();
                        task.faildLogModel faildModel = new task.faildLogModel();
                        faildModel.errorMessage = "没有查询到符合条件的通道";
                        fList.Add(faildModel);
                        model.data = fList;
                        errorModel.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                        return;
                    }
                }
                else if (type == "2")
                {
                    // Extension and UserID come straight from the join instead of a second query.
                    // channelmode and bindseatlist are never set here and serialize as null.
                    string sql = "";
                    if (no == "")
                    {
                        // The WHERE clause tests ups.EnterID, which is null for channels without a
                        // tbl_userpicksort match. So only channels that have a pick row with
                        // EnterID 400 are returned.
                        sql = "select cs.no,cs.channelType,ups.UserID,ups.Extension,cs.phonum from call_status cs left JOIN tbl_userpicksort ups on cs.no=ups.channel where ups.EnterID=400 and cs.channelType=2 order by cs.no";
                    }
                    else
                    {
                        sql = "select cs.no,cs.channelType,ups.UserID,ups.Extension,cs.phonum from call_status cs left JOIN tbl_userpicksort ups on cs.no=ups.channel where ups.EnterID=400 and cs.channelType=2 and cs.no=" + no + " order by cs.no"; 
                    }
                    DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql, new System.Data.Odbc.OdbcParameter[0]);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        List<BRAVONOR.handle.trunk.susscssChannelLogModel> list = new List<BRAVONOR.handle.trunk.susscssChannelLogModel>();
                        BRAVONOR.handle.trunk.susscssChannelLogModel model = new BRAVONOR.handle.trunk.susscssChannelLogModel();
                        model.errno = "0";
                        model.data = new List<BRAVONOR.handle.trunk.ChannelModel>();
                        List<BRAVONOR.handle.trunk.ChannelModel> cList = new List<BRAVONOR.handle.trunk.ChannelModel>();
                        BRAVONOR.handle.trunk.ChannelModel cModel = new BRAVONOR.handle.trunk.ChannelModel();
                        // Because of ORDER BY cs.no, Rows[0] is the lowest-numbered match: if
                        // channels 7 and 3 both qualify, channel 3 is reported.
                        cModel.trunknumber = ds.Tables[0].Rows[0]["phonum"]?.ToString() ?? "";
                        cModel.no = ds.Tables[0].Rows[0]["no"]?.ToString() ?? "";
                        cModel.type = ds.Tables[0].Rows[0]["channelType"]?.ToString() ?? "";
                        cModel.Extension = ds.Tables[0].Rows[0]["Extension"]?.ToString() ?? "";
                        cModel.logname = ds.Tables[0].Rows[0]["UserID"]?.ToString() ?? "";
                        cList.Add(cModel);
                        model.data = cList;
                        list.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(list));
                        return;
                    }
                    else
                    {
                        List<BRAVONOR.handle.task.errorLogModel> errorModel = new List<BRAVONOR.handle.task.errorLogModel>();
                        BRAVONOR.handle.task.errorLogModel model = new BRAVONOR.handle.task.errorLogModel();
                        model.errno = "-1";
                        model.data = new List<BRAVONOR.handle.task.faildLogModel>();
                        List<task.faildLogModel> fList = new List<task.faildLogModel>();
                        task.faildLogModel faildModel = new task.faildLogModel();
                        faildModel.errorMessage = "没有查询到符合条件的通道";
                        fList.Add(faildModel);
                        model.data = fList;
                        errorModel.Add(model);
                        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorModel));
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception message is appended to a fixed prefix and returned with errno
                // "-1".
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
