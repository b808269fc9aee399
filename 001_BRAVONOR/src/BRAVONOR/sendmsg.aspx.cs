/*
 * Groups the server-side helpers of a chat and messaging page. It encrypts and decrypts strings
 * with DES and Base64, and posts form bodies to remote URLs. It reads login, user and attendance
 * data from MySQL tables and relays chat operations as hand-built JSON posted to imcontrol.aspx on
 * the same host and port, with the operation chosen by the cmd query value. Sending a private
 * message runs a chain: ensure a WebSocket connection, join a channel, optionally run
 * Initialization and setredis to obtain a websocketId and server, then post the send-privatemsg
 * payload. Many methods catch exceptions, log them through MyAccess.WriteLog and return an empty
 * string or zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Text;
using System.Threading.Tasks;
using System.Web.Services;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web.Script.Serialization;
using System.Text.RegularExpressions;
using MySql.Data;
using DORDERIO;

namespace BRAVONOR
{
    public partial class sendmsg : System.Web.UI.Page
    {
        #region  加密

        //加密字符串
        public string EncryptText(string strText)
        {
            // The fixed key string is passed on to Encrypt, which keeps only its first 8
            // characters; DecryptText must use the same string or decryption fails.
            return Encrypt(strText, "ENCRYPTION_KEY");
        }
        //解密字符串
        public string DecryptText(string strText)
        {
            return Decrypt(strText, "ENCRYPTION_KEY");
        }
        /// <summary>
        /// The DES key is the UTF-8 bytes of the first 8 key characters, and the IV is a fixed
        /// table shared with Decrypt. A key shorter than 8 characters, or one whose first 8
        /// characters encode to other than 8 bytes, throws inside the try, so the caller gets the
        /// exception message back in place of Base64 ciphertext.
        /// </summary>
        private string Encrypt(string strText, string strEncrKey)
        {
            Byte[] byKey = new Byte[]{};
            Byte[] IV = new Byte[] {0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF};

            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
                Byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
                MemoryStream ms = new MemoryStream();
                // The CryptoStream in write mode pushes ciphertext into ms. FlushFinalBlock must
                // run before ms.ToArray, or the padded last block is missing. For example, a
                // 5-byte UTF-8 input pads to one 8-byte block, and its Base64 form is 12
                // characters.
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), System.Security.Cryptography.CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (System.Exception error)
            {
                return error.Message;
            }
        }

        /// <summary>
        /// Reverses Encrypt: strText must be Base64 of DES output made with the same 8-character
        /// key and the same IV. A null strText throws at the array allocation before the try, so
        /// that exception reaches the caller instead of becoming a returned message.
        /// </summary>
        private string Decrypt(string strText, string sDecrKey)
        {
            Byte[] byKey = new Byte[] { };
            Byte[] IV = new Byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
            Byte[] inputByteArray = new Byte[strText.Length];

            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
                // This replaces the placeholder array sized from strText.Length; the decoded byte
                // count is what is decrypted. Text that is not valid Base64 throws FormatException
                // here, and the message is returned.
                inputByteArray = Convert.FromBase64String(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), System.Security.Cryptography.CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock removes the padding. A wrong key or corrupted input usually
                // fails the padding check here, and the exception message is returned as if it
                // were plaintext.
                cs.FlushFinalBlock();
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (System.Exception error)
            {
                return error.Message;
            }

        }
        #endregion 加密

        /// <summary>
        /// Posts postData as a UTF-8 form body to posturl and returns the response text, or "" on
        /// any failure after logging it.
        /// </summary>
        public string GetPage2Tis(string posturl, string postData)
        {

            System.Net.HttpWebRequest request = null;

            byte[] data = System.Text.Encoding.UTF8.GetBytes(postData);
            // ServicePointManager is process-wide, so assigning this callback changes certificate
            // validation for every later HTTPS request in the application domain, not just this
            // one.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CommonMethod.CheckValidationResult);

            try
            {
                request = System.Net.WebRequest.Create(posturl) as System.Net.HttpWebRequest;
                // A fresh cookie container per call keeps cookies set during automatic redirects
                // for this request only; nothing carries over between calls.
                System.Net.CookieContainer cokie = new System.Net.CookieContainer();
                request.CookieContainer = cokie;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the UTF-8 byte count, not the character count: "a=中" is 3
                // characters but 5 bytes.
                request.ContentLength = data.Length;
                System.IO.Stream stream = request.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();
                try
                {
                    // GetResponse throws WebException for error status codes. The inner catch logs
                    // that case under its own message, so log lines show whether writing the body
                    // or reading the response failed; both paths return "".
                    System.Net.HttpWebResponse response = request.GetResponse() as System.Net.HttpWebResponse;
                    using (System.IO.Stream s = response.GetResponseStream())
                    {
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(s))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
                catch (Exception be)
                {

                    MyAccess.WriteLog("GetPage2Tis-发生异常11，异常信息：", be.ToString(), "Server");
                    return "";
                }

            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("GetPage2Tis-发生异常，异常信息：", ex.ToString(), "Server");

                return "";
            }


        }
        /// <summary>
        /// Posts param as a form body and returns the response text. Every failure, including
        /// request creation and error status codes, is logged and leaves the result as "".
        /// </summary>
        public string weibopostting(string url, string param)
        {
            string strResult = "";
            try
            {
                System.Net.HttpWebRequest req = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                // StreamWriter over a stream writes UTF-8 without a byte-order mark, so this byte
                // count matches what sw.Write sends.
                req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(param);
                using (StreamWriter sw = new StreamWriter(req.GetRequestStream()))
                {
                    sw.Write(param);
                }
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CommonMethod.CheckValidationResult);
                System.Net.HttpWebResponse response = req.GetResponse() as System.Net.HttpWebResponse;
                string result = "";
                using (System.IO.Stream s = response.GetResponseStream())
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(s))
                    {
                        result = sr.ReadToEnd();
                    }
                }
                strResult = result;
            }
            catch (Exception we)
            {
                MyAccess.WriteLog("——weibopostting 异常——", "————异常原因：" + we.ToString() + "————", "Server");
            }

            return strResult;




        }
        /// <summary>
        /// Reads the newest login row for the user, ordered by id descending with limit 1, and
        /// returns "logintype,userid", for example "1,u42". It returns "" when no row exists or the
        /// query fails.
        /// </summary>
        public string getlogintype(string id)
        {
            string result = "";
            string sql = "select logintype,userid from tbl_userlogininfo where userid=@userid order by id desc limit 1";
            MySqlParameter[] parameters = {
                    new MySqlParameter("@userid", id)
            };
            try
            {
                DataSet ds = null;
                ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, parameters);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    result = ds.Tables[0].Rows[0]["logintype"].ToString() + "," + ds.Tables[0].Rows[0]["userid"].ToString();
                }
            }
            catch (Exception e)
            {
                MyAccess.WriteLog("getlogintype：", e.Message, "Server");
            }

            return result;
        }
        //获取当前用户状态
        public int getuserstate(string id)
        {
            // Returns userstate from the newest login row. No row, a database error or a
            // non-numeric value (int.Parse throws, caught below) all give 0, which callers cannot
            // tell apart from a stored 0.
            int result = 0;
            string sql = "select userstate from tbl_userlogininfo where userid=@userid order by id desc limit 1";
            MySqlParameter[] parameters = {
                    new MySqlParameter("@userid", id)
            };
            try
            {
                DataSet ds = null;
                ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, parameters);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    result = int.Parse(ds.Tables[0].Rows[0]["userstate"].ToString());
                }
            }
            catch (Exception e)
            {
                MyAccess.WriteLog("getuserstate：", e.Message, "Server");
            }

            return result;
        }

        /// <summary>
        /// 查询人工状态
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int getstate(string id)
        {
            // Reads tbl_user.state for the given id, falling back to 0 the same way getuserstate
            // does when there is no row, a parse error or a query error.
            int result = 0;
            string sql = "select state from tbl_user where id = @id";
            MySqlParameter[] parameters = {
                    new MySqlParameter("@id", id)
            };
            try
            {
                DataSet ds = null;
                ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, parameters);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    result = int.Parse(ds.Tables[0].Rows[0]["state"].ToString());
                }
            }
            catch (Exception e)
            {
                MyAccess.WriteLog("getstate：", e.Message, "Server");
            }

            return result;
        }

        public void recordattend(string logname, int attendtype, string attendcalss)
        {
            // attendtype is an int, so concatenating it yields only digits. attendtime and
            // attenddate come from two DateTime.Now calls and can differ by one second at a
            // boundary. cpuip and cpuid are written as empty strings.
            string sql = "insert into tbl_attendinfo(enterid,logname,attendtype,attendtime,attendclass,cpuip,cpuid,attenddate)"
                + "values(@enterid,@logname," + attendtype + ",'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                + "',@attendclass,'','','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
            // Convert.ToString on a missing session value returns "", so a session without enterid
            // still inserts a row with an empty enterid.
            MySqlParameter[] parameters = {
                    new MySqlParameter("@enterid", Convert.ToString(Session["enterid"])),
                    new MySqlParameter("@logname", logname),
                    new MySqlParameter("@attendclass", attendcalss)
            };
            try
            {
                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, parameters);
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("记录登入记录异常", ex.ToString(), "Server");
            }
        }
        /// <summary>
        /// Maps the last recorded status and the current state to the state to restore. With
        /// Logintype 0 and a current state of 0, the old status 0, 1 or 2 comes back; for example,
        /// Recordlaststatus 2 and state 0 give 2. With Logintype 1 the listed cases return a value
        /// equal to state. An IsTrip or Logintype other than 0 or 1 matches no case and returns 0.
        /// </summary>
        public int GetStateAfterAwake(int IsTrip, int Logintype, int Recordlaststatus, int state)
        {
            int laststate = 0;
            // The two numbers are joined as text, for example 1 and 0 give "1->0", so each inner
            // switch matches on the exact pair.
            string keys = Recordlaststatus + "->" + state;
            switch (IsTrip)
            {
                case 0:
                    switch (Logintype)
                    {
                        case 0:
                            switch (keys)
                            {
                                case "0->0":
                                    laststate = 0;
                                    break;
                                case "1->0":
                                    laststate = 1;
                                    break;
                                case "2->0":
                                    laststate = 2;
                                    break;
                                // Any pair not listed, such as "1->2", keeps the current state,
                                // giving 2.
                                default:
                                    laststate = state;

                                    break;
                            }
                            break;

                        // In every case here the result equals state ("1->1" gives 1), so for
                        // Logintype 1 the method returns state unchanged.
                        case 1:
                            switch (keys)
                            {
                                case "0->0":
                                    laststate = 0;
                                    break;
                                case "1->1":
                                    laststate = 1;
                                    break;
                                case "2->2":
                                    laststate = 2;
                                    break;
                                default:
                                    laststate = state;
                                    break;
                            }
                            break;
                    }
                    break;

                // The IsTrip 1 branch repeats the IsTrip 0 tables exactly, so for Logintype 0 or 1
                // the IsTrip value does not change the result.
                case 1:
                    switch (Logintype)
                    {
                        case 0:
                            switch (keys)
                            {
                                case "0->0":
                                    laststate = 0;
                                    break;
                                case "1->0":
                                    laststate = 1;
                                    break;
                                case "2->0":
                                    laststate = 2;
                                    break;
                                default:
                                    laststate = state;
                                    break;
                            }
                            break;

                        case 1:
                            switch (keys)
                            {
                                case "0->0":
                                    laststate = 0;
                                    break;
                                case "1->1":
                                    laststate = 1;
                                    break;
                                case "2->2":
                                    laststate = 2;
                                    break;
                                default:
                                    laststate = state;


                                    break;
                            }
                            break;
                    }
                    break;

            }
            return laststate;
        }

        /// <summary>
        /// imserver 接口
        /// </summary>
        /// <returns></returns>
        public string Initialization()
        {
            // Posts the Im_ServersUrl setting to the same host's imcontrol.aspx with
            // cmd=Initialization. A missing setting makes ToString throw on null; that is caught,
            // logged, and "" is returned.
            string result = "";

            try
            {
                string configheader = ConfigurationManager.AppSettings["Im_ServersUrl"].ToString();

                string requestframesurl = "http://" + this.Request.Url.Host + ":" + this.Request.Url.Port + "/imcontrol.aspx?cmd=Initialization&fromdevicetype=2 ";


                // The configured value is inserted into the JSON text as it stands, without
                // escaping.
                string parame = "{\"ServersUrl\":\"" + configheader + "\"}";
                result = HttpUtils.HttpUtils.Post(requestframesurl, parame, 10000);

            }
            catch (Exception e)
            {
                result = "";
                MyAccess.WriteLog("sendmsg.aspx-->Initialization-->Exception:", e.Message.ToString(), "Client");
            }
            return result;
        }


        /// <summary>
        /// Asks imcontrol.aspx for a redis-backed session for the user. sendprivatemsg and the
        /// Initializationredis methods parse the reply as a JSON object with websocketId and server
        /// keys. Any exception gives "".
        /// </summary>
        public string setredis(string appSendLogname)
        {
            string result = "";
            try
            {

                string fromdevice = "1";

                string requestframesurl = "http://" + this.Request.Url.Host + ":" + this.Request.Url.Port + "/imcontrol.aspx?cmd=setredis&fromdevicetype=2 ";

                // JavaScriptStringEncode escapes quotes and backslashes in the log name, so a
                // value containing them still yields valid JSON.
                string parame = "{\"userid\":\"" + HttpUtility.JavaScriptStringEncode(appSendLogname) + "\",\"fromdevice\":\"" + fromdevice + "\"}";
                result = HttpUtils.HttpUtils.Post(requestframesurl, parame, 10000);
            }
            catch (Exception e)
            {
                result = "";
                MyAccess.WriteLog("sendmsg.aspx-->setredis-->Exception:", e.Message.ToString(), "Client");
            }
            return result;
        }
        //获取userinfo群组
        public string getUserInfo()
        {
            // Posts getUserInfo for the account named in the appSendLogname setting rather than a
            // caller-supplied id; failures give "".
            string result = "";
            try
            {

                string fromdevice = "1";

                string requestframesurl = "http://" + this.Request.Url.Host + ":" + this.Request.Url.Port + "/imcontrol.aspx?cmd=getUserInfo&fromdevicetype=2 ";
                string UserId = ConfigurationManager.AppSettings["appSendLogname"].ToString();
                string parame = "{\"userid\":\"" + UserId + "\",\"fromdevice\":\"" + fromdevice + "\"}";
                result = HttpUtils.HttpUtils.Post(requestframesurl, parame, 10000);
            }
            catch (Exception e)
            {
                result = "";
                MyAccess.WriteLog("sendmsg.aspx-->getUserInfo-->Exception:", e.Message.ToString(), "Client");
            }
            return result;
        }

        //加入频道
        public string joinChan(string websocketId, string appSendLogname)
        {
            // Reads host and port from HttpContext.Current rather than this.Request, so it needs a
            // live HTTP context. A null reply is turned into "", so callers always get a string.
            try
            {
                string host = System.Web.HttpContext.Current.Request.Url.Host;
                string port = System.Web.HttpContext.Current.Request.Url.Port.ToString();

                string requestframesurl = "http://" + host + ":" + port + "/imcontrol.aspx?cmd=joinChan&fromdevicetype=2";

                string parame = "{\"userid\":\"" + HttpUtility.JavaScriptStringEncode(appSendLogname) + "\",\"fromdevice\":\"1\",\"websocketId\":\"" + HttpUtility.JavaScriptStringEncode(websocketId) + "\"}";

                return HttpUtils.HttpUtils.Post(requestframesurl, parame, 10000) ?? "";
            }
            catch (Exception e)
            {
                MyAccess.WriteLog("sendmsg.aspx-->joinChan-->Exception:", e.Message, "Client");
                return "";
            }
        }

        /// <summary>
        /// Sends a text private message. It first ensures a WebSocket connection and joins the
        /// channel with the caller's id. When no websocket id is given, it runs Initialization and
        /// setredis, connects and joins with the returned id. It then posts send-privatemsg and
        /// returns the reply, or "" when no websocket id is available or an exception occurs.
        /// </summary>
        public string sendprivatemsg(string toUserID, string content, string sendLogname, string chan, string sendusername, string type, string parwebsocketid, string parwebsockerserverurl, string fromdevicei, string eventid2)
        {
            string result = "";
            string websocketId = parwebsocketid;
            // This runs before the try, so an exception from EnsureConnected leaves the method
            // instead of being logged here.
            WebSocketManager.EnsureConnected(parwebsockerserverurl, websocketId);
            if (!String.IsNullOrEmpty(websocketId) && !String.IsNullOrEmpty(sendLogname))
            {
                joinChan(websocketId, sendLogname);
            }
            try
            {
                string senderNick = "";
                string fromdevice = "1";
                string opertype = "add";
                string newcid = "";
                string timestamp = "";
                string strUrl = "";
                string senderLogname = "";
                if (String.IsNullOrEmpty(parwebsocketid))
                {
                    Initialization();
                }
                // Each message gets an id of "af" plus a 36-character GUID (38 characters). A
                // non-empty eventid2 replaces it, so a caller can send again under an existing id.
                newcid = "af" + Guid.NewGuid().ToString();

                if (!String.IsNullOrEmpty(eventid2))
                {
                    newcid = eventid2;
                }
                timestamp = BRAVONOR.Common.Com.DateTimeToLongTimeStamp(DateTime.Now).ToString();

                strUrl = "http://" + this.Request.Url.Host + ":" + this.Request.Url.Port + "/imcontrol.aspx?cmd=send-privatemsg&fromdevicetype=2 ";

                senderLogname = sendLogname.Trim();
                //忽略大小写
                if (String.IsNullOrEmpty(sendusername))
                {
                    string logNameUpper = senderLogname.ToUpper();
                    string sql1 = "select * from tbl_user where UPPER(logname) = @LogNameUpper";

                    MySqlParameter[] parameters11 = {
                            new MySqlParameter("@LogNameUpper",logNameUpper)
                    };
                    var ds1 = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql1, parameters11);
                    if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                    {
                        senderNick = ds1.Tables[0].Rows[0]["name"].ToString().Trim();
                    }
                }
                else
                {
                    senderNick = sendusername;
                }
                string opstate = "";
                // setredis runs only when the caller gave no websocket id. Otherwise opstate stays
                // "" and the else branch keeps the caller's id.
                if (string.IsNullOrEmpty(parwebsocketid))
                {

                    opstate = setredis(senderLogname);

                }
                if (!String.IsNullOrEmpty(opstate))
                {
                    try
                    {

                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        // A reply that is not a JSON object, or that lacks websocketId, throws
                        // here and is logged. websocketId then keeps the caller's value, which is
                        // empty on this path, so nothing is sent. A failure at EnsureConnected
                        // comes after websocketId is set, so sending still goes ahead.
                        IDictionary<string, object> reusltobj = serializer.DeserializeObject(opstate) as IDictionary<string, object>;
                        websocketId = reusltobj["websocketId"].ToString();
                        WebSocketManager.EnsureConnected(reusltobj["server"].ToString(), websocketId);
                        joinChan(websocketId, senderLogname);
                    }
                    catch (Exception be)
                    {
                        MyAccess.WriteLog("——连接WebSocket异常——", "————异常原因：" + be.ToString() + "————", "Server");
                    }
                }
                else
                {
                    websocketId = parwebsocketid;
                }
                // Without a websocket id no request is posted and the result stays "".
                if (!String.IsNullOrEmpty(websocketId))
                {
                    if (string.IsNullOrEmpty(chan))
                    {
                        chan = "appincallscreen";
                    }
                    string parame = "";
                    // The "" and "seat" payloads are the same except for the IsSeat value. For any
                    // other type, null included, parame stays "" and that empty string is still
                    // logged and posted. SenderUserID and ToUserID appear both at the top level
                    // and inside message, and timestamp is written unquoted as a number.
                    if (type == "")
                    {
                        parame = "{\"SenderUserID\":\"" + HttpUtility.JavaScriptStringEncode(senderLogname) + "\",\"ToUserID\":\"" + HttpUtility.JavaScriptStringEncode(toUserID) + "\",\"message\":{\"type\":\"privatemsg\",\"sender\":\"" + HttpUtility.JavaScriptStringEncode(websocketId) + "\",\"SenderUserID\":\"" + HttpUtility.JavaScriptStringEncode(senderLogname) + "\",\"senderNick\":\"" + HttpUtility.JavaScriptStringEncode(senderNick) + "\",\"ToUserID\":\"" + HttpUtility.JavaScriptStringEncode(toUserID) + "\",\"chan\":\"" + HttpUtility.JavaScriptStringEncode(chan) + "\",\"timestamp\":" + timestamp + ",\"fromdevice\":\"" + fromdevice + "\",\"msg\":{\"type\":\"text\",\"content\":\"" + HttpUtility.JavaScriptStringEncode(content) + "\",\"IsSeat\":\"" + type + "\"},\"cid\":\"" + HttpUtility.JavaScriptStringEncode(newcid) + "\",\"opetype\":\"" + opertype + "\",\"thirdpartyType\":\"EP\"},\"fromdevice\":\"" + fromdevice + "\",\"opetype\":\"" + opertype + "\",\"thirdpartyType\":\"EP\"}";

                    }
                    else if (type == "seat")
                    {
                        parame = "{\"SenderUserID\":\"" + HttpUtility.JavaScriptStringEncode(senderLogname) + "\",\"ToUserID\":\"" + HttpUtility.JavaScriptStringEncode(toUserID) + "\",\"message\":{\"type\":\"privatemsg\",\"sender\":\"" + HttpUtility.JavaScriptStringEncode(websocketId) + "\",\"SenderUserID\":\"" + HttpUtility.JavaScriptStringEncode(senderLogname) + "\",\"senderNick\":\"" + HttpUtility.JavaScriptStringEncode(senderNick) + "\",\"ToUserID\":\"" + HttpUtility.JavaScriptStringEncode(toUserID) + "\",\"chan\":\"" + HttpUtility.JavaScriptStringEncode(chan) + "\",\"timestamp\":" + timestamp + ",\"fromdevice\":\"" + fromdevice + "\",\"msg\":{\"type\":\"text\",\"content\":\"" + HttpUtility.JavaScriptStringEncode(content) + "\",\"IsSeat\":\"" + type + "\"},\"cid\":\"" + HttpUtility.JavaScriptStringEncode(newcid) + "\",\"opetype\":\"" + opertype + "\",\"thirdpartyType\":\"EP\"},\"fromdevice\":\"" + fromdevice + "\",\"opetype\":\"" + opertype + "\",\"thirdpartyType\":\"EP\"}";

                    }
                    MyAccess.WriteLog("sendmsg.aspx-->sendprivatemsg-->parame:", parame, "Client");
                    result = HttpUtils.HttpUtils.Post(strUrl, parame, 10000);
                }
            }
            catch (Exception e)
            {

                result = "";
                MyAccess.WriteLog("sendmsg.aspx-->sendprivatemsg-->Exception:", e.Message.ToString(), "Client");
            }

            return result;
        }
        /// <summary>
        /// Sends a private message over an existing connection only. It does no connecting, joining
        /// or setredis, requires parwebsocketid to be non-empty, does not default chan, and leaves
        /// IsSeat out of msg. Exceptions are logged under the sendprivatemsg label.
        /// </summary>
        public string sendprivatemsgpub(string toUserID, string content, string sendLogname, string chan, string sendusername, string type, string parwebsocketid, string parwebsockerserverurl)
        {
            string result = "";

            try
            {
                string websocketId = "";
                string senderNick = "";
                string fromdevice = "1";
                string opertype = "add";
                string newcid = "";
                string timestamp = "";
                string strUrl = "";
                string senderLogname = "";
                newcid = "af" + Guid.NewGuid().ToString();
                timestamp = BRAVONOR.Common.Com.DateTimeToLongTimeStamp(DateTime.Now).ToString();

                strUrl = "http://" + this.Request.Url.Host + ":" + this.Request.Url.Port + "/imcontrol.aspx?cmd=send-privatemsg&fromdevicetype=2 ";

                senderLogname = sendLogname.Trim();
                //忽略大小写

                if (String.IsNullOrEmpty(sendusername))
                {
                    string sql1 = "select * from  tbl_user where  UPPER(logname)= @LogNameUpper ";
                    MySqlParameter[] parameters1 = {
                            new MySqlParameter("@LogNameUpper", senderLogname.ToUpper())
                    };
                    var ds1 = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql1, parameters1);
                    if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                    {
                        senderNick = ds1.Tables[0].Rows[0]["name"].ToString().Trim();
                    }
                }
                else
                {
                    senderNick = sendusername;
                }

                websocketId = parwebsocketid;
                if (!String.IsNullOrEmpty(websocketId))
                {
                    string parame = "";

                    // Same envelope as sendprivatemsg; a null chan becomes an empty chan value
                    // after JavaScriptStringEncode.
                    parame = "{\"SenderUserID\":\"" + HttpUtility.JavaScriptStringEncode(senderLogname) + "\",\"ToUserID\":\"" + HttpUtility.JavaScriptStringEncode(toUserID) + "\",\"message\":{\"type\":\"privatemsg\",\"sender\":\"" + HttpUtility.JavaScriptStringEncode(websocketId) + "\",\"SenderUserID\":\"" + HttpUtility.JavaScriptStringEncode(senderLogname) + "\",\"senderNick\":\"" + HttpUtility.JavaScriptStringEncode(senderNick) + "\",\"ToUserID\":\"" + HttpUtility.JavaScriptStringEncode(toUserID) + "\",\"chan\":\"" + HttpUtility.JavaScriptStringEncode(chan) + "\",\"timestamp\":" + timestamp + ",\"fromdevice\":\"" + fromdevice + "\",\"msg\":{\"type\":\"text\",\"content\":\"" + HttpUtility.JavaScriptStringEncode(content) + "\"},\"cid\":\"" + HttpUtility.JavaScriptStringEncode(newcid) + "\",\"opetype\":\"" + opertype + "\",\"thirdpartyType\":\"EP\"},\"fromdevice\":\"" + fromdevice + "\",\"opetype\":\"" + opertype + "\",\"thirdpartyType\":\"EP\"}";


                    result = HttpUtils.HttpUtils.Post(strUrl, parame, 10000);
                }
            }
            catch (Exception e)
            {

                result = "";
                MyAccess.WriteLog("sendmsg.aspx-->sendprivatemsg-->Exception:", e.Message.ToString(), "Client");
            }

            return result;
        }
        #region GeTuioPush
        /// <summary>
        /// Runs the push helper on the thread pool and blocks on Result, so the request thread
        /// waits for the push to finish. Exceptions arrive wrapped in AggregateException and are
        /// caught below, leaving the result "".
        /// </summary>
        public String GeTuioPush(string touserid, string title, string body, string type, string logname, string gourl, string afmsgtype)
        {
            string result = "";
            try
            {
                // Arguments are forwarded with gourl ahead of type, in that order.
                result = Task.Run(() => Common.AppGeTuiHelper.GeTuioPush(touserid, title, body, gourl, type, logname, afmsgtype)).Result;
                // An empty result or one starting with "skip:" is logged as a skipped push;
                // anything else is logged as the push reply. Both are returned unchanged.
                if (string.IsNullOrEmpty(result) || result.StartsWith("skip:"))
                {
                    MyAccess.WriteLog("sendmsg - GeTuioPush个推跳过：", "touserid=" + touserid + "，type=" + type + "，原因=" + result, "Server");
                }
                else
                {
                    MyAccess.WriteLog("sendmsg - GeTuioPush个推推送返回结果：", "touserid=" + touserid + "，result=" + result, "Server");
                }
            }
            catch (Exception err)
            {
                MyAccess.WriteLog("sendmsg.aspx - GeTuioPush个推推送失败：", err.ToString(), "Server");
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Runs Initialization, then setredis, then connects and joins when the reply has both
        /// websocketId and server. It writes {"websocketid":…,"websockerserverurl":…} straight to
        /// the response. A reply missing either key writes both as "". A reply that is not valid
        /// JSON throws out of this method, since nothing here catches it.
        /// </summary>
        public void Initializationredis(string sendLogname)
        {
            string websocketId = "";
            string websockerserverurl = "";

            Initialization();
            string opstate = "";
            opstate = setredis(sendLogname);

            if (!String.IsNullOrEmpty(opstate))
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                IDictionary<string, object> reusltobj = serializer.DeserializeObject(opstate) as IDictionary<string, object>;
                if (reusltobj != null && reusltobj.ContainsKey("websocketId") && reusltobj.ContainsKey("server"))
                {
                    websocketId = reusltobj["websocketId"].ToString();
                    websockerserverurl = reusltobj["server"].ToString();
                    WebSocketManager.EnsureConnected(websockerserverurl, websocketId);
                    joinChan(websocketId, sendLogname);
                }
            }


            string restr = "{\"websocketid\":\"" + websocketId + "\",\"websockerserverurl\":\"" + websockerserverurl + "\"}";

            // Clear drops any output buffered so far, so the body holds only this JSON.
            Response.Clear();
            Response.ContentEncoding = Encoding.UTF8;
            Response.ContentType = "application/json";
            Response.Write(restr);
            Response.Flush();
        }
        //内部消息发送初始化
        public string interior_Initializationredis(string sendLogname)
        {
            string websocketId = "";
            string websockerserverurl = "";

            Initialization();
            string opstate = "";
            opstate = setredis(sendLogname);

            if (!String.IsNullOrEmpty(opstate))
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                IDictionary<string, object> reusltobj = serializer.DeserializeObject(opstate) as IDictionary<string, object>;
                if (reusltobj != null && reusltobj.ContainsKey("websocketId") && reusltobj.ContainsKey("server"))
                {
                    websocketId = reusltobj["websocketId"].ToString();
                    websockerserverurl = reusltobj["server"].ToString();
                    WebSocketManager.EnsureConnected(websockerserverurl, websocketId);
                    joinChan(websocketId, sendLogname);
                }
            }


            return websocketId + ',' + websockerserverurl;
        }
        private void deleteRedis()
        {
            // With no row in tbl_offmessageset, both limits stay 20 and both day counts 0. Only
            // the newest row, by id descending, is used.
            int pcDays = 0;//到期天数
            int pcNumber = 20; ;
            int appNumber = 20;
            int appDays = 0;//移动端到期天数

            ImHelper.Initialization("");

            string sql3 = "select id,day_pc,number_pc,day_app,number_app,userid,opertime from tbl_offmessageset order by id  desc limit 0,1";
            // This query and the Convert.ToInt32 calls sit outside the try, so a database error or
            // a NULL column (DBNull gives "", which fails conversion) throws out of the method.
            DataSet ds3 = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql3);
            if (ds3 != null && ds3.Tables.Count > 0 && ds3.Tables[0].Rows.Count > 0)
            {
                pcDays = Convert.ToInt32(ds3.Tables[0].Rows[0]["day_pc"].ToString());
                pcNumber = Convert.ToInt32(ds3.Tables[0].Rows[0]["number_pc"].ToString());
                appDays = Convert.ToInt32(ds3.Tables[0].Rows[0]["day_app"].ToString());
                appNumber = Convert.ToInt32(ds3.Tables[0].Rows[0]["number_app"].ToString());
            }
            string sql4 = "select id,logname,EnterID,state from tbl_user order by id asc";

            try
            {
                // The two fixed keys are deleted before the per-user loop; any exception from here
                // on is logged and stops the remaining deletions.
                ImHelper.DeleteRedisBykay("TA001");
                ImHelper.DeleteRedisBykay("TH001");
                //获取所有的用户，根据用户名称获取会话id，然后循环根据会话id进行删除
                DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql4);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string sessionname = dr["logname"].ToString();
                        // Users with an empty log name are skipped. Names are trimmed so the redis
                        // key matches, and each user gets two deletions with separate day and
                        // count limits for device types "1" and "2".
                        if (!String.IsNullOrEmpty(sessionname))
                        {
                            ImHelper.DeleteRedisExpireData(sessionname.Trim(), "1", pcDays, pcNumber);//删除pc端
                            ImHelper.DeleteRedisExpireData(sessionname.Trim(), "2", appDays, appNumber);//删除移动端
                        }
                    }
                }
            }
            catch (Exception be)
            {
                MyAccess.WriteLog("删除redis", "删除redis过期信息失败：" + be.Message, "Server");
            }
        }

        /// <summary>
        /// Builds a JSON array text with one object per row. Every value becomes a string after
        /// iso8859_gb2312 conversion and escaping; column names are inserted unescaped. An empty
        /// table gives "[]"; a null table throws at dt.Rows.
        /// </summary>
        public string DataTableToJson(DataTable dt)
        {
            string jsonStr = "";
            if (dt.Rows.Count > 0)
            {
                string[] name = new string[dt.Columns.Count];
                for (int j = 0; j <= dt.Columns.Count - 1; j++)
                {
                    name[j] = dt.Columns[j].ColumnName;
                }
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    // Two rows with columns a and b give
                    // "[{"a":"1",\n"b":"2"},\n{"a":"3",\n"b":"4"}\n]": fields end with ",\n", a
                    // row's last field closes with "},\n", and the final row closes with "}\n".
                    jsonStr += "{";
                    for (int m = 0; m <= dt.Columns.Count - 1; m++)
                    {
                        if (m < dt.Columns.Count - 1)
                        {
                            jsonStr += "\"" + name[m] + "\":\"" + HttpUtility.JavaScriptStringEncode(MyCode.iso8859_gb2312(dt.Rows[i][m].ToString())) + "\",\n";
                        }
                        else if (i < dt.Rows.Count - 1)
                        {
                            jsonStr += "\"" + name[m] + "\":\"" + HttpUtility.JavaScriptStringEncode(MyCode.iso8859_gb2312(dt.Rows[i][m].ToString())) + "\"},\n";
                        }
                        else
                        {
                            jsonStr += "\"" + name[m] + "\":\"" + HttpUtility.JavaScriptStringEncode(MyCode.iso8859_gb2312(dt.Rows[i][m].ToString())) + "\"}\n";
                        }
                    }
                }
            }
            return "[" + jsonStr + "]";
        }
        /// <summary>
        /// 根据query参数类型显示对于字符串
        /// </summary>
        private string BuildCallTimeStr(int flag, string waitState, string waitNum, int calltime, int startVal, int status, int type)
        {
            // When queueing (waitState "1"), a positive waitNum gives its position, for example
            // "3" gives "排队3". Zero, a negative or a non-numeric value gives the generic queueing
            // text.
            if (waitState == "1")
            {
                int waitNo;
                if (!int.TryParse(waitNum, out waitNo) || waitNo <= 0)
                {
                    return "排队中..";
                }
                return string.Format("排队{0}", waitNo);
            }
            else
            {
                // Checks run in order, so the first match wins. startVal 0 with status 1 and type
                // 1 is "waiting" before any "noReceive" rule is tried.
                if (startVal == 0 && status == 1 && type == 1)
                {
                    return "waiting";
                }
                if (startVal == 0 && status == 0)
                {
                    return "noReceive";
                }
                if (status == 2)
                {
                    return "noReceive";
                }
                if (status == 0 && calltime < 0)
                {
                    return "noReceive";
                }
                // With flag above 1, a zero calltime is "noReceive" whatever the status. With flag
                // 1, status 1 and calltime 0, control reaches cal2(0) instead.
                if (flag > 1)
                {
                    if (calltime == 0)
                        return "noReceive";
                }
                // Only status 0 with zero calltime is rejected here. Every other combination that
                // got this far, for example status 1 with calltime 125, is formatted by
                // funsub.cal2.
                if (status == 0 && calltime == 0)
                {
                    return "noReceive";
                }
                else
                {
                    return funsub.cal2(calltime);
                }
            }
        }

    }
}
