/*
 * Takes a chat message posted by a visitor and queues it in the shared in-memory message list.
 * Page_Load reads the sender, recipient, type, text and font from the request, then looks up the
 * recipient's EnterID in TBL_User. It then finds the visitor in AdminPage.wbvi to get the session
 * and assigned user. A type 1 message also clears the visitor's stored temporary message, both in
 * the database and in memory. Any failure inside the try, such as an unknown recipient name, is
 * only logged.
 */
#region
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
#endregion
namespace BRAVONOR
{
    public partial class PowerTalk_IM_ChatResponse : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            object fromuser = Request["fromuser"];
            object ToUser = Request["ToUser"];
            object MsgTypeArry = Request["MsgType"];
            object ContentArry = Request["Content"];
            object FontcssArry = Request["Fontcss"];
            
            string MyUserStr = "";
            string ToUserStr = "";
            int MsgTypeInt = 0;
            string ContentStr = "";
            string FontStr = "";

            string SessionIdStr = "0";


            // MsgType is not part of this check, and Convert.ToInt32 turns a missing value into 0.
            if (fromuser != null && ToUser != null && ContentArry != null && FontcssArry != null)
            {
                MyUserStr = fromuser.ToString();
                ToUserStr = ToUser.ToString();
                MsgTypeInt = System.Convert.ToInt32(MsgTypeArry);
                ContentStr = Server.UrlDecode(ContentArry.ToString());
                // Line breaks become the escaped text &lt;br&gt; rather than a real tag.
                ContentStr = ContentStr.Replace("\r\n", "&lt;br&gt;");
                FontStr = Server.UrlDecode(FontcssArry.ToString());



                try
                {

                    // The EnterID comes from the requested recipient, before ToUserStr is replaced
                    // below. If no user has that name, Rows[0] throws and the catch logs it.
                    // Quotes are doubled so the name stays inside the SQL string literal.
                    int enterid = System.Convert.ToInt32(MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select EnterID from TBL_User where name='" + ToUserStr.Replace("'", "''") + "'").Tables[0].Rows[0]["EnterID"]);


                    // With no matching visitor, SessionIdStr stays "0" and the message keeps the
                    // requested recipient.
                    if (AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid).Count > 0)
                    {
                        SessionIdStr = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid)[0].SessionID.ToString();
                        ToUserStr = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid)[0].Userid;
                    }


                    if (AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid).Count > 0)
                    {
                        if (MsgTypeInt == 1)
                        {
                            MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, "update web_vistor set tempmsg='' where Vistorid2='" + MyUserStr.Replace("'", "''") + "' and Enterid=" + enterid + "");

                            // The in-memory entry is removed, cleared and added back while the
                            // shared list is locked, so it matches the database update above.
                            lock (AdminPage.wbvi)
                            {
                                List<web_vistor> wbvii = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr && a.EnterID == enterid);
                                AdminPage.wbvi.Remove(wbvii[0]);
                                wbvii[0].TempMsg = "";
                                AdminPage.wbvi.Add(wbvii[0]);
                            }

                        }
                    }


                    ChatMessage chatmessageTemp = new ChatMessage();
                    lock (AdminPage.chatmsg)
                    {
                        // Id is counted per visitor: if three earlier messages from this visitor
                        // are in the list, the new one gets 4.
                        chatmessageTemp.Id = AdminPage.chatmsg.FindAll(a => a.Vistorid == MyUserStr).Count + 1;
                        chatmessageTemp.EnterID = enterid;
                        chatmessageTemp.SessionID = SessionIdStr;
                        chatmessageTemp.Userid = ToUserStr;
                        chatmessageTemp.Vistorid = MyUserStr;
                        chatmessageTemp.MsgType = MsgTypeInt;
                        chatmessageTemp.Content = ContentStr;
                        chatmessageTemp.Fontcss = FontStr;
                        chatmessageTemp.RecordState = 0;
                        // Chattime is the server's local time, formatted by the current culture.
                        chatmessageTemp.Chattime = System.DateTime.Now.ToString();
                        chatmessageTemp.LogDate = System.DateTime.Now.ToShortDateString();
                        AdminPage.chatmsg.Add(chatmessageTemp);
                    }

                }
                catch (Exception ex)
                {
                    MyAccess.writeLogo("ChatResponse：", ex.Message);
                }
            }
        }
    }
}
