/*
 * Moves chat state out of the static in-memory lists into MySQL tables and trims those lists.
 * FilterWeb_Vistor is the sweep. It selects visitors whose Time is more than 41 seconds old and
 * whose State is neither 1 nor 2, then upserts each one into tbl_vistor. It also stores their
 * footprints in TBL_locus, calls WriterRecordToDataBase for their messages and ratings, and
 * finally removes them from wbvi. It then refreshes Num on ratings whose Num is 0 and drops extra
 * wbvi entries sharing a Vistorid2. WriterRecordToDataBase is public and takes only a visitor id;
 * it inserts TBL_ChatList and TBL_evaluat rows and removes what it handled from chatmsg and
 * evaluat.
 */
using System;
using System.Net.Sockets;
using System.Management;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DBUtility;
using System.Web.Services;
using MySql.Data.MySqlClient;

/// <summary>
/// 在线监控类
/// </summary>
/// 
namespace BRAVONOR
{
    /// <summary>
    /// Holds the chat system's in-memory state in static lists, so every request in the application
    /// domain shares the same lists. Requests and the idle sweep change them at the same time, so
    /// each change, with the find it rests on, locks the list itself.
    /// </summary>
    public class AdminPage : System.Web.UI.Page
    {
        public delegate void weblogic();

        /// <summary>
        /// Messages waiting to be stored; each one is removed right after its TBL_ChatList insert.
        /// </summary>
        public static List<ChatMessage> chatmsg = new List<ChatMessage>();//记录消息
        public static List<web_vistor> wbvi = new List<web_vistor>();//访客员浏览
        /// <summary>
        /// Ratings; entries with Num 0 have their message count refreshed by each sweep.
        /// </summary>
        public static List<tbl_evaluat> evaluat = new List<tbl_evaluat>();//记录评价信息
        /// <summary>
        /// Page footprints, matched by Vistorid against a visitor's Vistorid2 and written to
        /// TBL_locus when that visitor is swept.
        /// </summary>
        public static List<TBL_locus> locus = new List<TBL_locus>();//记录工作足迹

        /// <summary>
        /// An exception in the visitor loop jumps to the outer catch and skips the rating and
        /// duplicate passes. The duplicate pass has its own catch.
        /// </summary>
        public static void FilterWeb_Vistor()
        {
            try
            {
                // Each list is locked only while it is read or changed, not across the database
                // writes.
                List<web_vistor> lst, web_record1;
                int s = 1;
                lock (AdminPage.wbvi)
                {
                    // Ages are rounded to whole seconds by Convert.ToInt32: 41.6 s becomes 42 and
                    // counts as stale, while 41.4 s becomes 41 and does not.
                    lst = AdminPage.wbvi.FindAll(delegate(web_vistor a) { return Convert.ToInt32(DateTime.Now.Subtract(Convert.ToDateTime(a.Time)).TotalSeconds) > 41; });
                    // Visitors in State 1 or 2 stay in memory however old their Time is.
                    web_record1 = lst.FindAll(delegate(web_vistor a) { return a.State != 1 && a.State != 2; });
                    // With s = 1 the loop covers every stale visitor. When every entry in wbvi is
                    // stale and there are more than two, s = Count - 2. With 10 entries s = 8, so
                    // only indices 0 to 2 are written this pass and the rest wait for later calls.
                    if (web_record1.Count == AdminPage.wbvi.Count && AdminPage.wbvi.Count > 2)
                        s = AdminPage.wbvi.Count - 2;
                }
                if (web_record1.Count > 0)
                {
                    string weblastusername;
                    // web_record1 is a snapshot taken under the lock, so entries can leave wbvi
                    // meanwhile. List.Remove on an absent entry just returns false.
                    for (int i = 0; i <= web_record1.Count - s; i++)
                    {

                        weblastusername = "";
                        // A Userid of "0" stores an empty Weblastusername.
                        if (web_record1[i].Userid != "0")
                        {
                            weblastusername = web_record1[i].Userid.ToString();
                        }
                        //标记该客户为已经离开状态
                        if (MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, "update tbl_vistor set WebNum = WebNum+1,Weblastusername=@Weblastusername,Updatetime=now() where Vistorid=@Vistorid ",
                            new MySqlParameter("@Weblastusername", weblastusername), new MySqlParameter("@Vistorid", web_record1[i].Vistorid2)) == 0)
                        {
                            // An update that touches no row means the visitor is new, so it is
                            // inserted with webnum 1. An EnterID that renders as an empty string
                            // is stored under enterprise 1.
                            if (web_record1[i].EnterID.ToString() == "")
                            {
                                MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, "insert into tbl_vistor(EnterID,Type,Vistorid,Name,Srcurl,Keyword,IP,VistorCity,webnum,Weblastusername,addtime) values(1,1,@Vistorid,@Name,@Srcurl,@Keyword,@IP,@VistorCity,1,@Weblastusername,now())",
                                    new MySqlParameter("@Vistorid", web_record1[i].Vistorid2), new MySqlParameter("@Name", web_record1[i].Name),
                                    new MySqlParameter("@Srcurl", web_record1[i].Srcurl), new MySqlParameter("@Keyword", web_record1[i].Keyword),
                                    new MySqlParameter("@IP", web_record1[i].IP), new MySqlParameter("@VistorCity", web_record1[i].VistorCity),
                                    new MySqlParameter("@Weblastusername", weblastusername));
                            }
                            else
                            {
                                MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, "insert into tbl_vistor(EnterID,Type,Vistorid,Name,Srcurl,Keyword,IP,VistorCity,webnum,Weblastusername,addtime) values(@EnterID,1,@Vistorid,@Name,@Srcurl,@Keyword,@IP,@VistorCity,1,@Weblastusername,now())",
                                    new MySqlParameter("@EnterID", web_record1[i].EnterID.ToString()),
                                    new MySqlParameter("@Vistorid", web_record1[i].Vistorid2), new MySqlParameter("@Name", web_record1[i].Name),
                                    new MySqlParameter("@Srcurl", web_record1[i].Srcurl), new MySqlParameter("@Keyword", web_record1[i].Keyword),
                                    new MySqlParameter("@IP", web_record1[i].IP), new MySqlParameter("@VistorCity", web_record1[i].VistorCity),
                                    new MySqlParameter("@Weblastusername", weblastusername));
                            }
                        }
                        #region  保存工作足迹
                        List<TBL_locus> lolist2;
                        lock (locus)
                            lolist2 = locus.FindAll(delegate(TBL_locus m) { return m.Vistorid == web_record1[i].Vistorid2; });
                        // 记录标记为离开状态的访客工作足迹//保存条件，
                        //访客的足迹不保存当前时间足迹，防止访客已经离开太久都工作足迹一直写一样
                        //如果第一个客户系统分配的上线时间是10点钟而第二个客户到11点钟，判断到10点钟没有客户在线
                        //所以第一个客户会被强制为离开状态
                        for (int kk = 0; kk <= lolist2.Count - 1; kk++)
                        {
                            // Inserts only when no row with the same visitor, enterprise and page
                            // exists, so revisiting a page adds nothing. Actime goes through
                            // UNIX_TIMESTAMP.
                            if (MyEnum.DBDB.ExecuteScalar(System.Data.CommandType.Text, "select Webpage from TBL_locus where vistorid=@vistorid and Enterid =@Enterid and webpage=@webpage ",
                                new MySqlParameter("@vistorid", lolist2[kk].Vistorid), new MySqlParameter("@Enterid", lolist2[kk].EnterID.ToString()),
                                new MySqlParameter("@webpage", lolist2[kk].Webpage)) 
                                == null)
                            {
                                MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, "insert into TBL_locus(Enterid,Vistorid,Actime,Webpage) values(@Enterid,@Vistorid,UNIX_TIMESTAMP(@Actime),@Webpage)",
                                    new MySqlParameter("@Enterid", lolist2[kk].EnterID.ToString()), new MySqlParameter("@Vistorid", lolist2[kk].Vistorid),
                                    new MySqlParameter("@Actime", lolist2[kk].Actime), new MySqlParameter("@Webpage", lolist2[kk].Webpage));
                            }
                            // Each footprint leaves locus whether or not it was inserted.
                            lock (locus)
                                locus.Remove(lolist2[kk]);
                        }
                        #endregion  保存工作足迹
                        // Messages and ratings are looked up by Vistorid, while the tbl_vistor and
                        // footprint steps above use Vistorid2.
                        WriterRecordToDataBase(web_record1[i].Vistorid);
                        // Removal comes last, so an exception in any earlier step leaves the
                        // visitor listed for a later sweep.
                        lock (AdminPage.wbvi)
                            AdminPage.wbvi.Remove(web_record1[i]);
                    }
                }
                // This is the only place where evaluat and chatmsg are locked together, always in
                // that order; WriterRecordToDataBase takes them one at a time.
                lock (evaluat)
                {
                    List<tbl_evaluat> evact = evaluat.FindAll(delegate(tbl_evaluat a) { return a.Num == 0; });//获取所有人工会话
                    {
                        for (int i = 0; i <= evact.Count - 1; i++)
                        {
                            // evact[i] matches itself, so the count is at least 1 and every Num-0
                            // rating is refreshed.
                            if (evact.FindAll(delegate(tbl_evaluat a) { return a.SessionID == evact[i].SessionID; }).Count > 0)//如果该记录消息记录列表里已经存在
                            {
                                evaluat.Remove(evact[i]);//首先移除该条消息
                                // Num becomes the visitor's message count across all sessions. A
                                // visitor with 3 queued messages gets Num 3 and is not selected
                                // again; one with none keeps Num 0.
                                lock (chatmsg)
                                    evact[i].Num = chatmsg.FindAll(delegate(ChatMessage b) { return b.Vistorid == evact[i].Vistorid; }).Count;
                                // Remove followed by Add moves the rating to the end of evaluat.
                                evaluat.Add(evact[i]);//将修改了记录总数的信息添加至信息评价列表
                            }
                        }
                    }
                }

                //清除提交了两次在线信息的访客,以vistorid2为基准 
                //现象是访客在线列表有两个相同记录，但是vistorid2 不一样
                //这个记录最后会被服务器写入到信息列表，然而vistorid2 不一样会导致服务器保存记录出错
                try
                {
                    lock (wbvi)
                    {
                        int i;
                        List<string> Sublst = new List<string>();
                        //获取在线的访客，将在线访客，但是vistorid2 不一样的访客，添加到Sublst中
                        for (int j = 0; j <= wbvi.Count - 1; j++)
                        {
                            // Each copy of a duplicated id adds it once, so two copies put the id
                            // in Sublst twice. The second lookup finds a single entry and removes
                            // nothing.
                            if (wbvi.FindAll(delegate(web_vistor a) { return a.Vistorid2 == wbvi[j].Vistorid2; }).Count > 1)
                            {
                                Sublst.Add(wbvi[j].Vistorid2);
                            }
                        }

                        //将Sublst中的访客清除，每条清除一条，只留下一条记录
                        if (Sublst.Count > 0)
                        {
                            //循环出Sublst中的内容
                            for (i = 0; i <= Sublst.Count - 1; i++)
                            {
                                //找出相同的访客
                                List<web_vistor> sameVistors = wbvi.FindAll(delegate(web_vistor a) { return a.Vistorid2 == Sublst[i].ToString(); });
                                if (sameVistors.Count > 0)
                                {
                                    // Starts at index 1, so the copy earliest in wbvi is the one
                                    // kept.
                                    for (int ki = 1; ki <= sameVistors.Count - 1; ki++)
                                    {
                                        wbvi.Remove(sameVistors[ki]);
                                    }
                                
                                }
                            }
                        }
                        //清除访客结束
                    }
                }
                catch (Exception exx)
                {
                    MyAccess.WriteLog("清除在线列表重复记录发生错误:", exx.Message.ToString(), "Server");
                }

            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("清除在线列表发生错误:", ex.Message.ToString(), "Server");
            }

        }
        /// <summary>
        /// 将该访客的聊天记录和评价信息写入数据库，并从内存列表中移除
        /// </summary>
        /// <param name="vitorid"></param>
        public static void WriterRecordToDataBase(string vitorid)//写入聊天记录
        {
            try
            {
                //找出相关评价记录
                List<tbl_evaluat> evaut;
                // With no rating for this visitor, nothing is written and the visitor's messages
                // stay in chatmsg.
                lock (evaluat)
                    evaut = evaluat.FindAll(delegate(tbl_evaluat a) { return a.Vistorid == vitorid; });
                if (evaut.Count > 0)
                {
                    // Each rating's two counts are taken before any message is removed below.
                    int[] sessionCounts = new int[evaut.Count], sendCounts = new int[evaut.Count];
                    lock (chatmsg)
                    {
                        for (int i = 0; i <= evaut.Count - 1; i++)
                        {
                            // Counts the messages belonging to this rating's session.
                            sessionCounts[i] = chatmsg.FindAll(delegate(ChatMessage c) { return c.Vistorid == evaut[i].Vistorid && c.SessionID == evaut[i].SessionID; }).Count;
                            // Leaves out SessionID "0" and any message containing one of three
                            // fixed system phrases. This count is stored as Num.
                            sendCounts[i] = chatmsg.FindAll(delegate(ChatMessage y) { return y.Vistorid == evaut[i].Vistorid && y.SessionID != "0" && !y.Content.Contains("对话已经结束{afd#35#}") && !y.Content.Contains("与您开始对话") && !y.Content.Contains("您被转接给坐席") && y.SessionID == evaut[i].SessionID.ToString(); }).Count;
                        }
                    }
                    for (int i = 0; i <= evaut.Count - 1; i++)//循环评价信息
                    {
                        // Matches every message of the visitor regardless of SessionID, so the
                        // first rating writes them all.
                        List<ChatMessage> chatlist;
                        lock (chatmsg)
                            chatlist = chatmsg.FindAll(delegate(ChatMessage b) { return b.Vistorid == evaut[i].Vistorid; });//找出与这位访客的消息记录
                        // Each message is inserted and then removed; if an insert throws, the
                        // catch ends the call and the remaining messages stay in memory.
                        for (int j = 0; j <= chatlist.Count - 1; j++)                                //先将消息记录入库
                        {
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into TBL_ChatList(EnterID,SessionID,Userid,Vistorid,MsgType,Content,Fontcss,RecordState,Chattime,LogDate) values(@EnterID,@SessionID,@Userid,@Vistorid,@MsgType,@Content,@Fontcss,0,UNIX_TIMESTAMP(@Chattime),now())",
                                new MySqlParameter("@EnterID", chatlist[j].EnterID.ToString()), new MySqlParameter("@SessionID", chatlist[j].SessionID),
                                new MySqlParameter("@Userid", chatlist[j].Userid), new MySqlParameter("@Vistorid", chatlist[j].Vistorid),
                                new MySqlParameter("@MsgType", chatlist[j].MsgType.ToString()), new MySqlParameter("@Content", chatlist[j].Content),
                                new MySqlParameter("@Fontcss", chatlist[j].Fontcss), new MySqlParameter("@Chattime", chatlist[j].Chattime));
                            lock (chatmsg)
                                chatmsg.Remove(chatlist[j]);//入库一条删除一条
                        }

                        // Example: session A had 4 messages and session B had 0. Only A's rating
                        // row is inserted, yet both ratings leave evaluat below.
                        if (sessionCounts[i] > 0)
                        {//如果在消息记录中还有该记录，说明访客关闭了网页，而服务器没有主动关闭会话记录,则代表该访客还有会话信息也入库
                            // EndTime is the database's current time at insert, while Time and
                            // StartTime are converted from the stored strings.
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into TBL_evaluat(EnterID,SessionID,Num,Vistorid,Userid,Evaluat,Advice,Time,StartTime,EndTime,Srcurl,Webpage,IP,VistorCity,StartType,EndType,LogDate,deletestatus)values(@EnterID,@SessionID,@Num,@Vistorid,@Userid,@Evaluat,@Advice,UNIX_TIMESTAMP(@Time),UNIX_TIMESTAMP(@StartTime),UNIX_TIMESTAMP(),@Srcurl,@Webpage,@IP,@VistorCity,@StartType,@EndType,@LogDate,0)",
                                new MySqlParameter("@EnterID", evaut[i].EnterID.ToString()), new MySqlParameter("@SessionID", evaut[i].SessionID),
                                new MySqlParameter("@Num", sendCounts[i].ToString()),
                                new MySqlParameter("@Vistorid", evaut[i].Vistorid), new MySqlParameter("@Userid", evaut[i].Userid),
                                new MySqlParameter("@Evaluat", evaut[i].Evaluat.ToString()), new MySqlParameter("@Advice", evaut[i].Advice),
                                new MySqlParameter("@Time", evaut[i].Time.ToString()), new MySqlParameter("@StartTime", evaut[i].StartTime.ToString()),
                                new MySqlParameter("@Srcurl", evaut[i].Srcurl), new MySqlParameter("@Webpage", evaut[i].Webpage),
                                new MySqlParameter("@IP", evaut[i].IP), new MySqlParameter("@VistorCity", evaut[i].VistorCity),
                                new MySqlParameter("@StartType", evaut[i].StartType.ToString()), new MySqlParameter("@EndType", evaut[i].EndType.ToString()),
                                new MySqlParameter("@LogDate", evaut[i].LogDate));
                        }
                        lock (evaluat)
                            evaluat.Remove(evaut[i]);//入库一条删除一条
                    }
                }
            
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("写入消息记录发生错误:", ex.Message.ToString(), "Server");
            }
        }
    }
}
