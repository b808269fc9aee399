/*
 * Handles a visitor leaving a chat. Page_Load reads the visitor (fromuser) and agent (touser) ids,
 * and if the visitor still has a state-4 entry in the shared AdminPage.wbvi list, it appends an
 * end-of-conversation message to the shared AdminPage.chatmsg list. It then picks a session id
 * from the visitor's records in AdminPage.evaluat and writes num and an end time for each matching
 * row into TBL_evaluat. Any exception is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SQLite;
using System.ServiceModel.Dispatcher;
using System.Data;
using System.Data.Odbc;

namespace BRAVONOR.im
{
    public partial class PoseKfleave : System.Web.UI.Page
    {
        #region Fields
        public string MyUserStr = "";
        public string ToUserStr = "";
        public int enterid = 0;
        public string FormatSpliteStr = "";
        /// <summary>
        /// Stays "0" when no evaluation record matches the visitor and agent.
        /// </summary>
        public string sessionid = "0";
        private DataSet ds = null;
        private DataSet ds9 = null;
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                 
                if ((Request["fromuser"] != null && Request["ToUser"] != null))
                {
                    MyUserStr = Request["fromuser"].ToString();
                    ToUserStr = Request["touser"].ToString();
                    // enterid stays 0 unless company_id is posted in the form; a non-numeric value
                    // throws and ends processing through the catch below.
                    if (Request.Form["company_id"] != null)
                        enterid = Convert.ToInt32(Request["company_id"]);
                    #region 1页面 
                    FormatSpliteStr = "您与编号" + MyUserStr + "的对话已经结束{afd#35#}";
                    #region 结束的记录添加到数据库
                    #region 本页面需添加的特殊代码

                    List<web_vistor> mlist = AdminPage.wbvi.FindAll(a=>{return a.Vistorid2==MyUserStr&& a.State == 4&&a.EnterID==enterid;});//4为服务中 却在点离开 所以打出大量记录 
                    if (mlist.Count > 0)
                    {
                        ChatMessage cm = new ChatMessage();
                        // Counting and adding happen inside one lock, so requests that lock the
                        // same list cannot both compute the same Id.
                        lock (AdminPage.chatmsg)
                        {
                            cm.Id = AdminPage.chatmsg.FindAll(a=>{return a.Vistorid== MyUserStr;}).Count + 1;
                            cm.EnterID = enterid;
                            cm.SessionID = "0";
                            cm.Userid = ToUserStr;
                            cm.Vistorid = MyUserStr;
                            cm.MsgType = 1;
                            cm.Content = FormatSpliteStr;
                            cm.Fontcss = "宋体|14|#000000";
                            cm.RecordState = 0;
                            cm.Chattime = System.DateTime.Now.ToString();
                            cm.LogDate = System.DateTime.Now.ToShortDateString();
                            AdminPage.chatmsg.Add(cm);
                        }
                    }

                    #endregion
                    
                    #region 评价
                    List<tbl_evaluat> Tbllist = AdminPage.evaluat.FindAll(a=>
                    {return a.Vistorid == MyUserStr && a.Userid == ToUserStr;});
                    if (Tbllist.Count > 0)
                    {
                        // The first match supplies the session id; the second search below then
                        // keeps only records of that session.
                        sessionid = Tbllist[0].SessionID;
                    }

                    List<tbl_evaluat> Tbllist0 = AdminPage.evaluat.FindAll(a =>
                    {return a.Vistorid == MyUserStr && a.Userid == ToUserStr && a.SessionID == sessionid;});
                    // The ? placeholders are bound by position, so the array order sessionid,
                    // userid, vistorid must match their order in the SQL; EndTime comes from the
                    // database's UNIX_TIMESTAMP() and num from the in-memory record.
                    if (Tbllist0.Count > 0)
                        for (int i = 0; i <= Tbllist0.Count - 1; i++)
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "update TBL_evaluat set num=" + Tbllist0[i].Num + ",EndTime=UNIX_TIMESTAMP() where enterid=" + enterid + " and sessionid=? and userid=? and vistorid=?",
                                new OdbcParameter[] { new OdbcParameter("@sessionid", sessionid), new OdbcParameter("@userid", ToUserStr), new OdbcParameter("@vistorid", MyUserStr) });

                    #endregion
                    #endregion
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the request otherwise completes normally.
                MyAccess.writeLogo("PoseKfleave：", ex.Message);
            }

        }

    }
}
