/*
 * Stores a chat message posted to the page, and separately offers a static routine that builds an
 * IM payload for an incoming account message. Page_Load resolves the enterprise from the agent
 * name and takes the session id and assigned agent from the visitor's AdminPage.wbvi entry when
 * one exists. For MsgType 1 it clears that entry's pending TempMsg. It then appends a ChatMessage
 * to AdminPage.chatmsg. AcceptMemberMessage does not touch the page state: it builds a privatemsg
 * JSON string and passes it to ImHelper.SendMemberMessage.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace BRAVONOR
{
    public partial class PowerTalk_IM_ChatResponse : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            object fromUser = Request["fromuser"];
            object toUser = Request["ToUser"];
            object msgType = Request["MsgType"];
            object msgContent = Request["Content"];
            object fontcss = Request["Fontcss"];
            string MyUserStr = ""; string WebserviceAnser = ""; int MsgSendType = 0; string MsgContentStr = ""; string fontcssStr = "";
            string MysessionId = "0";
            // MsgType is not among the required fields; a missing value converts to 0, because
            // Convert.ToInt32 on a null object returns 0.
            if (fromUser != null && toUser != null && msgContent != null && fontcss != null)
            {
                MyUserStr = fromUser.ToString();
                WebserviceAnser = toUser.ToString();
                MsgSendType = Convert.ToInt32(msgType);
                // Each CRLF pair is replaced by the entity-escaped text &lt;br&gt;; a lone LF is
                // left unchanged.
                MsgContentStr = Server.UrlDecode(msgContent.ToString()); MsgContentStr = MsgContentStr.Replace("\r\n", "&lt;br&gt;");
                fontcssStr = Server.UrlDecode(fontcss.ToString());
                try
                {
                    // An unknown agent name makes Rows[0] throw, so the message is logged and not
                    // stored.
                    int enterid = Convert.ToInt32(MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select EnterID from TBL_User where name=@name", new MySqlParameter("@name", WebserviceAnser) { MySqlDbType = MySqlDbType.VarChar }).Tables[0].Rows[0]["EnterID"]);
                    // An existing visitor entry supplies the session id and overrides ToUser with
                    // its assigned agent; without an entry, SessionID stays "0" and the posted
                    // agent name is used.
                    if (AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid).Count > 0)
                    {
                        MysessionId = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid)[0].SessionID.ToString();
                        WebserviceAnser = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid)[0].Userid;
                    }
                    // MsgType 1 clears the pending text both in the web_vistor table and in the
                    // in-memory entry, removing what IM_TempChat stored.
                    if (AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid).Count > 0 && MsgSendType == 1)
                    {
                        MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, "update web_vistor set tempmsg='' where Vistorid2=@vistorid2 and Enterid=" + enterid, new MySqlParameter("@vistorid2", MyUserStr) { MySqlDbType = MySqlDbType.VarChar });
                        lock (AdminPage.wbvi)
                        {
                            List<web_vistor> temp = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid);
                            AdminPage.wbvi.Remove(temp[0]);
                            temp[0].TempMsg = "";
                            AdminPage.wbvi.Add(temp[0]);
                        }
                    }
                    ChatMessage ms = new ChatMessage();
                    lock (AdminPage.chatmsg)
                    {
                        // Id is this visitor's message count across all enterprises plus one, e.g.
                        // three earlier messages give Id 4. The count and the Add happen while
                        // holding the same lock.
                        ms.Id = AdminPage.chatmsg.FindAll(a => a.Vistorid == MyUserStr).Count + 1;

                        ms.EnterID = enterid;
                        ms.SessionID = MysessionId;
                        ms.Userid = WebserviceAnser;
                        ms.Vistorid = MyUserStr;
                        ms.MsgType = MsgSendType;
                        ms.Content = MsgContentStr;
                        ms.Fontcss = fontcssStr;
                        ms.RecordState = 0;
                        ms.Chattime = DateTime.Now.ToString();
                        ms.LogDate = DateTime.Now.ToShortDateString();
                        AdminPage.chatmsg.Add(ms);
                    }

                }
                catch (Exception ex)
                {
                    MyAccess.WriteLog("ChatResponse：", ex.Message, "Server",null);
                }
            }

        }
        /// <summary>
        /// 发送消息给微信公众号
        /// </summary>
        /// <param name="FromUserName"></param>
        /// <param name="content"></param>
        /// <param name="createtime"></param>
        /// <returns></returns>
        public static void AcceptMemberMessage(string FromUserName, string content, long createtime)
        {
            try
            {
                // The timestamp is derived from createtime through CommonMethod and is written
                // into the JSON as an unquoted number.
                long timestamp = CommonMethod.ConvertDateTimeToInt(CommonMethod.ConvertStringToDateTime(Convert.ToString(createtime)), 13);
                string type = "privatemsg";
                // sender and cid are fresh GUIDs on every call.
                string sender = System.Guid.NewGuid().ToString();
                string SenderUserID = FromUserName;
                string senderNick = "nickname";
                string ToUserID = "696";
                string chan = "77777";
                string Time = Convert.ToString(timestamp);
                string fromdevice = "1";
                string cid = System.Guid.NewGuid().ToString();
                string opetype = "add";

                // The JSON is assembled by hand. Only SenderUserID and content come from the
                // caller, and they are the only values escaped with JavaScriptStringEncode; the
                // other fields are fixed in this method.
                string ImMsgstr = "{\"type\":\"" + type + "\",\"sender\":\"" + sender + "\",\"SenderUserID\":\"" + HttpUtility.JavaScriptStringEncode(SenderUserID) + "\",\"senderNick\":\"" + senderNick + "\",\"";
                ImMsgstr += "ToUserID\":\"" + ToUserID + "\",\"chan\":\"" + chan + "\",\"timestamp\":" + Time + ",\"fromdevice\":\"" + fromdevice + "\",";
                ImMsgstr += "msg\":{\"type\":\"text\",\"content\":\"" + HttpUtility.JavaScriptStringEncode(content) + "\"},\"cid\":\"" + cid + "\",\"opetype\":\"" + opetype + "\"}";

                ImHelper.SendMemberMessage(FromUserName, ToUserID, ImMsgstr, false, fromdevice, opetype);
            }
            catch (Exception ex)
            {
                // Failures are logged with the full exception text and are not rethrown to the
                // caller.
                MyAccess.WriteLog("——微信公众号发送消息出现异常 异常——", "————异常原因：" + ex.ToString() + "————", "Server",null);
            }
        }
    }
}
