/*
 * Handles instant-messaging commands picked by the cmd query value, reading the request body as a
 * JSON object and writing one plain-text or JSON reply. Each case passes fields from that object
 * to ImHelper, the IM client it exposes, its Redis store or the MySQL user and group tables.
 * Private messages are de-duplicated per sender and client cid through a static, lock-guarded map
 * shared by all requests. An exception is logged, and the reply is whatever result held when it
 * was thrown.
 */
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebSocket4Net;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Windows.Forms;

using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;
using System.Drawing;
using System.Management;
using System.Web.Services;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Google.Protobuf;
using System.Net.Http.Headers;

namespace BRAVONOR
{
    public partial class imcontrol : System.Web.UI.Page
    {
        private const int ChatRecordApiTimeoutMs = 20000;

        //获取表情图片对象
        public System.Drawing.Image ResourceImage;
        //图片显示宽度
        private int ImageWidth;
        //图片显示高度
        private int ImageHeight;

        /// <summary>
        /// IM commands (sendmsg.aspx posts them): ?cmd=Initialization|setredis|getUserInfo|joinChan|send-privatemsg,
        /// the body is raw JSON (sent as form-urlencoded).
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or unknown cmd falls to the default case and gets an empty reply.
            string cmd = Request.QueryString["cmd"];
            // Stays the reply if parsing or a command throws before result is reassigned.
            string result = "fail";
            try
            {
                // Rewinds the stream so the whole body is read even if something read it earlier
                // in the request.
                Request.InputStream.Position = 0;
                string body = new System.IO.StreamReader(Request.InputStream, System.Text.Encoding.UTF8).ReadToEnd();
                // An empty body gives an empty object, so every field below is null. A body that
                // is not JSON throws and the reply is "fail".
                JObject req = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                string userid = (string)req["userid"];
                string fromdevice = (string)req["fromdevice"];
                switch (cmd)
                {
                    case "Initialization":
                        ImHelper.Initialization((string)req["ServersUrl"]);
                        result = "success";
                        break;
                    case "setredis":
                        {
                            // A new client id for this device; the IM server learns it from the token.
                            Guid clientId = Guid.NewGuid();
                            ImClient im = ImHelper.Instance;
                            // For userid "u1" and fromdevice "pc" the hash key is RedisPrefix +
                            // "MemberListu1-pc", and its clientID field holds the new Guid.
                            ImHelper.Redis.HSet(ImHelper.RedisPrefix + "MemberList" + userid + "-" + fromdevice, "clientID", clientId.ToString());
                            string tokeninto;
                            string server = im.PrevConnectServer(clientId, userid, out tokeninto);
                            // The client gets the same id stored in Redis, plus the server address
                            // to connect to.
                            result = JsonConvert.SerializeObject(new { websocketId = clientId.ToString(), server = server });
                        }
                        break;
                    case "getUserInfo":
                        {
                            // Cleared first, so a missing user, or an exception after this point,
                            // gives an empty reply rather than "fail".
                            result = "";
                            System.Data.DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text,
                                "select logname,name,department,ImageUrl from tbl_user where logname=@logname",
                                new MySqlParameter("@logname", userid));
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                System.Data.DataRow row = ds.Tables[0].Rows[0];
                                result = JsonConvert.SerializeObject(new
                                {
                                    id = row["logname"].ToString(),
                                    username = row["name"].ToString(),
                                    department = row["department"].ToString(),
                                    sign = "",
                                    avatar = row["ImageUrl"].ToString(),
                                    usertype = "EP",
                                    belonguserid = ""
                                });
                                // The member is registered with the same JSON string the caller
                                // receives.
                                ImHelper.Instance.InitMember(result, fromdevice);
                            }
                        }
                        break;
                    case "joinChan":
                        {
                            System.Data.DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text,
                                "select GroupID from tbl_groupuser where userID=@userid",
                                new MySqlParameter("@userid", userid));
                            // Joins one channel per group row. An exception here leaves result as
                            // "fail".
                            foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                                ImHelper.Instance.JoinChan(userid, row["GroupID"].ToString(), fromdevice);
                            result = "success";
                        }
                        break;
                    case "send-privatemsg":
                        {
                            string senderUserID = (string)req["SenderUserID"];
                            JToken message = req["message"];
                            string cid = message == null ? null : (string)message["cid"];
                            // For sender "u1" and cid "abc" the key is "u1|abc". With no cid the
                            // key is empty, so the message is never treated as a duplicate and
                            // never remembered.
                            string cidKey = string.IsNullOrEmpty(cid) ? "" : senderUserID + "|" + cid;
                            // The same sender+cid within 30 minutes was sent already.
                            if (QfIsRecentCid(cidKey))
                            {
                                result = "success";
                                // Leaves the switch without sending. The caller still gets
                                // "success", as for the first send.
                                break;
                            }
                            result = ImHelper.SendMemberMessage(senderUserID, (string)req["ToUserID"],
                                message == null ? null : message.ToString(Newtonsoft.Json.Formatting.None),
                                false, fromdevice, (string)req["opetype"]);
                            // Only a successful send is remembered, so a failed one can be retried
                            // with the same cid.
                            if (result == "success")
                                QfRememberCid(cidKey);
                        }
                        break;
                    default:
                        result = "";
                        break;
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("imcontrol.aspx-->" + cmd + "-->Exception:", ex.ToString());
            }
            Response.Write(result);
        }

        // 发送端 cid 去重（30 分钟内同一 sender+cid 只发一次，防止误触重发）
        private static bool QfIsRecentCid(string key)
        {
            // An empty key means no cid to compare.
            if (string.IsNullOrEmpty(key)) return false;
            lock (_qfCidSync)
            {
                // Entries older than 30 minutes are pruned on each check before the lookup. One
                // exactly 30 minutes old is kept, since the test is strictly greater.
                var now = DateTime.Now;
                // Stale keys are collected first, because removing from the map while enumerating
                // it would throw.
                var stale = new List<string>();
                foreach (var kv in _qfSentCids)
                    if ((now - kv.Value).TotalMinutes > 30) stale.Add(kv.Key);
                foreach (var k in stale) _qfSentCids.Remove(k);
                return _qfSentCids.ContainsKey(key);
            }
        }
        private static void QfRememberCid(string key)
        {
            if (string.IsNullOrEmpty(key)) return;
            // Writes under the same lock as the check. A repeat send of the same key refreshes its
            // timestamp and restarts the 30-minute window.
            lock (_qfCidSync) { _qfSentCids[key] = DateTime.Now; }
        }
    }
}
