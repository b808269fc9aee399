/*
 * Changes the in-memory chat state kept in AdminPage's static lists; ProcessRequest is empty, so
 * the two methods are called directly with a context. Each method first turns logname into a
 * display name from tbl_user. It then locks AdminPage.wbvi for the whole update. sendonlinemsg
 * appends an agent message to AdminPage.chatmsg and bumps the visitor's counter. sendplease
 * rewrites the visitor's state and type. The chatmsg lock is taken inside the wbvi lock, so any
 * code taking both should use the same order to avoid deadlock.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Data.Common;
using System.Configuration;
using System.Collections.Generic;
using DBUtility;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;

namespace BRAVONOR.handle
{
    /// <summary>
    /// sendmsg 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class sendmsg : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
        }
        /// <summary>
        /// 客服发送消息
        /// </summary>
        public string sendonlinemsg(HttpContext context)
        {

            // These three parameters are required: if one is missing, Request returns null and
            // ToString throws.
            string vistorid = context.Request["vistorid"].ToString();
            string msg = context.Server.UrlDecode(context.Request["msg"].ToString());

            string enterid = System.Configuration.ConfigurationManager.AppSettings["enterid"];
            string logname = context.Request["logname"].ToString();

            // Only CRLF pairs become the escaped text "&lt;br&gt;"; a bare "\n" is left as is.
            msg = msg.Replace("\r\n", "&lt;br&gt;");
            // Font spec in the form name|size|colour.
            string fontcss = "宋体|14|#0000FF";
            string username = "";

            //通过logname找到username
            DataSet ds = CommonMethod.ExecuteDataSetnew("select name from tbl_user where logname=@logname",
                        new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = logname ?? "" });
            // If no user matches logname, username stays "" and the message is still stored.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                username = ds.Tables[0].Rows[0]["name"].ToString();
            }
            ds.Dispose();

            // Holding this lock makes finding, removing and re-adding the visitor record one
            // atomic step.
            lock (AdminPage.wbvi)
            {
                // Visitors are matched on Vistorid2, while messages below are matched on Vistorid;
                // both are compared with the same request value.
                List<web_vistor> visitRecord = AdminPage.wbvi.FindAll(delegate (web_vistor s)
                {
                    return s.Vistorid2 == vistorid;
                });

                string sessionid = "";

                // With no visitor record, SessionID stays empty but the message is still added.
                if (visitRecord.Count > 0)
                {
                    sessionid = visitRecord[0].SessionID.ToString();
                }
                ChatMessage chatmsg = new ChatMessage();
                lock (AdminPage.chatmsg)
                {
                    // Id is the visitor's existing message count plus one, so 3 earlier messages
                    // give Id 4. Counting and adding happen under the same lock, so two sends
                    // through here cannot get the same number.
                    chatmsg.Id = AdminPage.chatmsg.FindAll(delegate(ChatMessage s)
                    {
                        return s.Vistorid == vistorid;
                    }).Count + 1;
                    // A non-numeric enterid throws FormatException; a missing one converts to 0.
                    chatmsg.EnterID = Convert.ToInt32(enterid);
                    chatmsg.SessionID = sessionid.ToString();
                    chatmsg.Userid = username;
                    chatmsg.Vistorid = vistorid;
                    chatmsg.MsgType = 0;
                    chatmsg.Content = msg;
                    chatmsg.Fontcss = fontcss;
                    chatmsg.RecordState = 0;
                    // Both timestamps use the server's current culture format.
                    chatmsg.Chattime = DateTime.Now.ToString();

                    chatmsg.LogDate = DateTime.Now.ToShortDateString();
                    AdminPage.chatmsg.Add(chatmsg);
                }
                if (visitRecord.Count > 0)
                {
                    // Removing and re-adding moves the record to the end of the list. Num counts
                    // agent messages and TempMsg is cleared.
                    AdminPage.wbvi.Remove(visitRecord[0]);
                    visitRecord[0].Num = visitRecord[0].Num + 1;
                    visitRecord[0].TempMsg = "";
                    AdminPage.wbvi.Add(visitRecord[0]);
                }
            }
            return "ok";
        }
        /// <summary>
        /// 请求接入/协助
        /// </summary>
        public string sendplease(HttpContext context)
        {

            // Same required parameters as sendonlinemsg, plus yqtype, which must also be present.
            string vistorid = context.Request["vistorid"].ToString();
            string msg = context.Server.UrlDecode(context.Request["msg"].ToString());
            msg = msg.Replace("\r\n", "&lt;br&gt;");
            string yqtype = context.Request["yqtype"].ToString();
            string logname = context.Request["logname"].ToString();

            string username = "";

            //通过logname找到username
            DataSet ds = CommonMethod.ExecuteDataSetnew("select name from tbl_user where logname=@logname",
                        new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = logname ?? "" });
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                username = ds.Tables[0].Rows[0]["name"].ToString();
            }
            ds.Dispose();


            lock (AdminPage.wbvi)
            {
                List<web_vistor> visitRecord = AdminPage.wbvi.FindAll(delegate (web_vistor s)
                {
                    return s.Vistorid2 == vistorid;
                });
                // An unknown visitor returns "" instead of "ok" and changes nothing.
                if (visitRecord.Count == 0)
                {
                    return "";
                }
                // yqtype "2" sets State 1 and Type 2. Any other value sets State 100 and Type 1.
                if (yqtype == "2")
                {
                    AdminPage.wbvi.Remove(visitRecord[0]);
                    visitRecord[0].State = 1;
                    visitRecord[0].Type = 2;
                    visitRecord[0].Userid = username;
                    visitRecord[0].content = msg;
                    AdminPage.wbvi.Add(visitRecord[0]);
                }
                else
                {
                    AdminPage.wbvi.Remove(visitRecord[0]);
                    visitRecord[0].State = 100;
                    visitRecord[0].Type = 1;
                    visitRecord[0].Userid = username;
                    visitRecord[0].content = msg;
                    AdminPage.wbvi.Add(visitRecord[0]);
                }
            }
            return "ok";
        }


        /// <summary>
        /// False, so ASP.NET creates a new handler for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
