/*
 * Answers a visitor chat client's poll about whether it is blocked, and which agent, if any, is
 * serving it. It checks tbl_blacklist, marks the visitor's first "conversation ended" message with
 * RecordState 1, and resolves the agent name and state, either from kfid or from the visitor's
 * entry in AdminPage.wbvi. It writes "4" when blocked or disconnected, the agent name when the
 * agent's state is 1, "2" when the agent's state is not 1, and "3" when no visitor entry exists or
 * an error occurs. AdminPage.chatmsg and AdminPage.wbvi are shared lists, so changes to them are
 * made while holding a lock on that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net.NetworkInformation;
using System.Data;
using DBUtility;
using System.Data.Odbc;
using System.Data.Common;
namespace BRAVONOR
{
    public class IM_Isonline : System.Web.UI.Page
    {

        /// <summary>
        /// Holds the agent's name, which is written back to the client on success.
        /// </summary>
        public string WebServiceAnser = "";
        public string MyUserName = "";
        public int Ustate = 0;
        public int enterid = 0;
        /// <summary>
        /// Inverted flag: 0 means the visitor is blacklisted, 1 means it is not.
        /// </summary>
        public int isblack = 1;

        DataSet ds8 = null;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Request["enterid"] != null)
                {
                    enterid = Convert.ToInt32(Request["enterid"]);
                }
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();

                    // Any non-null scalar means an unexpired block with state 0 exists for this
                    // visitor and enterprise.
                    if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select * from tbl_blacklist where enterid=" + enterid + " and vistorid=? and state=0 and endtime>now()", new OdbcParameter[] { new OdbcParameter("@vistorid", MyUserName) }) != null)
                    {
                        isblack = 0;
                    }
                    else
                    {
                        isblack = 1;
                    }

                    // Each update removes the item and re-adds it, which moves it to the end of
                    // the shared list.
                    lock (AdminPage.chatmsg)
                    {
                        List<ChatMessage> chatmsglist = AdminPage.chatmsg.FindAll(a => a.Vistorid == MyUserName && a.Content == "坐席与您的对话已经结束{afd#35#}" && a.EnterID == enterid);
                        if (chatmsglist.Count > 0)
                        {
                            AdminPage.chatmsg.Remove(chatmsglist[0]);
                            chatmsglist[0].RecordState = 1;
                            AdminPage.chatmsg.Add(chatmsglist[0]);
                        }
                    }
                }

                // The literal text "null" is treated the same as an absent kfid.
                if (Request["kfid"] != null && Request["kfid"] != "null")
                {
                    WebServiceAnser = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select name from tbl_user where id=?", new OdbcParameter[] { new OdbcParameter("@id", Request["kfid"].ToString()) }).Tables[0].Rows[0]["name"].ToString();
                }
                // A visitor entry with State 2 is reported as disconnected ("4"), just like a
                // blacklisted visitor.
                if (isblack == 0 || AdminPage.wbvi.FindAll(ak => ak.Vistorid2 == MyUserName && ak.State == 2).Count>0)
                {
                    Response.Write("4");//我已断线
                }
                else
                {
                    if (Request["kfid"] != null && Request["kfid"] != "null")
                    {
                        Ustate = Convert.ToInt32(MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select state from tbl_user where id=?", new OdbcParameter[] { new OdbcParameter("@id", Request["kfid"].ToString()) }).Tables[0].Rows[0]["state"]);
                        lock (AdminPage.wbvi)
                        {
                            List<web_vistor> wbvilist = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                            // With an agent state of 1, the first entry for this visitor is
                            // reassigned to that agent. Otherwise, only an entry whose State is
                            // neither 1 nor 2 is reassigned.
                            if (Ustate == 1)//分配给正常坐席
                            {
                                if (wbvilist.Count > 0)
                                {
                                    AdminPage.wbvi.Remove(wbvilist[0]);
                                    wbvilist[0].Userid = WebServiceAnser;
                                    AdminPage.wbvi.Add(wbvilist[0]);
                                }
                            }
                            else//分配给离线坐席
                            {
                                List<web_vistor> wbvilist2 = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid && a.State != 1 && a.State != 2);
                                if (wbvilist2.Count > 0)
                                {
                                    AdminPage.wbvi.Remove(wbvilist2[0]);
                                    wbvilist2[0].Userid = WebServiceAnser;
                                    AdminPage.wbvi.Add(wbvilist2[0]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without kfid, the agent comes from the visitor's entry, and the state is
                        // looked up by enterprise and name. With no entry, the name is "", and the
                        // state is looked up under that empty name.
                        List<web_vistor> wbvilist = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                        if (wbvilist.Count > 0)
                        {
                            WebServiceAnser = wbvilist[0].Userid;
                        }
                        Ustate = Convert.ToInt32(MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select state from tbl_user where enterid = " + enterid + " and name = ?", new OdbcParameter[] { new OdbcParameter("@name", WebServiceAnser ?? "") }).Tables[0].Rows[0]["state"]);

                    }

                    // An agent state of 1 marks the visitor entry as connected (State 1, Type 0,
                    // heartbeat now). type=1 also sets StartType 1, and a start-of-conversation
                    // message is queued for the agent.
                    if (Ustate == 1)
                    {
                        lock (AdminPage.wbvi)
                        {
                            List<web_vistor> wbvilist = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                            if (wbvilist.Count > 0)
                            {
                                AdminPage.wbvi.Remove(wbvilist[0]);
                                wbvilist[0].State = 1;
                                wbvilist[0].Type = 0;
                                wbvilist[0].HeartTime = DateTime.Now.ToString();
                                AdminPage.wbvi.Add(wbvilist[0]);
                                if (Request["type"] != null)
                                {
                                    if (Request["type"].ToString() == "1")
                                    {
                                        List<web_vistor> wbvilist2 = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                                        AdminPage.wbvi.Remove(wbvilist2[0]);
                                        wbvilist2[0].StartType = 1;
                                        AdminPage.wbvi.Add(wbvilist2[0]);
                                    }
                                }

                                string SendMsg = "编号 " + MyUserName + "与您开始对话";
                                SendIn(WebServiceAnser, MyUserName, 1, SendMsg);
                                Response.Write(WebServiceAnser);//可用坐席
                            }
                            else
                            {
                                Response.Write("3");
                            }
                        }
                    }
                    else
                    {
                        Response.Write("2");//坐席已离线，等待下一位分配的坐席
                    }
                }
            }
            catch (Exception ex)
            {
                Response.Write("3");
                MyAccess.writeLogo("Isonline：", ex.Message);
            }
        }

        /// <summary>
        /// Queues a message in the shared chatmsg list with Id 1, SessionID "0", RecordState 0 and
        /// a fixed font. MsgType is set to 1 whatever value is passed in.
        /// </summary>
        public void SendIn(string Userid, string Vistorid, int MsgType, string Content)
        {
            ChatMessage ch = new ChatMessage();
            ch.Id = 1;
            ch.EnterID = enterid;
            ch.SessionID = "0";
            ch.Userid = Userid;
            ch.Vistorid = Vistorid;
            ch.MsgType = 1;
            ch.Content = Content;
            ch.Fontcss = "宋体|14|#000000";
            ch.RecordState = 0;
            ch.Chattime = DateTime.Now.ToString();
            ch.LogDate = DateTime.Now.ToShortDateString();
            lock (AdminPage.chatmsg)
                AdminPage.chatmsg.Add(ch);
        }
    }
}
