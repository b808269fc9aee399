/*
 * Handles a staff member leaving a conversation with a visitor. If the visitor's in-memory record
 * has state 4, it appends an end-of-conversation message to the shared chat list under that list's
 * lock. It then takes the session id of the first evaluation entry for this visitor and staff
 * pair. For every entry with that session id, it updates num and EndTime in TBL_evaluat. Nothing
 * is written to the response.
 */
using BRAVONOR;
using DBUtility;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;

namespace BRAVONOR.im
{
    /// <summary>
    /// PoseKfleave 的摘要说明
    /// </summary>
    public class PoseKfleave : System.Web.UI.Page
    {
        public int enterid = 0;

        public string MyUserStr = "";
        public string ToUserStr = "";
        public string FormatSpliteStr = "";
        public string sessionid = "0";

        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Request lookups ignore key case, so ToUser here and touser below read the same
                // value. Both fromuser and touser must be present, or nothing happens.
                if (Request["fromuser"] != null && Request["ToUser"] != null)
                {
                    MyUserStr = Request["fromuser"].ToString();
                    ToUserStr = Request["touser"].ToString();
                    // company_id is taken only when it arrives in the form body; otherwise enterid
                    // stays 0 and only records with EnterID 0 match.
                    if (Request.Form["company_id"] != null)
                    {
                        enterid = Convert.ToInt32(Request["company_id"]);
                    }
                    // For example, fromuser=123 gives 您与编号123的对话已经结束{afd#35#}.
                    FormatSpliteStr = "您与编号" + MyUserStr + "的对话已经结束{afd#35#}";
                    if (AdminPage.wbvi.FindAll(p => p.Vistorid2 == MyUserStr && p.State == 4 && p.EnterID == enterid).Count > 0)//访客已经退出服务器
                    {
                        ChatMessage newmsg = new ChatMessage();
                        lock (AdminPage.chatmsg)
                        {
                            // The id is one more than the count of this visitor's messages still
                            // in memory, so 3 such messages give id 4. Counting and adding both
                            // happen inside the lock.
                            newmsg.Id = AdminPage.chatmsg.FindAll(p => p.Vistorid == MyUserStr).Count + 1;
                            newmsg.EnterID = enterid;
                            newmsg.SessionID = "0";
                            newmsg.Userid = ToUserStr;
                            newmsg.Vistorid = MyUserStr;
                            newmsg.MsgType = 1;
                            newmsg.Content = FormatSpliteStr;
                            newmsg.Fontcss = "宋体|14|#000000";
                            newmsg.RecordState = 0;
                            // Both times are local-time strings whose format follows the server's
                            // current culture.
                            newmsg.Chattime = System.DateTime.Now.ToString();
                            newmsg.LogDate = System.DateTime.Now.ToShortDateString();
                            AdminPage.chatmsg.Add(newmsg);
                        }
                    }
                    //将客服与访客之间的会话设置成已处理状态
                    List<tbl_evaluat> userEvaluat = AdminPage.evaluat.FindAll(p => p.Vistorid == MyUserStr && p.Userid == ToUserStr);
                    if (userEvaluat.Count > 0)
                    {
                        // With several entries, the first in list order supplies the session id;
                        // entries with other session ids for the same pair are left unchanged.
                        sessionid = userEvaluat[0].SessionID;
                    }
                    List<tbl_evaluat> userEvaluat2 = AdminPage.evaluat.FindAll(p => p.Vistorid == MyUserStr && p.Userid == ToUserStr && p.SessionID == sessionid);//历史的sessionid
                    if (userEvaluat2.Count > 0)
                    {
                        for (int i = 0; i <= userEvaluat2.Count - 1; i++)
                        {
                            // Every matching entry runs the same WHERE clause, so with several
                            // entries the same rows are updated repeatedly and the last entry's
                            // Num remains.
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "update TBL_evaluat set num=@num,EndTime=UNIX_TIMESTAMP() where enterid=@enterid and sessionid=@sessionid and userid=@userid and vistorid=@vistorid", new MySqlParameter[] {
                                new MySqlParameter("@num", userEvaluat2[i].Num),
                                new MySqlParameter("@enterid", enterid),
                                new MySqlParameter("@sessionid", sessionid),
                                new MySqlParameter("@userid", ToUserStr),
                                new MySqlParameter("@vistorid", MyUserStr)
                            });
                        }
                    }

                }
            }
            catch (Exception Ex)
            {
                // Any exception, including a non-numeric company_id, is only logged, and the
                // response stays empty.
                MyAccess.WriteLog("PoseKfleave：", Ex.Message, "Server", null);
            }
        }
    }
}
