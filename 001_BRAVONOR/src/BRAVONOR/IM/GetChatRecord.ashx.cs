/*
 * Serves a visitor's polling request for new chat messages. Under a lock on the shared in-memory
 * chat list, it can first mark one acknowledged message as read. It then collects every unread
 * type-0 message for the visitor named by khid, writes each one as a row element of an XML
 * document, and marks it read so the next poll skips it. A message that contains the
 * end-of-conversation text is also stored in TBL_ChatList and removed from memory. Finally, under
 * the visitor-list lock, it refreshes the visitor's heartbeat and visit times and writes the XML
 * to the response.
 */
using BRAVONOR;
using DBUtility;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace BRAVONOR.IM
{
    /// <summary>
    /// GetChatRecord 的摘要说明
    /// </summary>
    public class GetChatRecord : System.Web.UI.Page
    {
        public int enterid = 0;

        public string MyUserName = "";
        public string kfName = "";
        public string Condition = "";
        System.Text.StringBuilder strXml = new System.Text.StringBuilder();

        private DataSet ds;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                object kfuid = Server.UrlDecode(Request["kfuid"]);
                if (Request["comid"] != null)
                {
                    // A non-numeric comid throws here; the catch logs the error and nothing is
                    // written to the response.
                    enterid = Convert.ToInt32(Request["comid"]);
                }
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();
                }
                if (kfuid != null)
                {
                    kfName = kfuid.ToString();
                }

                List<ChatMessage> RecordList;
                // Every read and change of chatmsg in this handler happens inside this lock, so
                // its find, remove and re-add steps do not interleave with other code that locks
                // the same list.
                lock (AdminPage.chatmsg)
                {
                    // The acknowledge step runs only when serverstate is viewstate and msgid
                    // parses as an integer. For example, msgid=abc skips it without any error.
                    if (Request["serverstate"] != null && Request["serverstate"].ToString() == "viewstate" && Request["msgid"] != null)
                    {
                        string msgid = Request["msgid"].ToString();
                        int intMsgID = 0;
                        if (int.TryParse(msgid, out intMsgID))
                        {
                            RecordList = AdminPage.chatmsg.FindAll(p => p.Vistorid == MyUserName
                               && p.Id == intMsgID);
                            if (RecordList.Count > 0)
                            {
                                for (int m = 0; m <= RecordList.Count - 1; m++)
                                {
                                    //将消息设置为已读状态，避免客服上线时获取相同的消息
                                    AdminPage.chatmsg.Remove(RecordList[m]);
                                    // Remove then Add moves the message to the end of chatmsg with
                                    // RecordState 1, so the unread query below no longer returns
                                    // it.
                                    RecordList[m].RecordState = 1;
                                    AdminPage.chatmsg.Add(RecordList[m]);
                                }
                            }

                        }

                    }
                    // FindAll returns a new list, so removing from and adding to chatmsg inside
                    // the loop below does not disturb the iteration over RecordList.
                    RecordList = AdminPage.chatmsg.FindAll(p => p.Vistorid == MyUserName && p.MsgType == 0 && p.RecordState == 0);

                    strXml.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    strXml.AppendLine("<Data>");

                    for (int i = 0; i <= RecordList.Count - 1; i++)
                    {
                        strXml.Append("    <row ");
                        strXml.Append("id='" + RecordList[i].Id + "' ");
                        // SecurityElement.Escape turns &, <, >, quotes and apostrophes into
                        // entities, which keeps the single-quoted attributes well formed. A null
                        // value stays null and yields an empty attribute.
                        strXml.Append("content='" + System.Security.SecurityElement.Escape(RecordList[i].Content) + "' ");
                        strXml.Append("userid='" + System.Security.SecurityElement.Escape(RecordList[i].Userid) + "' ");
                        strXml.Append("fontcss='" + System.Security.SecurityElement.Escape(RecordList[i].Fontcss) + "' ");
                        strXml.Append("sessionid='" + System.Security.SecurityElement.Escape(RecordList[i].SessionID) + "'");
                        strXml.AppendLine("></row>");
                        AdminPage.chatmsg.Remove(RecordList[i]);
                        RecordList[i].RecordState = 1;
                        AdminPage.chatmsg.Add(RecordList[i]);
                        // The end-of-conversation text triggers persistence. The row is written to
                        // TBL_ChatList with RecordState 0, and the database clock supplies
                        // Chattime and LogDate.
                        if (RecordList[i].Content.IndexOf("的对话已经结束{afd#35#}") != -1)
                        {
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into TBL_ChatList(EnterID,SessionID,Userid,Vistorid,MsgType,Content,Fontcss,RecordState,Chattime,LogDate) values(@EnterID,@SessionID,@Userid,@Vistorid,@MsgType,@Content,@Fontcss,0,UNIX_TIMESTAMP(),now())", new MySqlParameter[] {
                                new MySqlParameter("@EnterID", RecordList[i].EnterID),
                                new MySqlParameter("@SessionID", RecordList[i].SessionID),
                                new MySqlParameter("@Userid", RecordList[i].Userid),
                                new MySqlParameter("@Vistorid", RecordList[i].Vistorid),
                                new MySqlParameter("@MsgType", RecordList[i].MsgType),
                                new MySqlParameter("@Content", RecordList[i].Content),
                                new MySqlParameter("@Fontcss", RecordList[i].Fontcss)
                            });
                            // Runs after the Add above, so the just re-added message leaves memory
                            // entirely; its row is already in the XML.
                            AdminPage.chatmsg.Remove(RecordList[i]);
                        }
                    }
                }
                strXml.AppendLine("</Data>");

                //访客更改最后访问时间
                lock (AdminPage.wbvi)
                {
                    // Both visitor id and company id must match. Because comid defaults to 0 when
                    // absent, a request without it matches only records with EnterID 0.
                    List<web_vistor> visitRecord = AdminPage.wbvi.FindAll(p => p.Vistorid2 == MyUserName && p.EnterID == enterid);
                    if (visitRecord.Count > 0)
                    {
                        // Only the first matching record is refreshed, even when several match.
                        AdminPage.wbvi.Remove(visitRecord[0]);
                        // Times are stored as DateTime.Now.ToString(), so their format follows the
                        // server's current culture.
                        visitRecord[0].HeartTime = System.DateTime.Now.ToString();
                        visitRecord[0].Time = System.DateTime.Now.ToString();
                        AdminPage.wbvi.Add(visitRecord[0]);
                    }
                }

                // Any exception above skips this line, so on failure the client receives an empty
                // body rather than partial XML.
                Response.Write(strXml.ToString());
            }
            catch (Exception Ex)
            {
                MyAccess.WriteLog("GetChatRecord：", Ex.Message, "Server", null);
            }
            finally
            {
                if (ds != null)
                { ds.Dispose(); }
            }
        }
    }
}
