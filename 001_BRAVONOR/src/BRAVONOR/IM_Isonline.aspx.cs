/*
 * Answers a visitor's poll on whether a chat can start, replying with a short code or with the
 * agent's name. Page_Load reads the enterprise id, the visitor id (khid) and an optional agent id
 * (kfid), then checks the blacklist table and the shared visitor list AdminPage.wbvi. It takes the
 * agent either from kfid or from the visitor's existing entry. When that agent's state is 1, it
 * marks the entry State 4, posts a start message through SendIn into AdminPage.chatmsg and opens a
 * rating entry in AdminPage.evaluat. Replies are "3" for bad input, a missing entry or any
 * exception, "4" for a blacklisted visitor or an entry in State 2, "2" for an agent whose state is
 * not 1, and otherwise the agent name.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Web.Configuration;

namespace BRAVONOR
{
    public partial class IM_Isonline : System.Web.UI.Page
    {
        /// <summary>
        /// WebServiceAnser holds the agent name that is written as the success reply; MyUserName is
        /// the visitor id taken from khid.
        /// </summary>
        public string WebServiceAnser = "", MyUserName = "";
        /// <summary>
        /// isblack starts at 1 and becomes 0 only when an active blacklist row is found; Ustate is
        /// the agent's tbl_user state, and only 1 lets the chat start.
        /// </summary>
        public int Ustate, isblack = 1, enterid;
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
                    // A blacklist row counts only while its state is 0 and its endtime is still in
                    // the future, so an expired row no longer blocks the visitor.
                    if (MyEnum.DBDB.ExecuteScalar(System.Data.CommandType.Text, "select * from tbl_blacklist where enterid=@enterid and vistorid=@vistorid and state=0 and endtime>now()", new MySqlParameter("@enterid", enterid) { MySqlDbType = MySqlDbType.Int32 }, new MySqlParameter("@vistorid", MyUserName) { MySqlDbType = MySqlDbType.VarChar }) != null)
                    {
                        isblack = 0;
                    }
                    else
                    {
                        isblack = 1;
                    }
                    // Of the fixed end-of-chat notices held for this visitor and enterprise, the
                    // first one found gets RecordState 1, and Remove then Add moves that same
                    // object to the end of the shared list.
                    lock (AdminPage.chatmsg)
                    {
                        List<ChatMessage> l_cm = AdminPage.chatmsg.FindAll(a => a.Vistorid == MyUserName && a.Content == "坐席与您的对话已经结束{afd#35#}" && a.EnterID == enterid);
                        if (l_cm.Count > 0)
                        {
                            AdminPage.chatmsg.Remove(l_cm[0]);
                            l_cm[0].RecordState = 1;
                            AdminPage.chatmsg.Add(l_cm[0]);
                        }
                    }

                }
                int seatid = 0;
                // Without an agent id (none or "null") the agent already assigned is used (below).
                if (Request["kfid"] != null && Request["kfid"] != "null" && !int.TryParse(Request["kfid"].ToString(), out seatid))
                {
                    // A kfid that is present but is not an integer is rejected with "3" before any
                    // lookup runs.
                    Response.Write("3");
                    return;
                }
                // Without kfid, seatid stays 0; WebServiceAnser is filled only when this lookup
                // returns a row, and otherwise it keeps its empty default.
                DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select name from tbl_user where id=@id", new MySqlParameter("@id", seatid) { MySqlDbType = MySqlDbType.Int32 });
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) { WebServiceAnser = ds.Tables[0].Rows[0]["name"].ToString(); }
                // The State 2 check has no EnterID filter, so it matches this visitor's entry
                // under any enterprise.
                if (isblack == 0 || AdminPage.wbvi.FindAll(ck => ck.Vistorid2 == MyUserName&&ck.State == 2).Count>0)
                {
                    Response.Write("4");
                    return;
                }
                if (Request["kfid"] != null && Request["kfid"] != "null")
                {
                    // Rows[0] throws when no agent has this id, and the catch then replies "3".
                    Ustate = Convert.ToInt32(MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select state from tbl_user where id=@id", new MySqlParameter("@id", seatid) { MySqlDbType = MySqlDbType.Int32 }).Tables[0].Rows[0]["state"]);

                    // With the agent online, the visitor's first entry for this enterprise is
                    // handed to that agent whatever state the entry is in.
                    if (Ustate == 1)
                    {
                        lock (AdminPage.wbvi)
                        {
                            List<web_vistor> wvkfid = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                            if (wvkfid.Count > 0)
                            {
                                AdminPage.wbvi.Remove(wvkfid[0]);
                                wvkfid[0].Userid = WebServiceAnser;
                                AdminPage.wbvi.Add(wvkfid[0]);
                            }
                        }
                    }
                    else
                    {
                        // With the agent not online, only an entry whose State is neither 1 nor 2
                        // is handed over, so entries in those two states keep their current agent.
                        lock (AdminPage.wbvi)
                        {
                            List<web_vistor> wvfkfid = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid && a.State != 1 && a.State != 2);//不是在线用户尝试去转移
                            if (wvfkfid.Count > 0)
                            {
                                AdminPage.wbvi.Remove(wvfkfid[0]);
                                wvfkfid[0].Userid = WebServiceAnser;
                                AdminPage.wbvi.Add(wvfkfid[0]);
                            }
                        }
                    }
                }
                else
                {
                    // Without kfid, the agent comes from the visitor's existing entry; if there is
                    // no entry, the name from the earlier lookup is kept.
                    List<web_vistor> wv = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                    if (wv.Count > 0)
                    {
                        WebServiceAnser = wv[0].Userid;
                    }
                    // The state lookup matches the agent name within this enterprise; if no row
                    // matches, an exception is thrown and the reply is "3".
                    Ustate = Convert.ToInt32(
                        MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select state from tbl_user where enterid = " + enterid.ToString() + " and name = @name", new MySqlParameter("@name", WebServiceAnser) { MySqlDbType = MySqlDbType.VarChar }).Tables[0].Rows[0]["state"]);
                }
                

                if (Ustate == 1)
                {

                    //是否接入坐席，坐席状态为1，分配的坐席不为2
                    lock (AdminPage.wbvi)
                    {
                        List<web_vistor> temp = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                        // Without a visitor entry for this enterprise there is nothing to start,
                        // so "3" is written and no message or rating entry is created.
                        if (temp.Count <= 0)
                        {
                            Response.Write("3");
                        }
                        else
                        {
                            // The entry is marked State 4 with Type 0 and a fresh HeartTime, then
                            // moved to the end of the list.
                            AdminPage.wbvi.Remove(temp[0]);
                            temp[0].State = 4;
                            temp[0].Type = 0;
                            temp[0].HeartTime = DateTime.Now.ToString();
                            AdminPage.wbvi.Add(temp[0]);

                            if (Request["type"] != null && Request["type"].ToString() == "1")//点击按钮进入，微信/qq区别
                            {
                                temp = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserName && a.EnterID == enterid);
                                AdminPage.wbvi.Remove(temp[0]);
                                temp[0].StartType = 1; //微信访客点击进入按钮进入并且
                                AdminPage.wbvi.Add(temp[0]);
                            }
                            // The start message is stored under the agent name and the visitor id,
                            // so it shows up in that pair's conversation.
                            string startMsg = "编号 " + MyUserName + "与您开始对话";
                            SendIn(WebServiceAnser, MyUserName, 1, startMsg);
                            //会话评价记录: the conversation gets its own SessionID and a rating entry, which
                            //the sweep writes to TBL_evaluat with the conversation's messages
                            lock (AdminPage.evaluat)
                            {
                                // A new rating entry is created only when none exists for this
                                // visitor, this agent and the entry's current SessionID, so a
                                // repeated poll with an unchanged SessionID reuses the existing
                                // one. The new SessionID is the whole number of seconds since the
                                // Unix epoch.
                                if (AdminPage.evaluat.FindAll(a => a.Vistorid == MyUserName && a.Userid == WebServiceAnser && a.SessionID == temp[0].SessionID.ToString()).Count <= 0)
                                {
                                    temp[0].SessionID = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                                    string now = DateTime.Now.ToString();
                                    // Id is the list count plus one, so with five entries held the
                                    // new one gets Id 6; Evaluat stays 0 and Advice stays empty
                                    // until vote.aspx fills them in.
                                    AdminPage.evaluat.Add(new tbl_evaluat { Id = AdminPage.evaluat.Count + 1, EnterID = enterid, SessionID = temp[0].SessionID.ToString(), Num = 0, Vistorid = MyUserName, Userid = WebServiceAnser, Evaluat = 0, Advice = "", Time = now, StartTime = now, EndTime = "", Srcurl = temp[0].Srcurl, Webpage = temp[0].Webpage, IP = temp[0].IP, VistorCity = temp[0].VistorCity, StartType = temp[0].StartType, EndType = 0, LogDate = now, deletestatus = 0 });
                                }
                            }
                            // Success is signalled by writing the agent name instead of a numeric
                            // code.
                            Response.Write(WebServiceAnser);
                        }
                    }
                }
                else
                {
                    Response.Write("2");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing tbl_user row above, replies "3" and logs only
                // the exception message.
                Response.Write("3");
                MyAccess.WriteLog("Isonline：", ex.Message, "Server",null);
            }
        }

        /// <summary>
        /// Builds a chat record with Id 1, SessionID "0", RecordState 0 and a fixed font string,
        /// with Userid and Vistorid from the arguments, and appends it while holding the chatmsg
        /// lock.
        /// </summary>
        public void SendIn(string Userid, string Vistorid, int MsgType, string Content)
        {
            ChatMessage ms = new ChatMessage();
            ms.Id = 1;
            ms.EnterID = enterid;
            ms.SessionID = "0";
            ms.Userid = Userid;
            ms.Vistorid = Vistorid;
            ms.MsgType = 1;
            ms.Content = Content;
            ms.Fontcss = "宋体|14|#000000";
            ms.RecordState = 0;
            ms.Chattime = DateTime.Now.ToString();
            ms.LogDate = DateTime.Now.ToShortDateString();
         
            lock (AdminPage.chatmsg)
                AdminPage.chatmsg.Add(ms);
        }

    }
}
