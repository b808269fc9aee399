using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Text;
using System.Security;

namespace BRAVONOR.IM
{
    /// <summary>
    /// Serves a visitor's pending chat messages as XML, optionally acknowledging one message first,
    /// then refreshes that visitor's heartbeat in a second shared list.
    /// </summary>
    public class GetChatRecord : System.Web.UI.Page
    {
        /// <summary>
        /// Company id taken from "comid"; stays 0 when absent and is matched against the visitor
        /// entry's EnterID.
        /// </summary>
        public int enterid = 0;
        /// <summary>
        /// Visitor id from "khid"; it selects both the messages returned and the visitor entry
        /// refreshed.
        /// </summary>
        public string MyUserName = "";     //对应的我的客服编号
        public string kfName = "";
        public string Condition = "";
        DataSet ds = null;
        /// <summary>
        /// Accumulates the response body; each request gets its own page instance, so nothing is
        /// shared here.
        /// </summary>
        System.Text.StringBuilder strXml = new System.Text.StringBuilder();
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {

                // Read into kfName but not used afterwards in this page.
                object kfUid = Server.UrlDecode(Request["kfuid"]);

                if (Request["comid"] != null)
                {
                    // A non-numeric value throws here; the catch logs it, and no XML is written
                    // for the request.
                    enterid = Convert.ToInt32(Request["comid"]);
                }

                //客服编号id
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();
                }

                if (kfUid != null)
                {
                    kfName = kfUid.ToString();
                }


                //获取对话类容

                lock (AdminPage.chatmsg)
                {
                    // With serverstate=viewstate and a numeric msgid, that message is acknowledged
                    // before the pending list is built, so it is left out of this response.
                    if (Request["serverstate"] != null && Request["serverstate"].ToString() == "viewstate" && Request["msgid"] != null)
                    {
                        string msgid = Request["msgid"].ToString();
                        int intMsgID = 0;
                        if (int.TryParse(msgid, out intMsgID))
                        {
                            // Example: khid=v1, msgid=12 matches only message 12 belonging to v1;
                            // a msgid of another visitor matches nothing.
                            List<ChatMessage> list2 = AdminPage.chatmsg.FindAll(a => a.Vistorid == MyUserName && a.Id == intMsgID);
                            if (list2.Count > 0)
                            {
                                for (int i = 0; i <= list2.Count - 1; i++)
                                {
                                    // The item is removed, flagged and re-added, so it keeps its
                                    // new state in the shared list under the same lock.
                                    AdminPage.chatmsg.Remove(list2[i]);
                                    list2[i].RecordState = 1;
                                    AdminPage.chatmsg.Add(list2[i]);
                                }
                            }
                        }

                    }

                    //获取客户对话
                    List<ChatMessage> list1 = AdminPage.chatmsg.FindAll(a => a.Vistorid == MyUserName && a.MsgType == 0 && a.RecordState == 0);
                    // Attributes are single-quoted; XmlAttr escapes quotes, ampersands and angle
                    // brackets so message text cannot break the markup.
                    strXml.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    strXml.AppendLine("<Data>");

                    // Only visitor messages (MsgType 0) not yet delivered (RecordState 0) are
                    // emitted, each marked delivered, so a repeated poll does not return them
                    // again.
                    for (int i = 0; i <= list1.Count - 1; i++)
                    {
                        strXml.Append("    <row ");
                        strXml.Append("id='" + list1[i].Id + "' ");
                        strXml.Append("content='" + XmlAttr(list1[i].Content) + "' ");
                        strXml.Append("userid='" + XmlAttr(list1[i].Userid) + "' ");
                        strXml.Append("fontcss='" + XmlAttr(list1[i].Fontcss) + "' ");
                        strXml.Append("sessionid='" + XmlAttr(list1[i].SessionID) + "'");
                        strXml.AppendLine("></row>");
                        //更改访客的内容已经接受的状态
                        AdminPage.chatmsg.Remove(list1[i]);
                        list1[i].RecordState = 1;//已接受
                        AdminPage.chatmsg.Add(list1[i]);

                        // A message containing this end-of-conversation marker is saved to
                        // TBL_ChatList with RecordState 0 and server-side timestamps, and then
                        // dropped from memory.
                        if (list1[i].Content.IndexOf("的对话已经结束{afd#35#}") != -1)
                        {
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into TBL_ChatList(EnterID,SessionID,Userid,Vistorid,MsgType,Content,Fontcss,RecordState,Chattime,LogDate) values(?,?,?,?,?,?,?,0,UNIX_TIMESTAMP(),now())",
                                new OdbcParameter("EnterID", list1[i].EnterID),
                                new OdbcParameter("SessionID", list1[i].SessionID),
                                new OdbcParameter("Userid", list1[i].Userid),
                                new OdbcParameter("Vistorid", list1[i].Vistorid),
                                new OdbcParameter("MsgType", list1[i].MsgType),
                                new OdbcParameter("Content", list1[i].Content),
                                new OdbcParameter("Fontcss", list1[i].Fontcss));
                            // Runs after the re-add above, so the message is no longer kept in the
                            // shared list once it has been persisted.
                            AdminPage.chatmsg.Remove(list1[i]);
                        }
                    }
                }
                strXml.AppendLine("</Data>");
                //客户取完了到客户客户列表更新心跳时间
                lock (AdminPage.wbvi)
                {
                    // Only the first entry matching both visitor id and company id is refreshed;
                    // with no match, nothing changes.
                    List<web_vistor> list = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                    if (list.Count > 0)
                    {
                        AdminPage.wbvi.Remove(list[0]);
                        list[0].HeartTime = DateTime.Now.ToString();
                        list[0].Time = DateTime.Now.ToString();
                        AdminPage.wbvi.Add(list[0]);
                    }
                }

                // Written only if every step above succeeded; an exception skips this, leaving the
                // response without XML.
                Response.Write(strXml.ToString());

            }
            catch (Exception exa)
            {
                MyAccess.writeLogo("GetChatRecord：", exa.Message);
            }
            finally
            {
                if (ds != null)
                    ds.Dispose();
            }


        }

        /// <summary>
        /// Null becomes an empty string; any other value is converted with ToString and then
        /// escaped for XML.
        /// </summary>
        private static string XmlAttr(object value)
        {
            return value == null ? "" : SecurityElement.Escape(value.ToString());
        }
    }
}
