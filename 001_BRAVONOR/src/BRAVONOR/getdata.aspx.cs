/*
 * Helper methods for an ASP.NET page that read and write MySQL tables through MyEnum.DBDB with
 * parameterized SQL, post form data over HTTP to handlers on the current request's host, and turn
 * DataTables into hand-built JSON text. The longer database paths are mysqlapp, which writes one
 * task row and then the detail, user and name-decoding steps keyed on that task's Rowid, and
 * SendSMSInfo, which looks up a city for every number before inserting one SMS row per number.
 * getcurrentuser keeps a round-robin seat pointer in the shared tbl_pagecallset row.
 * getuserLinManPower combines the Session login, the user's permission strings and call records to
 * return either an empty string (allowed) or a fixed refusal message. The methods share no fields;
 * state lives in the database, Session, Request and AppSettings.
 */
using BRAVONOR.Common;
using DBUtility;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace BRAVONOR
{
    public partial class getdata : System.Web.UI.Page
    {
        /// <summary>
        /// Creates a one-number auto-dial task and returns true on every path that doesn't throw.
        /// The steps run in this order: build the trunk lists, insert the task, look its id up by
        /// Rowid, insert the detail and user rows, then decode the stored name. If the task insert
        /// affects no rows, none of the later steps run.
        /// </summary>
        public bool mysqlapp(string taskname, string enterid, string phone, string logname, string vistorid, string khname, string kharea, string picksort, string Rowid)
        {
            // Each bound-channel row for the login supplies a trunk number in "no", and TrunksType
            // decides whether it counts as a normal or a roaming trunk.
            string strSql = "select * from tbl_channelbind where Userid = @logname";
            DataTable dt = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql, new MySqlParameter("@logname", logname)).Tables[0];

            string trunkNumbers = "";
            int existingIndex = 0;
            string roamTrunkNumbers = "";
            int trunkCount = 0;
            string sql = "";
            string sql2 = "";
            string strRoamTrunks = "";
            string strRoamTrunks2 = "";
            // The phone is passed to DecryptText only when the isentrycode setting is "1" and the
            // value is longer than 11 characters. A plain 11-digit number is used as given. The
            // setting must exist, or ToString on a missing key throws.
            if (System.Configuration.ConfigurationManager.AppSettings["isentrycode"].ToString() == "1" && phone.Length > 11)
            {
                phone = CommonMethod.DecryptText(phone.Trim());
            }


            // 使用字典优化重复检查
            var duplicateCheck = new Dictionary<string, int>();

            if (dt.Rows.Count > 0)
            {
                // Rows whose TrunksType is not 3 become normal trunks, and rows with a null
                // TrunksType join neither list. Example: rows (801, type 1), (802, type 2), (801,
                // type 1), (900, type 3) give trunkNumbers "801,802" and roamTrunkNumbers "900".
                foreach (DataRow r in dt.AsEnumerable()
                    .Where(r => !r.IsNull("TrunksType") && Convert.ToInt32(r["TrunksType"]) != 3)
                    .ToArray())
                {
                    // The dictionary only tests whether a number has been seen, so duplicates are
                    // added once, in first-seen order. The stored index is not read again.
                    if (!duplicateCheck.TryGetValue(r["no"].ToString(), out existingIndex))
                    {
                        trunkNumbers += r["no"].ToString() + ",";
                        duplicateCheck.Add(r["no"].ToString(), trunkCount);
                        trunkCount++;
                    }
                }
            }

            // The Trunks column and its parameter are spliced into the INSERT only when at least
            // one normal trunk exists, so an empty list leaves the column out rather than writing
            // an empty string.
            if (trunkNumbers.Length > 0)
            {
                trunkNumbers = trunkNumbers.Substring(0, trunkNumbers.Length - 1);
                sql = ",Trunks";
                sql2 = ",@trunks";
            }

            if (dt.Rows.Count > 0)
            {
                // Roaming trunks (TrunksType 3) are not deduplicated, so a repeated number appears
                // twice in the list.
                foreach (DataRow r in dt.AsEnumerable()
                    .Where(r => !r.IsNull("TrunksType") && Convert.ToInt32(r["TrunksType"]) == 3)
                    .ToArray())
                {
                    roamTrunkNumbers += r["no"].ToString() + ",";
                }
            }

            if (roamTrunkNumbers.Length > 0)
            {
                roamTrunkNumbers = roamTrunkNumbers.Substring(0, roamTrunkNumbers.Length - 1);
                strRoamTrunks = ",RoamTrunks";
                strRoamTrunks2 = ",@roamtrunks";
            }

            // 初始化 taskid
            string taskid = "0";

            // 使用传入的Rowid作为strguid
            string strguid = Rowid;
            
            // The interpolated parts are only the fixed column and parameter fragments chosen
            // above. Every value still goes in through parameters. Start and end times are fixed
            // at 00:01 and 23:59.
            string inserttask = $@"
                INSERT INTO tbl_autodialtask(
                    EnterID, TaskName, startTime, endtime, ReDialQty, IntervalTime, ChannelQty, 
                    Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath, Picksort, SubmitType, 
                    Workstatus, UserID, Addtime, LogDate, Rowid, Priority{sql}{strRoamTrunks}
                ) VALUES (
                    @enterid, @taskname, @startTimeVal, @endTimeVal, 0, 1, 1, '', '1', '0', '0', '', 
                    @picksort, 0, 0, @logname, NOW(), NOW(), @strguid, 0{sql2}{strRoamTrunks2}
                )";


            int taskRows = MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, inserttask,
                new MySqlParameter("@enterid", enterid),
                new MySqlParameter("@taskname", taskname),
                new MySqlParameter("@startTimeVal", MySqlDbType.VarChar) { Value = "00:01" },
                new MySqlParameter("@endTimeVal", MySqlDbType.VarChar) { Value = "23:59" },
                new MySqlParameter("@picksort", picksort),
                new MySqlParameter("@logname", logname),
                new MySqlParameter("@strguid", strguid),
                new MySqlParameter("@trunks", trunkNumbers),
                new MySqlParameter("@roamtrunks", roamTrunkNumbers));

            if (taskRows > 0)
            {
                // The new task's id is found again by the Rowid passed in. If several tasks share
                // that Rowid, the first row returned is used. If none is found, taskid stays "0"
                // and the detail and user rows are written with TaskID 0.
                string str22 = "select id taskid from tbl_autodialtask where Rowid = @strguid";
                DataSet ds22 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, str22, new MySqlParameter("@strguid", strguid));
                if (ds22 != null && ds22.Tables.Count > 0 && ds22.Tables[0].Rows.Count > 0)
                {
                    taskid = ds22.Tables[0].Rows[0]["taskid"].ToString();
                }


                string insertdetail = $@"
                        INSERT INTO tbl_autodialtaskdetail(
                            EnterID, TaskID, Vistorid, Khname, Kharea, Phone, 
                            UserID, Status, LogDate, Rowid
                        ) VALUES (
                            @enterid, @taskid, @vistorid, @khname, @kharea, @phone,
                            @logname, 0, NOW(), @strguid
                        )";

                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, insertdetail,
                    new MySqlParameter("@enterid", enterid),
                    new MySqlParameter("@taskid", taskid),
                    new MySqlParameter("@vistorid", vistorid),
                    new MySqlParameter("@khname", khname),
                    new MySqlParameter("@kharea", kharea),
                    new MySqlParameter("@phone", phone),
                    new MySqlParameter("@logname", logname),
                    new MySqlParameter("@strguid", strguid));


                // Assigns the calling login as the only user of the task, with sortNo 0.
                string insertuser = @"
                    INSERT INTO tbl_autodialuser(
                        EnterID, TaskID, UserID, sortNo, LogDate
                    ) VALUES (
                        @enterid, @taskid, @logname, 0, NOW()
                    )";

                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, insertuser,
                    new MySqlParameter("@enterid", enterid),
                    new MySqlParameter("@taskid", taskid),
                    new MySqlParameter("@logname", logname));

                

                // Replaces Khname with its Base64 decoding only in this Rowid's detail rows that
                // still hold exactly the passed name. In MySQL, FROM_BASE64 gives NULL for text
                // that is not valid Base64, and NULL != '' is not true, so such names are left
                // unchanged; names that decode to empty are also left unchanged.
                string decodeKhnameSql = "update tbl_autodialtaskdetail set Khname=FROM_BASE64(Khname) where Rowid=@strguid and Khname=@khname and FROM_BASE64(Khname)!=''";
                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, decodeKhnameSql, new MySqlParameter("@strguid", strguid), new MySqlParameter("@khname", khname));
            }
            return true;
        }

        /// <summary>
        /// Picks the next seat from the single tbl_pagecallset row, stores it back as currentseat,
        /// and returns "seat,mode". The mode is "1" for the round-robin branch and "0" otherwise.
        /// Any exception is logged and turned into an empty string.
        /// </summary>
        public string getcurrentuser()
        {
            try
            {
                string Seat = "";
                string sql = "select * from tbl_pagecallset where 1=1 ";
                DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql);
                String callintype = "";
                // Round-robin runs only when a row exists and callintype is "0". Every other case,
                // including an empty table, goes to the fixed-seat branch, which reads Rows[0]; on
                // an empty table that throws and the catch returns "".
                if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["callintype"].ToString() == "0")
                {//轮询
                    // Example with userset "a,b,c": currentseat "a" gives "b", currentseat "c"
                    // wraps to "a". If currentseat is not in the list, Seat stays empty and the
                    // first entry is used below.
                    if (ds.Tables[0].Rows[0]["userset"].ToString().IndexOf(",", 0) >= 0)
                    {
                        var userstr = ds.Tables[0].Rows[0]["userset"].ToString().Split(',');
                        if (userstr.Length > 0)
                        {
                            for (int i = 0; i <= userstr.Length - 1; i++)
                            {
                                if (userstr[i].Equals(ds.Tables[0].Rows[0]["currentseat"].ToString()))
                                {
                                    if (i < userstr.Length - 1)
                                    {
                                        Seat = userstr[i + 1];
                                    }
                                    if (i == userstr.Length - 1)
                                    {
                                        Seat = userstr[0];
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    // A list with no comma skips the search, so its whole value is the seat every
                    // time.
                    if (Seat.Length <= 0)
                    {
                        if (ds.Tables[0].Rows[0]["userset"].ToString().IndexOf(",", 0) >= 0)
                        {
                            Seat = ds.Tables[0].Rows[0]["userset"].ToString().Split(',')[0];
                        }
                        else{
                             Seat = ds.Tables[0].Rows[0]["userset"].ToString();
                        }
                    }

                    sql = "update tbl_pagecallset set currentseat=@currentseat";
                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, new MySqlParameter("@currentseat", Seat));
                    callintype= "1";
                }
                else
                {//固定坐席
                    // In fixed mode the first entry is always chosen. Example: userset "a,b"
                    // returns "a,0".
                    Seat = ds.Tables[0].Rows[0]["userset"].ToString().Split(',')[0];
                    sql = "update tbl_pagecallset set currentseat=@currentseat";
                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, new MySqlParameter("@currentseat", Seat));
                    callintype = "0";
                }
                // Example: round-robin choosing seat "b" returns "b,1". Callers split on the comma
                // to get the seat and the mode.
                Seat = Seat + ","+ callintype;
                return Seat;
            }
            catch (Exception e)
            {
                MyAccess.WriteLog("outcallpage：", e.Message, "Server", null);
                return "";
            }
        }

        /// <summary>
        /// DataTable转换为Json
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string DataTableToJson(DataTable dt)
        {
            // Builds a JSON array by string concatenation, with a newline after each field. Every
            // value is emitted as a quoted string whatever its column type. An empty table returns
            // "[]".
            string jsonString = string.Empty;
            if (dt.Rows.Count > 0)
            {
                string[] jsonCol = new string[dt.Columns.Count];
                for (int c = 0; c <= dt.Columns.Count - 1; c++)
                {
                    jsonCol[c] = dt.Columns[c].ColumnName;
                }

                for (int r = 0; r <= dt.Rows.Count - 1; r++)
                {
                    jsonString += "{";
                    for (int c = 0; c <= dt.Columns.Count - 1; c++)
                    {
                        // The separator depends on position: fields before the last column end
                        // with a comma, the last column closes the object with "}," unless this is
                        // the last row, which closes with "}" alone. Example: two rows with
                        // columns id,name produce
                        // [{"id":"1",\n"name":"x"},\n{"id":"2",\n"name":"y"}\n].
                        if (c < dt.Columns.Count - 1)
                        {
                            // Each value goes through MyCode.iso8859_gb2312 and then
                            // HttpUtility.JavaScriptStringEncode before it is quoted.
                            jsonString += "\"" + jsonCol[c] + "\":\"" + HttpUtility.JavaScriptStringEncode(MyCode.iso8859_gb2312(dt.Rows[r][c].ToString())) + "\",\n";
                        }
                        else if (c == dt.Columns.Count - 1 && r < dt.Rows.Count - 1)
                        {
                            jsonString += "\"" + jsonCol[c] + "\":\"" + HttpUtility.JavaScriptStringEncode(MyCode.iso8859_gb2312(dt.Rows[r][c].ToString())) + "\"},\n";
                        }
                        else
                        {
                            jsonString += "\"" + jsonCol[c] + "\":\"" + HttpUtility.JavaScriptStringEncode(MyCode.iso8859_gb2312(dt.Rows[r][c].ToString())) + "\"}\n";
                        }
                    }
                }
            }
            return "[" + jsonString + "]";
        }

        /// <summary>
        /// Sets status to 1 on every tbl_ordernotice row and returns the number of rows the update
        /// affected.
        /// </summary>
        public int clearordercount()
        {
            string strsql = "update tbl_ordernotice set `status`=1 where 1=1 ";
            return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strsql);
        }

        /// <summary>
        /// Inserts one tbl_sendsms row per comma-separated phone number, all with the same content,
        /// time and sender. It returns -99 whether or not the inserts ran, and exceptions are only
        /// logged.
        /// </summary>
        public int SendSMSInfo(string phone, string content, string logname)
        {
            int flag = -99;
            try
            {
                string enterid = ConfigurationManager.AppSettings["enterid"];

                string khArea = "";
                string sendtime = System.DateTime.Now.ToString();
                string type = "1";
                string logdate = System.DateTime.Now.ToShortDateString();//送短信时的日期
                string[] phonestr = phone.Split(',');
                // Each number's first seven characters are looked up in tbl_telsource to find its
                // city. Cities are collected comma-separated in the order of the numbers, an
                // empty one for a number without a city.
                for (int i = 0; i < phonestr.Length; i++)
                {
                    // Every number must have at least seven characters. A shorter one makes
                    // Substring throw, and because all lookups run before any insert, no SMS row
                    // is written for the whole batch.
                    string phonePrefix = phonestr[i].Substring(0, 7);
                    string sqlKhArea = "select city from tbl_telsource where num = @phonePrefix";
                    var dsKhArea = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sqlKhArea, new MySqlParameter("@phonePrefix", phonePrefix));
                    if (dsKhArea != null && dsKhArea.Tables.Count > 0 && dsKhArea.Tables[0].Rows.Count > 0)
                    {
                        khArea += MyCode.iso8859_gb2312(dsKhArea.Tables[0].Rows[0]["city"].ToString()) + ",";
                    }
                    else
                    {
                        khArea += ",";
                    }
                    dsKhArea.Dispose();
                }
                // Example for "13800001111,13900002222" where only the first prefix has a city X:
                // khArea grows to "X,,", the trim makes it "X,", and Split gives ["X", ""], so
                // each number gets the area at its own index.
                if (khArea.Length > 0)
                {
                    khArea = khArea.Substring(0, khArea.Length - 1);
                }

                string strInsert = @"
                    INSERT INTO tbl_sendsms(
                        enterid, content, phone, khname, kharea, sendtime, state, type, logdate, adduserid
                    ) VALUES (
                        @enterid, @content, @phone, @khname, @kharea, @sendtime, @state, @type, @logdate, @adduserid
                    )";

                // Only the part of logname before the first comma is stored as the sender id.
                string userID = logname.Split(',')[0];
                int status = 1;
                // The content is URL-decoded first and then passed to MyCode.ConvertBaseStr, once
                // for the whole batch.
                string newContent = MyCode.ConvertBaseStr(Server.UrlDecode(content));
                for (int i = 0; i <= phonestr.Length - 1; i++)
                {
                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strInsert,
                        new MySqlParameter("@enterid", enterid),
                        new MySqlParameter("@content", newContent),
                        new MySqlParameter("@phone", phonestr[i]),
                        new MySqlParameter("@khname", ""),
                        new MySqlParameter("@kharea", khArea.Split(',')[i]),
                        new MySqlParameter("@sendtime", sendtime),
                        new MySqlParameter("@state", status),
                        new MySqlParameter("@type", type),
                        new MySqlParameter("@logdate", logdate),
                        new MySqlParameter("@adduserid", userID));
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——SendSMSInfo()异常——", "————异常原因：" + ex.ToString() + "————", "Server", null);
            }
            return flag;
        }

        /// <summary>
        /// Returns CommonMethod.HashMD5 of the given code.
        /// </summary>
        public string jiami(string code)
        {
            return CommonMethod.HashMD5(code);
        }

        /// <summary>
        /// Percent-encodes every UTF-8 byte, including letters and digits, as two lowercase hex
        /// digits. Example: "A" becomes "%41" and "é" becomes "%c3%a9". PadLeft keeps bytes below
        /// 16 at two digits, so 0x0A becomes "%0a".
        /// </summary>
        public static string UrlEncode(string str)
        {
            StringBuilder result = new StringBuilder();
            byte[] byStr = System.Text.Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < byStr.Length; i++)
            {
                result.Append("%" + Convert.ToString(byStr[i], 16).PadLeft(2, '0'));
            }

            return (result.ToString());
        }

        /// <summary>
        /// Posts a speech request to autoport.ashx on the current request's host, at the port in
        /// the Adminport setting, and returns the response body. On any exception it logs and
        /// returns "".
        /// </summary>
        public string speech_synthesis(string content)
        {
            string receiving = "";
            try
            {
                string adminport = System.Configuration.ConfigurationManager.AppSettings["Adminport"].ToString();
                HttpWebRequest req = WebRequest.Create("http://" + Request.Url.Host + ":" + adminport + "/handle/autoport.ashx") as HttpWebRequest;
                req.Method = "POST";
                // After UrlEncode the words are pure ASCII, so the form body needs no further
                // escaping and its byte count equals its character count.
                content = UrlEncode(content);
                req.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is computed from the same body string that is written below, so
                // the two string expressions must stay identical. If they differ, the request
                // stream rejects the write or the request is sent short.
                req.ContentLength = Encoding.UTF8.GetByteCount("speechtype=0&words=" + content + "&per=" + 1 + "&vol=" + 5 + "&speed=" + 5 + "&pit=" + 5);
                using (StreamWriter writer = new StreamWriter(req.GetRequestStream()))
                {
                    writer.Write("speechtype=0&words=" + content + "&per=" + 1 + "&vol=" + 5 + "&speed=" + 5 + "&pit=" + 5);
                }

                HttpWebResponse rep = req.GetResponse() as HttpWebResponse;
                string result = "";
                using (Stream respStream = rep.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(respStream))
                    {
                        result = reader.ReadToEnd();
                    }
                }

                receiving = result;
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——speech_synthesis()异常——", "————异常原因：" + ex.ToString() + "————", "Server", null);
            }
            return receiving;
        }

        public void SendVoiceNotice(string phone, string noticecontent, string logname, string vocname)
        {
            try
            {
                // Posts a dial-type-4 request to AutoDailTask.ashx on the same host and port as
                // the current request. Only noticecontent is percent-encoded; logname, phone and
                // vocname go into the body as given.
                HttpWebRequest req = WebRequest.Create("http://" + Request.Url.Host + ":" + Request.Url.Port + "/AutoDailTask.ashx") as HttpWebRequest;
                req.Method = "POST";
                noticecontent = UrlEncode(noticecontent);
                req.ContentType = "application/x-www-form-urlencoded";
                // As in speech_synthesis, the length and the written body are built from matching
                // expressions, and both read the enterid setting separately.
                req.ContentLength = Encoding.UTF8.GetByteCount("enterid=" + ConfigurationManager.AppSettings["enterid"] + "&logname=" + logname + "&phone=" + phone + "&dialtype=4&voc=" + vocname + "&priority=-1&trunks=");
                using (StreamWriter writer = new StreamWriter(req.GetRequestStream()))
                {
                    writer.Write("enterid=" + ConfigurationManager.AppSettings["enterid"] + "&logname=" + logname + "&phone=" + phone + "&dialtype=4&voc=" + vocname + "&priority=-1&trunks=");
                }
                // The response body is read to the end inside using blocks so the response stream
                // is closed. Exceptions from the request or response are logged and not rethrown.
                HttpWebResponse rep = req.GetResponse() as HttpWebResponse;
                string result = "";
                using (Stream respStream = rep.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(respStream))
                    {
                        result = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——SendVoiceNotice()异常——", "————异常原因：" + ex.ToString() + "————", "Server", null);
            }
        }

        /// <summary>
        /// Returns "customer" only when the first tbl_vistor row for this visitor has CustomerType
        /// "0"; otherwise it returns "". A null vistorid is queried as "".
        /// </summary>
        public string isexsitcustomertype(string vistorid)
        {
            string flag = "";

            string strSql = "select id,CustomerType from tbl_vistor where vistorid=@vistorid";
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql, new MySqlParameter("@vistorid", MySqlDbType.VarChar) { Value = vistorid ?? "" });
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["CustomerType"].ToString() == "0")
                {
                    flag = "customer";
                }
            }
            return flag;
        }


        public void updatevistorname()
        {

        }

        /// <summary>
        /// Returns the name of the first user whose logname matches, or "" when none does. A null
        /// userid is queried as "".
        /// </summary>
        public string getusername(string userid)
        {
            string returnname = "";
            string sql = "select name from tbl_user where logname=@logname";
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = userid ?? "" });
            if (ds.Tables[0].Rows.Count > 0)
            {
                returnname = ds.Tables[0].Rows[0]["name"].ToString();
            }
            return returnname;
        }

        /// <summary>
        /// Looks for the caller's current call in call_status by username first. Only when that
        /// finds nothing does it fall back to the newest tbl_callrecord row for the seat id. It
        /// returns Json.NET output of whichever table has a row, or "" when neither does or when
        /// any exception occurs.
        /// </summary>
        public string getcallinfo(string userid, string logname, string username)
        {
            string result = string.Empty;
            try
            {
                DataTable dt = null;
                // khname and extension are selected as empty literals here, so this source always
                // yields empty values for those fields, while the fallback query fills them.
                string strSql = "SELECT phone, Kharea, '' khname, '' extension FROM call_status WHERE username = @username LIMIT 0, 1";
                DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql
                    , new MySqlParameter("@username", MySqlDbType.VarChar) { Value = username });
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    dt = ds.Tables[0];
                }
                else
                {
                    string selectSql = "SELECT phone, Kharea, khname, extension FROM tbl_callrecord WHERE seatid = @seatid ORDER BY id DESC LIMIT 0, 1";
                    DataSet dsl = MyEnum.DBDB.ExecuteQuery(CommandType.Text, selectSql
                        , new MySqlParameter("@seatid", MySqlDbType.Int32) { Value = userid });
                    if (dsl != null && dsl.Tables[0].Rows.Count > 0)
                    {
                        dt = dsl.Tables[0];
                    }
                }

                if (dt != null && dt.Rows.Count > 0)
                {
                    result = Common.Com.DataTableToJsonWithJsonNet(dt);
                }
            }
            catch (Exception ex)
            {
                string ss = ex.Message.ToString();
            }
            return result;
        }

        /// <summary>
        /// Returns the logname and ImageUrl rows from tbl_user for logname and from tbl_userextend
        /// for tplogname as one JSON result. UNION ALL keeps both rows even if they match.
        /// Exceptions are logged and leave the result as "".
        /// </summary>
        public string getheadimglognameth(string logname, string tplogname)
        {
            string result = string.Empty;
            try
            {
                DataTable dt = null;
                string selectSql = @" select logname,ImageUrl from tbl_user where logname=@logname UNION ALL select logname, ImageUrl from tbl_userextend where logname =@tplogname  ";
                DataSet dsl = MyEnum.DBDB.ExecuteQuery(CommandType.Text, selectSql
                    , new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = logname }
                    , new MySqlParameter("@tplogname", MySqlDbType.VarChar) { Value = tplogname });
                if (dsl != null && dsl.Tables[0].Rows.Count > 0)
                {
                    dt = dsl.Tables[0];
                }
                result = Common.Com.DataTableToJsonWithJsonNet(dt);
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——getheadimglognameth()异常——", "————异常原因：" + ex.ToString() + "————", "Server", null);
            }
            return result;
        }

        /// <summary>
        /// Checks whether the current user may add or edit a contact. It returns "" when nothing
        /// forbids it, and otherwise returns the first matching fixed refusal message. bid "0"
        /// selects the add-type checks and any other value the edit-type checks. All checks are
        /// skipped unless call_status or the call record supplies a sales user or a seat.
        /// </summary>
        public string getuserLinManPower(string callrecordid, string name, bool issave, string bid, string userid, string linkmanproperty, string eventid2, string lognameinfo="")
        {
            string json = "";
            string strLinManPower = "";
            string logname = "";
            string strseat = "";
            string sqldbuserid = "";
            string LinManPower2 = "";
            string functionsinfo = "";
            string rightsinfo = "";
            string namequanxian = "";
            string localuserid;

            localuserid = "";
            // Without a Session login, logname stays "", so the tbl_user lookup matches no user
            // and every permission string stays empty; only localuserid takes lognameinfo for the
            // owner comparisons.
            if (Session["logname"] != null)
            {
                logname = Session["logname"].ToString();
                localuserid = logname;
            }
            else
            {
                localuserid = lognameinfo;
            }
                

            string strSql1 = "select * from tbl_user where logname = @LogName";
            DataSet ds1 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql1, new MySqlParameter("@LogName", logname));
            if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
            {
                sqldbuserid = ds1.Tables[0].Rows[0]["id"].ToString();
                strLinManPower = ds1.Tables[0].Rows[0]["LinManPower"].ToString();
                LinManPower2 = ds1.Tables[0].Rows[0]["LinManPower2"].ToString().Trim();
                functionsinfo = ds1.Tables[0].Rows[0]["functions"].ToString().Trim();
                rightsinfo = ds1.Tables[0].Rows[0]["rights"].ToString().Trim();
                namequanxian = ds1.Tables[0].Rows[0]["name"].ToString().Trim();
            }


            string strsaleuserid = "";
            string strvisitorid = "";
            string strvisitorname = "";

            string strSql = "select * from call_status where eventid2 = @EventId2";
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql, new MySqlParameter("@EventId2", eventid2));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                strsaleuserid = ds.Tables[0].Rows[0]["username"].ToString();
                strvisitorname = ds.Tables[0].Rows[0]["VistorName"].ToString();
            }

            // A found call record replaces the visitor name taken from call_status with its
            // khname, so the record's name decides the local-write test below.
            string strSql2 = "select * from TBL_CallRecord where id = @CallRecordId";
            DataSet ds2 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql2, new MySqlParameter("@CallRecordId", callrecordid));
            if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
            {
                strseat = ds2.Tables[0].Rows[0]["Seatid"].ToString();
                strvisitorid = ds2.Tables[0].Rows[0]["VistorId"].ToString();
                strvisitorname = ds2.Tables[0].Rows[0]["khname"].ToString();
            }

            if (!string.IsNullOrEmpty(strsaleuserid) || !string.IsNullOrEmpty(strseat))
            {
                String islocalwrite = "";
                // The own-calls rule applies only when the call has no visitor name yet and a name
                // is being entered. It needs LinManPower longer than 10 characters with position 9
                // equal to '0' or '1' and position 10 equal to '0'. Example: "00000000010" turns
                // it on.
                if (string.IsNullOrEmpty(strvisitorname) && !string.IsNullOrEmpty(name))
                {
                    if (strLinManPower.Length > 10)
                    {
                        if (strLinManPower.Substring(9, 1) == "1" || strLinManPower.Substring(9, 1) == "0")
                        {
                            if (strLinManPower.Substring(10, 1) == "0")
                            {
                                islocalwrite = "1";
                            }

                        }
                    }

                    // With the rule on, the call's seat must equal this user's id and the
                    // call_status username must equal this user's name; either mismatch refuses.
                    if (!string.IsNullOrEmpty(strseat) && strLinManPower.Length > 10 && islocalwrite == "1" && (sqldbuserid.Trim() != strseat.Trim()))
                    {
                        json = "只能新增本人接听的联系人";
                        return json;
                    }

                    if (!string.IsNullOrEmpty(strsaleuserid) && strLinManPower.Length > 10 && islocalwrite == "1" && (namequanxian.Trim() != strsaleuserid.Trim()))
                    {
                        json = "只能新增本人接听的联系人";
                        return json;
                    }

                }
                if (issave)
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        // Bit 4 of the functions value refuses both saving a named contact and
                        // adding one, each with its own message. Example: functions "6" gives 6 &
                        // 4 = 4 and refuses, while "3" gives 0 and passes. A non-numeric value
                        // makes Convert.ToInt32 throw out of the method.
                        if ((Convert.ToInt32(functionsinfo == "" ? "0" : functionsinfo) & 4) > 0)
                        {
                            json = "你没有编辑的权限";
                            return json;
                        }
                    }
                    else//添加按钮  没有添加权限
                    {
                        if ((Convert.ToInt32(functionsinfo == "" ? "0" : functionsinfo) & 4) > 0)
                        {
                            json = "你没有添加的权限";
                            return json;
                        }
                    }


                    // Positions 0, 3 and 6 of LinManPower gate adds when set to '1', and positions
                    // 1, 4 and 7 gate edits when set to '2'. They apply respectively to contacts
                    // owned by this user, to linkmanproperty 1 or 2, and to owner "0".
                    if (strLinManPower.Length > 10 && strLinManPower.Substring(0, 1) == "1" && bid == "0" && userid.Trim() == localuserid.Trim())
                    {
                        json = "归属本人禁止添加";
                        return json;
                    }
                    // The edit refusals for own and others' contacts are waived when the user's
                    // name contains the fixed marker text checked by IndexOf.
                    if (strLinManPower.Length > 10 && strLinManPower.Substring(1, 1) == "2" && bid != "0" && userid.Trim() == localuserid.Trim() && namequanxian.IndexOf("管理员") < 0)//只有查看权限 没有编辑权限
                    {
                        json = "归属本人禁止编辑";
                        return json;
                    }
                    // LinManPower2 is used only when it is exactly three characters long. Position
                    // 0 gates adding and position 1 gates editing contacts owned by someone other
                    // than the current login.
                    if (LinManPower2.Length == 3 && LinManPower2.Substring(0, 1) == "1" && bid == "0" && userid.Trim() != localuserid.Trim())
                    {
                        json = "归属它人禁止添加";
                        return json;
                    }
                    if (LinManPower2.Length == 3 && LinManPower2.Substring(1, 1) == "1" && bid != "0" && userid.Trim() != localuserid.Trim() && namequanxian.IndexOf("管理员") < 0)//只有查看权限 没有编辑权限
                    {
                        json = "归属它人禁止编辑";
                        return json;
                    }
                    if (strLinManPower.Length > 10 && strLinManPower.Substring(3, 1) == "1" && bid == "0")
                    {
                        if (linkmanproperty == "1" || linkmanproperty == "2")
                        {
                            json = "共享客户禁止添加";
                            return json;
                        }

                    }
                    if (strLinManPower.Length > 10 && strLinManPower.Substring(4, 1) == "2" && bid != "0")
                    {
                        if (linkmanproperty == "1" || linkmanproperty == "2")//只有查看权限 没有编辑权限
                        {
                            json = "共享客户禁止编辑";
                            return json;
                        }
                    }
                    if (strLinManPower.Length > 10 && strLinManPower.Substring(6, 1) == "1" && bid == "0" && userid.Trim() == "0")
                    {
                        json = "未定坐席禁止添加";
                        return json;
                    }
                    if (strLinManPower.Length > 10 && strLinManPower.Substring(7, 1) == "2" && bid != "0" && userid.Trim() == "0")//只有查看权限 没有编辑权限
                    {
                        json = "未定坐席禁止编辑";
                        return json;
                    }

                }

            }
            return json;
        }

        /// <summary>
        /// Produces {"data":[...]} with a single-pass StringBuilder. The trailing comma after each
        /// row's last field and after the last row is removed afterwards. Example: one row with id
        /// 1 gives {"data":[{"id":"1"}]}, and an empty table gives {"data":[]}, because the
        /// row-comma removal is skipped.
        /// </summary>
        public static string DataTable2Json(DataTable dt)
        {
            StringBuilder jsonBuilder = new StringBuilder();
            // Wraps the rows as {"data":[...]}, and each value is written as an escaped quoted string.
            jsonBuilder.Append("{\"");
            jsonBuilder.Append("data");
            jsonBuilder.Append("\":[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                jsonBuilder.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    jsonBuilder.Append("\"");
                    jsonBuilder.Append(dt.Columns[j].ColumnName);
                    jsonBuilder.Append("\":\"");
                    jsonBuilder.Append(HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString()));
                    jsonBuilder.Append("\",");
                }
                jsonBuilder.Remove(jsonBuilder.Length - 1, 1);
                jsonBuilder.Append("},");
            }
            if (dt.Rows.Count > 0)
                jsonBuilder.Remove(jsonBuilder.Length - 1, 1);
            jsonBuilder.Append("]");
            jsonBuilder.Append("}");
            return jsonBuilder.ToString();
        }
        /// <summary>
        /// Wraps each table as {"TableName":{"data":[...]}} and appends them with no separator. A
        /// set with two tables therefore returns two adjacent objects rather than a single JSON
        /// value.
        /// </summary>
        public string Dataset2Json(DataSet ds)
        {
            StringBuilder json = new StringBuilder();
            foreach (DataTable dt in ds.Tables)
            {
                json.Append("{\"");
                json.Append(dt.TableName);
                json.Append("\":");
                json.Append(DataTable2Json(dt));
                json.Append("}");
            }
            return json.ToString();
        }
    }
}
