/*
 * Keeps online visitors, chat messages, ratings and page trails in static in-process lists, and
 * moves them to the database over ODBC once a visitor goes idle. FilterWeb_Vistor is the sweep. It
 * picks visitors idle for more than 41 seconds, upserts each into tbl_vistor, writes their trail,
 * and calls WriterRecordToDataBase for their chat and ratings before dropping them from memory.
 * Then it refreshes Num on ratings still at zero and trims duplicate online entries. Errors are
 * logged through MyAccess.writeLogo and not rethrown. Entries not yet removed when a write fails
 * stay in the lists for a later sweep.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using DBUtility;
using System.Collections.Generic;


namespace BRAVONOR
{
    public class AdminPage : System.Web.UI.Page
    {
        public delegate void weblogic();

        /// <summary>
        /// These lists are static, so one copy is shared by every request in the process. Entries
        /// stay here until the idle sweep writes them out and removes them. Requests and the sweep
        /// change them at the same time, so each change, with the find it rests on, locks the list
        /// itself.
        /// </summary>
        public static List<ChatMessage> chatmsg=new List<ChatMessage>();
        public static List<web_vistor> wbvi = new List<web_vistor>();
        public static List<tbl_evaluat> evaluat = new List<tbl_evaluat>();
        public static List<TBL_locus> locus = new List<TBL_locus>();

        /// <summary>
        /// Every value is bound to a positional "?" placeholder, so parameter order must match the
        /// SQL text. A null value becomes an empty string, so the column gets "" rather than SQL
        /// NULL.
        /// </summary>
        private static OdbcParameter SqlValue(object value)
        {
            return new OdbcParameter("?", value ?? "");
        }

        public static void FilterWeb_Vistor()
        {
            try
            {

                // Each list is locked only while it is read or changed, not across the database
                // writes.
                List<web_vistor> record, web_record1;
                int deleteplus = 1;
                lock (wbvi)
                {
                    // Time is parsed with Convert.ToDateTime, so one unparsable Time throws and
                    // ends the whole sweep in the outer catch. The seconds are rounded, not
                    // truncated: 41.6 seconds becomes 42 and counts as idle.
                    record = wbvi.FindAll(a => Convert.ToInt32(DateTime.Now.Subtract(Convert.ToDateTime(a.Time)).TotalSeconds) > 41);
                    // Visitors with State 1 or 2 are never swept here, however long they are idle.
                    web_record1 = record.FindAll(a =>a.State != 1&&a.State!=2 );
                    // When every online visitor is idle and there are more than two, the pass is
                    // cut short. With 10 idle out of 10, deleteplus is 8 and only indices 0 to 2 are
                    // handled. Otherwise deleteplus is 1 and every idle visitor is handled.
                    if (web_record1.Count == wbvi.Count && wbvi.Count > 2) { deleteplus = wbvi.Count - 2; }
                }
                if (web_record1.Count > 0)
                {
                    string usid = "";
                    for (int i = 0; i <= web_record1.Count - deleteplus; i++)
                    {
                        usid = "";
                        // A Userid of "0" is written as an empty Weblastusername.
                        if (web_record1[i].Userid != "0")
                        {
                            usid = web_record1[i].Userid.ToString();
                        }

                        //更新新消息
                        int count = MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "update tbl_vistor set WebNum = WebNum+1,Weblastusername=?,Updatetime=now() where Vistorid=? ",
                            new OdbcParameter[] { SqlValue(usid), SqlValue(web_record1[i].Vistorid2) });
                        // The update runs first. Zero affected rows means no tbl_vistor row exists
                        // for this Vistorid2, so one is inserted with webnum 1.
                        if (count == 0)
                        {
                            // When EnterID prints as an empty string, the insert writes a fixed
                            // EnterID of 1 instead.
                            if (web_record1[i].EnterID.ToString() == "")
                            {
                                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into tbl_vistor(EnterID,Type,Vistorid,Name,Srcurl,Keyword,IP,VistorCity,webnum,Weblastusername,addtime) values(1,1,?,?,?,?,?,?,1,?,now())",
                                    new OdbcParameter[] { SqlValue(web_record1[i].Vistorid2), SqlValue(web_record1[i].Name), SqlValue(web_record1[i].Srcurl), SqlValue(web_record1[i].Keyword), SqlValue(web_record1[i].IP), SqlValue(web_record1[i].VistorCity), SqlValue(usid) });
                            }
                            else
                            {
                                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into tbl_vistor(EnterID,Type,Vistorid,Name,Srcurl,Keyword,IP,VistorCity,webnum,Weblastusername,addtime) values(?,1,?,?,?,?,?,?,1,?,now())",
                                    new OdbcParameter[] { SqlValue(web_record1[i].EnterID.ToString()), SqlValue(web_record1[i].Vistorid2), SqlValue(web_record1[i].Name), SqlValue(web_record1[i].Srcurl), SqlValue(web_record1[i].Keyword), SqlValue(web_record1[i].IP), SqlValue(web_record1[i].VistorCity), SqlValue(usid) });
                            }
                        }
                        //将轨迹写入数据库
                        List<TBL_locus> lc;
                        // The trail entries are copied out under the lock, and the database work
                        // runs outside it.
                        lock (locus)
                            lc = locus.FindAll(g => g.Vistorid == web_record1[i].Vistorid2);
                        for (int l = 0; l <= lc.Count - 1; l++)
                        {
                        // A page already stored for this visitor and EnterID is not inserted
                        // again. The in-memory entry is still removed below either way.
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Webpage from TBL_locus where vistorid=? and Enterid =? and webpage=? ",
                                new OdbcParameter[] { SqlValue(lc[l].Vistorid), SqlValue(lc[l].EnterID.ToString()), SqlValue(lc[l].Webpage) }) == null)                        
                                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into TBL_locus(Enterid,Vistorid,Actime,Webpage) values(?,?,UNIX_TIMESTAMP(?),?)",
                                    new OdbcParameter[] { SqlValue(lc[l].EnterID.ToString()), SqlValue(lc[l].Vistorid), SqlValue(lc[l].Actime), SqlValue(lc[l].Webpage) });
                            lock (locus)
                                locus.Remove(lc[l]);
                           
                        }

                        // Chat and ratings are looked up by Vistorid, while the visitor row and
                        // trail use Vistorid2.
                        WriterRecordToDataBase(web_record1[i].Vistorid);
                        // The visitor is removed only after all its writes. If any of them throws,
                        // it stays in the list and is picked up again on a later sweep.
                        lock (wbvi)
                            wbvi.Remove(web_record1[i]);
                    }

                }

                lock (evaluat)
                {
                    // Ratings whose Num is still 0 get Num set to the visitor's current count of
                    // in-memory messages. Removing and re-adding each one moves it to the end of
                    // the list.
                    List<tbl_evaluat> web_record2 = evaluat.FindAll(a => a.Num == 0);
                    for (int j = 0; j <= web_record2.Count - 1; j++)
                    {
                        if (web_record2.FindAll(a => a.SessionID == web_record2[j].SessionID).Count > 0)
                        {
                            evaluat.Remove(web_record2[j]);
                            // chatmsg is locked while evaulat's lock is held.
                            // WriterRecordToDataBase takes these locks one at a time, never
                            // nested.
                            lock (chatmsg)
                                web_record2[j].Num = (chatmsg.FindAll(b => b.Vistorid == web_record2[j].Vistorid)).Count;
                            evaluat.Add(web_record2[j]);
                        }
                    }
                }

                //清除在线列表重复记录
                try
                {
                    lock (wbvi)
                    {
                        // Collects every Vistorid2 that appears more than once. An id can be added
                        // several times, once for each of its copies.
                        List<string> lst = new List<string>();
                        for (int i = 0; i <= wbvi.Count - 1; i++)
                        {

                            List<web_vistor> lstrecord = wbvi.FindAll(a => a.Vistorid2 == wbvi[i].Vistorid2);
                            if (lstrecord.Count > 1)
                            {
                                lst.Add(wbvi[i].Vistorid2);
                            }
                        }
                        if (lst.Count > 0)
                        {
                            for (int i = 0; i <= lst.Count - 1; i++)
                            {
                                // The first match (lowest index) is kept and later ones are
                                // removed. For A, B, A, A, the last two A entries go. Repeat ids
                                // in lst then find a single match and remove nothing.
                                List<web_vistor> lstrecord = wbvi.FindAll(a => a.Vistorid2 == lst[i].ToString());
                                if (lstrecord.Count > 0)
                                {
                                    for (int ii = 1; ii <= lstrecord.Count - 1; ii++)
                                    {
                                        wbvi.Remove(lstrecord[ii]);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) 
                {
                    // This inner catch logs its own message, so a failure here does not skip the
                    // sweep work already done above.
                    MyAccess.writeLogo("清除在线列表重复记录发生错误:", ex.Message.ToString());
                }

            }
            catch (Exception ex)
            {
                MyAccess.writeLogo("清除在线列表发生错误:", ex.Message.ToString());
            }

        }

        //把量的消息记录写入数据库
        public static void WriterRecordToDataBase(string vitorid)
        {
            // Writes every in-memory chat message of one Vistorid to TBL_ChatList and each of its
            // ratings to TBL_evaluat. Each entry is removed from memory right after its own
            // insert.
            try
            {
                List<tbl_evaluat> evaut;

                List<ChatMessage> record;
                lock (evaluat)
                    evaut = evaluat.FindAll(a => a.Vistorid == vitorid);
                // If the visitor has no rating in memory, nothing is written, and its messages
                // stay in chatmsg.
                if (evaut.Count > 0)
                {
                    // Both counts of every rating are taken before the loop below, because the
                    // loop's first rating removes all of the visitor's messages. sendCount leaves
                    // out session "0" and the start, transfer and end notices.
                    int[] sessionCount = new int[evaut.Count], sendCount = new int[evaut.Count];
                    lock (chatmsg)
                    {
                        for (int i = 0; i <= evaut.Count - 1; i++)
                        {
                            sessionCount[i] = chatmsg.FindAll(c => c.Vistorid == evaut[i].Vistorid && c.SessionID == evaut[i].SessionID).Count;
                            sendCount[i] = chatmsg.FindAll(y => y.Vistorid == evaut[i].Vistorid && y.SessionID != "0"
                                        && !y.Content.Contains("对话已经结束{afd#35#}") && !y.Content.Contains("与您开始对话") && !y.Content.Contains("您被转接给坐席")
                                        && y.SessionID == evaut[i].SessionID.ToString()).Count;//发送数量
                        }
                    }
                    for (int i = 0; i <= evaut.Count - 1; i++)
                    {
                        lock (chatmsg)
                            record = chatmsg.FindAll(b => b.Vistorid == evaut[i].Vistorid);
                        for (int ii = 0; ii <= record.Count - 1; ii++)
                        {
                            // Rows are stored with RecordState 0, Chattime converted by
                            // UNIX_TIMESTAMP, and LogDate from the database clock. A failure
                            // midway leaves only the messages not yet written in memory.
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text
                                , "insert into TBL_ChatList(EnterID,SessionID,Userid,Vistorid,MsgType,Content,Fontcss,RecordState,Chattime,LogDate) values(?,?,?,?,?,?,?,0,UNIX_TIMESTAMP(?),now())"
                                , new OdbcParameter[] {
                                    SqlValue(record[ii].EnterID.ToString()),
                                    SqlValue(record[ii].SessionID),
                                    SqlValue(record[ii].Userid),
                                    SqlValue(record[ii].Vistorid),
                                    SqlValue(record[ii].MsgType.ToString()),
                                    SqlValue(record[ii].Content),
                                    SqlValue(record[ii].Fontcss),
                                    SqlValue(record[ii].Chattime) });
                            //移除已写入数据库的消息
                            lock (chatmsg)
                                chatmsg.Remove(record[ii]);
                        }

                        //把聊天记录写入数据库
                        if (sessionCount[i] > 0)
                        {
                            // A rating gets a row only when its session had at least one message;
                            // otherwise it is just dropped from memory. Num stores the send count,
                            // and EndTime is the database's current time.
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text
                              , "insert into TBL_evaluat(EnterID,SessionID,Num,Vistorid,Userid,Evaluat,Advice,Time,StartTime,EndTime,Srcurl,Webpage,IP,VistorCity,StartType,EndType,LogDate,deletestatus)"
                              + "values(?,?,?,?,?,?,?,UNIX_TIMESTAMP(?),UNIX_TIMESTAMP(?),UNIX_TIMESTAMP(),?,?,?,?,?,?,?,0)"
                              , new OdbcParameter[] {
                                  SqlValue(evaut[i].EnterID.ToString()),
                                  SqlValue(evaut[i].SessionID),
                                  SqlValue(sendCount[i].ToString()),
                                  SqlValue(evaut[i].Vistorid),
                                  SqlValue(evaut[i].Userid),
                                  SqlValue(evaut[i].Evaluat.ToString()),
                                  SqlValue(evaut[i].Advice),
                                  SqlValue(evaut[i].Time.ToString()),
                                  SqlValue(evaut[i].StartTime.ToString()),
                                  SqlValue(evaut[i].Srcurl),
                                  SqlValue(evaut[i].Webpage),
                                  SqlValue(evaut[i].IP),
                                  SqlValue(evaut[i].VistorCity),
                                  SqlValue(evaut[i].StartType.ToString()),
                                  SqlValue(evaut[i].EndType.ToString()),
                                  SqlValue(evaut[i].LogDate) });
                        }
                        //移除已写入数据库的评价
                        lock (evaluat)
                            evaluat.Remove(evaut[i]);
                    }

                }


            }
            catch (Exception ex)
            {
                // Entries written before the failure have already been removed. The rest stay in
                // memory.
                MyAccess.writeLogo("写入消息记录发生错误:", ex.Message.ToString());
            }
        }

    }
}
