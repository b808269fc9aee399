/*
 * Accepts HTTP requests that either create an outbound dial task in the database or look up the
 * recording for one dialed number. ProcessRequest takes the dial branch only when the request's
 * enterid equals the value from getenterid. That branch gathers the optional fields, may replace a
 * voice path with a synthesized .wav from speech_synthesis, and may queue an SMS row. It then
 * hands everything to AutoDial, which writes the task, its per-number detail rows, agent rows and
 * key rows. When the phonekey app setting is non-empty, phone numbers arrive as Base64 3DES
 * ciphertext and are decrypted with DesDecrypt, keyed by GetKeyMd5Hash of that setting.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using DBUtility;
using System.Data.Odbc;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Text;
using System.Security.Cryptography;
using System.Configuration;

namespace BRAVONOR
{
    /// <summary>
    /// AutoDailTask 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class AutoDailTask : IHttpHandler
    {

        /// <summary>
        /// Chooses one of three paths: a dial request when enterid matches and logname is given, a
        /// recording lookup when recordID is given, and otherwise a plain-text error message.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string result = "-1";

            // The comparison with getenterid is a string comparison made on every request, so
            // "007" does not match an id of "7".
            if (context.Request["enterid"] != "" && context.Request["enterid"] != null && context.Request["enterid"] == getenterid() && context.Request["logname"] != "" && context.Request["logname"] != null)
            {
                int enterID = Convert.ToInt32(context.Request["enterid"]); //企业ID
                string logname = context.Request["logname"].ToString(); //登录用户
                // Callers of the dial branch must send phone and dialtype, because both are read
                // with ToString directly rather than through the empty/null checks used for the
                // optional fields.
                string phone = context.Request["phone"].ToString(); //手机号
                phone = phone.Trim().ToString();
                // Only a leading "0755" is stripped: "075512345678" becomes "12345678", while
                // "10755123" is left as it is.
                if (phone.IndexOf("0755", 0) == 0)
                {
                    phone = phone.Substring(4, phone.Length - 4);
                }
                string dialtype = context.Request["dialtype"].ToString(); //外呼方式
                string voc = "";
                if (context.Request["voc"] != "" && context.Request["voc"] != null)
                {
                    // The URL-decoded welcome voice ends up in the task's Voicepath column, where
                    // AutoDial removes any commas from it.
                    voc = context.Server.UrlDecode(context.Request["voc"].ToString()); //欢迎语语音
                }
                int priority = 0;
                if (context.Request["priority"] != "" && context.Request["priority"] != null)
                {
                    // The priority is written into the task insert as a literal integer; a value
                    // that is not numeric throws here.
                    priority = Convert.ToInt32(context.Request["priority"]);
                }
                string trunks = "";
                if (context.Request["trunks"] != "" && context.Request["trunks"] != null)
                {
                    trunks = context.Request["trunks"].ToString(); //所属通道
                }

                //是否录音外呼添加：外呼或录音号码内容路径
                string ContentVocPath = "";
                if (context.Request["ContentVocPath"] != "" && context.Request["ContentVocPath"] != null)
                {
                    ContentVocPath = context.Request["ContentVocPath"].ToString(); //录音路径
                }

                // novoc defaults to "0" and is stored unchanged as the task's NoVoc column.
                string novoc = "0";
                if (context.Request["novoc"] != "" && context.Request["novoc"] != null)
                {
                    novoc = context.Request["novoc"];
                }

                //按键收号
                string keylist = "";
                string keyvocname = "";
                if (context.Request["keylist"] != "" && context.Request["keylist"] != null)
                {
                    // keylist and keyvocname are comma-separated lists that AutoDial pairs by
                    // position, and only when dialtype is "9".
                    keylist = HttpContext.Current.Server.UrlDecode(context.Request["keylist"].ToString());
                }
                if (context.Request["keyvocname"] != "" && context.Request["keyvocname"] != null)
                {
                    keyvocname = HttpContext.Current.Server.UrlDecode(context.Request["keyvocname"].ToString());
                }

                //多坐席分配
                string lognamelist = "";
                // This is a comma-separated list of agent login names; AutoDial writes one
                // tbl_autodialuser row per name for dial types 0, 1, 9 and 10.
                if (context.Request["lognamelist"] != "" && context.Request["lognamelist"] != null)
                {
                    lognamelist = context.Request["lognamelist"].ToString();
                }

                string registerresult = "";
                if (context.Request["words"] != "" && context.Request["words"] != null)
                {
                    string tempvoc = "";
                    string speechtype = "0";
                    if (context.Request["speechtype"] != "" && context.Request["speechtype"] != null)
                    {
                        speechtype = context.Request["speechtype"];
                    }

                    // The synthesis result is used only if it contains ".wav". A failed call
                    // returns "", which leaves voc and ContentVocPath as they were.
                    tempvoc = speech_synthesis(context.Request["words"], speechtype, context);
                    if (tempvoc.IndexOf(".wav") >= 0)
                    {
                        // Dial type "5" puts the synthesized file into ContentVocPath; every other
                        // type, "4" included, replaces the welcome voice voc.
                        switch (dialtype)
                        {
                            case "4":
                                {
                                    voc = tempvoc;
                                    break;
                                }
                            case "5":
                                {
                                    ContentVocPath = tempvoc;
                                    break;
                                }
                            default:
                                {
                                    voc = tempvoc;
                                    break;
                                }
                        }

                    }
                }

                // Only "json" changes AutoDial's output format; any other value, including the
                // default "text", gives the comma-separated form.
                String datatype = "text";
                if (context.Request["datatype"] != null)
                {
                    datatype = context.Request["datatype"].ToString();//数据类型
                }
                // When sendmsg is "1", the words are queued as an SMS in tbl_sendsms before the
                // call is placed, with state 2 and both time columns set to now.
                if (context.Request["sendmsg"] != null)
                {
                    if (context.Request["sendmsg"] != "")//是否需要发送短信
                    {
                        if (context.Request["sendmsg"] == "1")//发送短信
                        {
                            // ODBC binds ? placeholders by position, not by the parameter names,
                            // so content must come first and phone second, matching their order in
                            // the values list.
                            string sql3 = "insert into tbl_sendsms(enterid,content,phone,khname,kharea,sendtime,state,resendnum,type,deletestatus,logdate,adduserid,messageid,xh) values('" + enterID + "',?,?,'','','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',2,0,1,0,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','','',null)";
                            string phonekey = System.Configuration.ConfigurationSettings.AppSettings["phonekey"];
                            // Spaces are turned back into '+' before Base64 decoding, because form
                            // decoding turns a '+' in the ciphertext into a space; AutoDial
                            // repeats the same step.
                            MyEnum.DBDB.ExecuteScalar(CommandType.Text, sql3, new OdbcParameter[] { new OdbcParameter("@content", context.Request["words"] ?? ""), new OdbcParameter("@phone", phonekey.Length > 0 ? DesDecrypt(Regex.Replace(phone, " ", "+"), GetKeyMd5Hash(phonekey)) : phone) });
                        }
                    }
                }

                // AutoDial's status string is sent back unchanged as plain text.
                result = AutoDial(enterID, logname, phone, dialtype, voc, priority, trunks, ContentVocPath, novoc, datatype, keylist, keyvocname, lognamelist);
                context.Response.ContentType = "text/plain";
                context.Response.Write(result);
            }
            else if (context.Request["recordID"] != "" && context.Request["recordID"] != null) //获取语音
            {
                string recordID = context.Request["recordid"].ToString();
                string jsonresult = "";
                // GetVoc answers with "0,<Calltime>,<VoiceName>" or "-1".
                jsonresult = GetVoc(recordID);
                context.Response.ContentType = "text/plain";
                context.Response.Write(jsonresult);
            }
            else
            {
                context.Response.ContentType = "text/plain";
                context.Response.Write("参数不合法！");
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 功能：完成外呼服务接口
        /// </summary>
        /// <param name="enterID">当前企业ID</param>
        /// <param name="logname">当前登录用户</param>
        /// <param name="phone">客户手机号</param>
        /// <param name="dialtype">外呼方式</param>
        /// <param name="voc">欢迎语语音</param>
        /// <param name="priority">优先级别</param>
        /// <param name="trunks">所属通达</param>
        /// <param name="novoc">语音合成方式</param>
        /// <returns></returns>
        public string AutoDial(int enterID, string logname, string phone, string dialtype, string voc, int priority, string trunks, string ContentVocPath, string novoc, string datatype, string keylist, string keyvocname, string lognamelist)//外呼方式,0:专席不播放电话号码  1:专席播放电话号码  2:自动语音外呼
        {
            // Returns "1" for a rejected short number, "2" for an unknown user, "0,<ids>" or a
            // JSON array when detail rows are created, and "-1" otherwise. When the phonekey
            // setting is non-empty, the phone string is first decrypted here, so it arrives
            // encrypted.
            string phonekey = System.Configuration.ConfigurationSettings.AppSettings["phonekey"];
            //解密
            if (phonekey.Length > 0)
                phone = DesDecrypt(Regex.Replace(phone, " ", "+"), GetKeyMd5Hash(phonekey));

            // Stays "-1" unless an earlier return runs; exceptions are logged and fall through to
            // this value.
            string result = "-1";
            string phoneList = phone.ToString();
            // Example: "13800000000,123,13900000000" splits into three entries, and "123" is later
            // skipped for being shorter than 7 characters.
            string[] num = phoneList.Split(',');
            try
            {
                // This check looks at the whole phone string, not each entry. A 3-character value
                // passes only if it is 110, 120, 114, 121 or 119, and a 5-character value only if
                // it starts with "9" or is 10000, 10086 or 10010. Values that pass still get no
                // detail row, because of the 7-character minimum below.
                if (phone.Length == 3)
                {
                    if (phone != "110" && phone != "120" && phone != "114" && phone != "121" && phone != "119")
                        return "1";
                }
                else if (phone.Length == 5)
                {
                    if (phone.Substring(0, 1) != "9" && phone != "10000" && phone != "10086" && phone != "10010")
                        return "1";
                }

                //判断是否是有效账号
                object obj0 = MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select count(id) from tbl_user where logname=?", new OdbcParameter[] { new OdbcParameter("@logname", logname) });
                // A null count skips the check; a count of zero returns "2".
                if (obj0 != null)
                {
                    MyAccess.writeLogo("AutoDial：obj0:", Convert.ToInt32(obj0).ToString());
                    if (Convert.ToInt32(obj0) == 0)
                        return "2";
                }

                //清空录音路径外呼方式不等于3或5
                if (!dialtype.Equals("3") && !dialtype.Equals("5"))
                    ContentVocPath = "";

                // 语音形式外呼
                string sql = "";
                // Fixed values: task name HTTP_Dial, a 00:00–23:59 window, ReDialQty 0,
                // IntervalTime 1 and ChannelQty 1. Dial type "9" sets SubmitType 2 and answermode
                // 1; other types get 0 and 0. The six ? placeholders bind in this order:
                // Voicepath, NoVoc, PickSet, ContentVocPath, UserID, Trunks.
                sql = "insert into tbl_autodialtask(EnterID, TaskName, startTime, endtime, ReDialQty, IntervalTime,"
                + "ChannelQty , Voicepath, NoVoc, PickSet, NoIdleSet, WaitVocPath,ContentVocPath,Picksort,Priority,SubmitType,Workstatus,UserID, Addtime, LogDate,Trunks,answermode) values("
                + enterID + ",'HTTP_Dial','00:00','23:59',0,1,1,?,?,?,0,'',?,0," + priority + "," + (dialtype.Equals("9") ? "2" : "0") + ",0,?,'" + DateTime.Now.ToString() + "','" + DateTime.Now.ToString("yyyy-MM-dd") + "',?," + (dialtype.Equals("9") ? "1" : "0") + ")";

                // 获取添加的任务ID
                object taskidobj = MyEnum.DBDB.ExecuteScalar(CommandType.Text, sql + ";select LAST_INSERT_ID() taskid", new OdbcParameter[] {
                    new OdbcParameter("@Voicepath", voc.Replace(",", "")),
                    new OdbcParameter("@NoVoc", novoc),
                    new OdbcParameter("@PickSet", dialtype),
                    new OdbcParameter("@ContentVocPath", ContentVocPath),
                    new OdbcParameter("@UserID", logname),
                    new OdbcParameter("@Trunks", trunks) });

                string taskid = "";
                string taskdetailid = "";
                string sql1 = "";

                string callList = "";
                // JSON output starts with "[" and each entry ends with "},"; the trailing comma is
                // cut off before "]" is appended.
                if (datatype.Equals("json"))
                {
                    callList = "[";
                }
                // The appended "select LAST_INSERT_ID()" makes the same scalar call return the new
                // task id. A null result skips all detail work and returns "-1".
                if (taskidobj != null)
                {

                    taskid = taskidobj.ToString();

                    // 添加外呼详细任务
                    bool usersadded = false; // the task's users are written once, not once per number
                    for (int i = 0; i < num.Length; i++)
                    {
                        // Entries shorter than 7 characters produce neither a row nor a response
                        // entry, so the response can list fewer ids than the numbers sent.
                        if (num[i].Length < 7) continue;
                        sql1 = "insert into tbl_autodialtaskdetail(`EnterID`, `TaskID`, `Phone`, `UserID`, `Status`,  `LogDate`) values(" + enterID + "," + taskid + ",?,?,0,'" + DateTime.Now.ToString("yyyy-MM-dd") + "')";

                        // Each detail insert gets its own id back in the same way as the task
                        // insert.
                        object taskdetailidobj = MyEnum.DBDB.ExecuteScalar(CommandType.Text, sql1 + ";select LAST_INSERT_ID() id", new OdbcParameter[] { new OdbcParameter("@Phone", num[i]), new OdbcParameter("@UserID", logname) });
                        if (taskdetailidobj != null)
                        {
                            taskdetailid = taskdetailidobj.ToString();

                            // Agent rows are written once per task, on the first detail that
                            // succeeds. An empty name between commas still gets a row: "a,,b"
                            // inserts three rows, one of them with an empty UserID.
                            if (dialtype == "0" || dialtype == "1" || dialtype == "9" || dialtype == "10")
                            {
                                //是否有选择坐席
                                if (lognamelist.Length > 0 && !usersadded)
                                {
                                    usersadded = true;
                                    string[] arrlognamelist = lognamelist.Split(',');
                                    for (int s = 0; s < arrlognamelist.Length; s++)
                                    {
                                        string sql5 = "insert into tbl_autodialuser(`EnterID`, `TaskID`, `UserID`, `sortNo`, `LogDate`) values("
                                            + enterID + "," + taskid + ",?,0,'" + DateTime.Now.ToString("yyyy-MM-dd") + "');";

                                        MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql5, new OdbcParameter[] { new OdbcParameter("@UserID", arrlognamelist[s]) });
                                    }
                                }
                            }

                            if (datatype.Equals("json"))
                            {
                                // Example entry:
                                // {"phonenumber":"13800000000","taskdetailid":"57"}.
                                callList += "{\"phonenumber\":\"" + num[i] + "\",\"taskdetailid\":\"" + taskdetailid + "\"},";
                            }
                            else
                            {
                                callList += taskdetailid + ",";
                            }
                        }
                        else
                        {
                            // A failed detail insert still adds an entry with -1, so each written
                            // entry stays aligned with its number.
                            if (datatype.Equals("json"))
                            {
                                callList += "{\"phonenumber\":\"" + num[i] + "\",\"taskdetailid\":\"" + "-1" + "\"},";
                            }
                            else {
                                callList += "-1" + ",";
                            }
                        }
                    }

                    //写入按键收号
                    if (dialtype.Equals("9"))
                    {
                        // Keys and voice paths pair by index, and mismatched counts skip every key
                        // row. With keylist "1,x,2" and keyvocname "a.wav,b.wav,c.txt", only key 1
                        // is written, with Sort 1: "x" fails TryParse and becomes 0, and "c.txt"
                        // has no ".wav".
                        string[] arrkeylist = keylist.Split(',');//key序列
                        string[] arrkeyvocname = keyvocname.Split(',');//key语音路径
                        string sqlkey = "";
                        int keyval = -1;

                        if (arrkeylist.Length == arrkeyvocname.Length)
                        {
                            for (int keyid = 0; keyid < arrkeylist.Length; keyid++)
                            {
                                keyval = -1;
                                int.TryParse(arrkeylist[keyid], out keyval);

                                if (keyval > 0 && arrkeyvocname[keyid].Length > 0 && arrkeyvocname[keyid].IndexOf(".wav") >= 0)
                                {
                                    sqlkey = string.Format("insert into tbl_autodialkey(`EnterID`,`TaskID`,`Key`,`Path`,`Sort`)values({0},{1},{2},?,{3});", enterID, taskid, keyval, keyid + 1);
                                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sqlkey, new OdbcParameter[] { new OdbcParameter("@Path", arrkeyvocname[keyid]) });
                                }
                            }
                        }
                    }

                    // Example: detail ids 57 and -1 give "0,57,-1" in text mode and
                    // "[{...57...},{...-1...}]" in JSON mode.
                    if (callList.Length > 0)
                    {
                        if (datatype.Equals("json"))
                        {
                            return (callList.Substring(0, callList.Length - 1) + "]");
                        }
                        else
                            return "0," + callList.Substring(0, callList.Length - 1);
                    }
                    else return "-1";
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the method then returns "-1".
                MyAccess.writeLogo("AutoDial：", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 功能：获取语音
        /// </summary>
        /// <param name="recordID">外呼记录ID</param>
        /// <returns></returns>
        public string GetVoc(string recordID)
        {
            // The recordID is the task detail id returned by AutoDial. Only the first matching
            // call record row is used; no row or an error gives "-1".
            string result = "-1";
            try
            {
                string sql = "select Calltime,VoiceName from tbl_callrecord where AutodialTaskDetailid=?";

                DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, new OdbcParameter[] { new OdbcParameter("@AutodialTaskDetailid", recordID) });

                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        return "0" + "," + ds.Tables[0].Rows[0]["Calltime"].ToString() + "," + ds.Tables[0].Rows[0]["VoiceName"].ToString();
                    }
                    else
                    {
                        return "-1";
                    }
                }
                else
                {
                    return "-1";
                }


            }
            catch (Exception ex)
            {
                MyAccess.writeLogo("GetVoc：", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 功能：发送发生有交互时播放语音流接口
        /// </summary>
        /// <param name="words">需要合成语音的文字</param>
        /// <returns></returns>
        public string speech_synthesis(string words, string speechtype, HttpContext context)
        {
            // Posts a form to port 100 on the same host name that the incoming request used, at
            // /handle/autoport.ashx. It returns the raw response body, or "" if anything throws.
            // per, vol, speed and pit are fixed at 1, 5, 5 and 5.
            string result = "";
            try
            {
                string url = "http://" + context.Request.Url.Host + ":100/handle/autoport.ashx";
                var HttpReq = WebRequest.Create(url) as HttpWebRequest; 
                HttpReq.Method = "POST";
                // UrlEncode makes the words pure ASCII, so the UTF-8 byte count given in
                // ContentLength equals the characters written. speechtype is not encoded and must
                // not contain '&' or '='.
                words = UrlEncode(words);
                HttpReq.ContentType = "application/x-www-form-urlencoded";
                HttpReq.ContentLength = Encoding.UTF8.GetByteCount("speechtype=" + speechtype + "&words=" + words + "&per=1&vol=5&speed=5&pit=5");
                using (StreamWriter stream = new StreamWriter(HttpReq.GetRequestStream()))
                {
                    stream.Write("speechtype=" + speechtype + "&words=" + words + "&per=1&vol=5&speed=5&pit=5");
                }

                var response = HttpReq.GetResponse() as System.Net.HttpWebResponse;

                var value = "";
                using (Stream resStream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(resStream))
                    {
                        value = reader.ReadToEnd();
                    }
                }

                result = value;
            }
            catch (Exception ex)
            {
                MyAccess.writeLogo("外呼语音合成接口发生异常:", ex.Message);
            }

            return result;
        }

        public static string UrlEncode(string str)
        {
            var builder = new StringBuilder();
            var buffer = Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < buffer.Length; i++)
            {
                // Every byte is encoded, letters included, as lowercase hex padded to two digits:
                // "A" becomes "%41", a newline becomes "%0a", and "é" becomes "%c3%a9".
                builder.Append("%" + Convert.ToString(buffer[i], 16).PadLeft(2, '0'));
            }
            return builder.ToString();
        }

        /// <summary>
        /// 功能：获取企业ID
        /// </summary>
        public string getenterid()
        {
            // ProcessRequest compares the request's enterid against the string form of this
            // query's scalar result.
            object obj = MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select id from tbl_enterpriseu");
            string enterid = obj.ToString();
            return enterid;
        }

        /// <param name="key">要生成密钥的密钥</param>
        /// <returns>返回生成的密钥</returns>
        public static Byte[] GetKeyMd5Hash(String key)
        {
            MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
            // MD5 gives a 16-byte digest, which 3DES accepts as a two-key key.
            Byte[] keyArray = md5provider.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
            md5provider.Clear();
            return keyArray;
        }

        public static String DesEncrypt(String toEncrypt, Byte[] privateKey)
        {
            // Mirror of DesDecrypt: UTF-8 text is 3DES-encrypted in ECB mode with PKCS7 padding
            // and returned as Base64.
            Byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
            TripleDESCryptoServiceProvider txDES = new TripleDESCryptoServiceProvider();
            txDES.Key = privateKey;
            txDES.Mode = CipherMode.ECB;
            txDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = txDES.CreateEncryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            txDES.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static String DesDecrypt(String toDecrypt, Byte[] privateKey)
        {
            // The input must be valid Base64, or FromBase64String throws a FormatException.
            Byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);
            TripleDESCryptoServiceProvider txDES = new TripleDESCryptoServiceProvider();
            txDES.Key = privateKey;
            txDES.Mode = CipherMode.ECB;
            txDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = txDES.CreateDecryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            txDES.Clear();
            return UTF8Encoding.UTF8.GetString(resultArray);
        }

    }
}
