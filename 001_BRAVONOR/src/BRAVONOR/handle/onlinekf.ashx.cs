/*
 * Answers the polling request of a logged-in operator with two arrays of text. First it stamps the
 * operator's row in tbl_user with the current time. Then, while holding a lock on the shared
 * visitor list AdminPage.wbvi, it sorts that list and serialises each visitor with two counts: how
 * many AdminPage.locus entries belong to the visitor, and how many messages are unread. A backtick
 * line follows, then every AdminPage.chatmsg message addressed to the decoded userid. Keys and
 * strings are in single quotes, so the client must read the body as JavaScript literal text, not
 * strict JSON.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Data.SQLite;
using System.Text;
using System.Web.Configuration;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Management;
using System.ServiceModel;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;
namespace BRAVONOR.handle
{
    /// <summary>
    /// onlinekf 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class onlinekf : IHttpHandler
    {

        /// <summary>
        ///回发文字内容
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
            // The body is written as plain text, and the client splits it at the backtick line
            // before it parses either array.
            context.Response.ContentType = "text/plain";

            string logname = "";
            // If the logname parameter is missing, QueryString returns null and ToString throws,
            // so the request fails before the database update runs.
            logname = context.Request.QueryString["logname"].ToString();
            // The decoded userid is compared with ChatMessage.Userid further down, so it must
            // match the stored form exactly.
            string userid = System.Web.HttpContext.Current.Server.UrlDecode(context.Request.QueryString["userid"].ToString());

            //修改当前的操作人员的操作时间
            string userupdatesql = "update tbl_user set updatetime=now() where logname=@logname";
            // The query is parameterised. It runs before the visitor-list check, so the operator's
            // updatetime is refreshed even when nothing is written back.
            MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, userupdatesql, new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = logname });

            // Sort reorders the shared list in place. Holding this lock keeps other code that
            // locks the same list object from running while the list is sorted and read.
            lock (AdminPage.wbvi)
            if (AdminPage.wbvi != null && AdminPage.wbvi.Count > 0)
            {
                // The arguments are swapped (b compared with a), which gives descending order. A
                // visitor first seen at 10:05 comes before one first seen at 10:00.
                AdminPage.wbvi.Sort((web_vistor a, web_vistor b) => b.FirstVistorTime.CompareTo(a.FirstVistorTime));
                StringBuilder sb = new StringBuilder();
                sb.Append("[");
                // The two branches write identical fields and differ only in the closing text.
                // With three visitors, i=0 and i=1 end in "}," and i=2 ends in "}", so the array
                // has no trailing comma.
                for (int i = 0; i <= AdminPage.wbvi.Count - 1; i++)
                {
                    if (i < AdminPage.wbvi.Count - 1)
                    {
                        // Numeric fields are written unquoted. String fields pass through
                        // JavaScriptStringEncode, which escapes quotes and backslashes so a value
                        // cannot end its single-quoted literal early.
                        sb.AppendLine("{'Id':" + AdminPage.wbvi[i].Id.ToString() + ",");
                        sb.Append("'EnterID':" + AdminPage.wbvi[i].EnterID.ToString() + ",");
                        sb.Append("'SessionID':" + AdminPage.wbvi[i].SessionID.ToString() + ",");
                        sb.Append("'Num':" + AdminPage.wbvi[i].Num.ToString() + ",");
                        sb.Append("'WebNum':" + AdminPage.wbvi[i].WebNum.ToString() + ",");
                        sb.Append("'lastusername':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].lastusername) + "',");
                        sb.Append("'Vistorid':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Vistorid) + "',");
                        sb.Append("'Vistorid2':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Vistorid2) + "',");
                        sb.Append("'Name':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Name) + "',");
                        sb.Append("'Srcurl':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Srcurl) + "',");
                        sb.Append("'Keyword':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Keyword) + "',");
                        sb.Append("'Userid':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Userid) + "',");
                        sb.Append("'Time':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Time) + "',");
                        sb.Append("'IP':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].IP) + "',");
                        sb.Append("'VistorCity':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].VistorCity) + "',");
                        sb.Append("'State':'" + AdminPage.wbvi[i].State + "',");
                        sb.Append("'HeartTime':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].HeartTime) + "',");
                        sb.Append("'operator':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].os) + "',");
                        // A visitor is linked to its locus entries through Vistorid2, not
                        // Vistorid. Each visitor triggers a full scan of AdminPage.locus.
                        sb.Append("'vistorpage':'" + AdminPage.locus.FindAll((TBL_locus a) => a.Vistorid == AdminPage.wbvi[i].Vistorid2).Count + "',");
                        // Counts messages for this operator (userid) that have RecordState 0 and
                        // belong to this visitor's Vistorid2.
                        sb.Append("'unreadcount':'" + AdminPage.chatmsg.FindAll((ChatMessage a) => a.Userid == userid && a.RecordState == 0 && a.Vistorid == AdminPage.wbvi[i].Vistorid2).Count.ToString() + "'");
                        sb.Append("},");
                    }
                    else
                    {
                        sb.AppendLine("{'Id':" + AdminPage.wbvi[i].Id.ToString() + ",");
                        sb.Append("'EnterID':" + AdminPage.wbvi[i].EnterID.ToString() + ",");
                        sb.Append("'SessionID':" + AdminPage.wbvi[i].SessionID.ToString() + ",");
                        sb.Append("'Num':" + AdminPage.wbvi[i].Num.ToString() + ",");
                        sb.Append("'WebNum':" + AdminPage.wbvi[i].WebNum.ToString() + ",");
                        sb.Append("'lastusername':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].lastusername) + "',");
                        sb.Append("'Vistorid':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Vistorid) + "',");
                        sb.Append("'Vistorid2':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Vistorid2) + "',");
                        sb.Append("'Name':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Name) + "',");
                        sb.Append("'Srcurl':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Srcurl) + "',");
                        sb.Append("'Keyword':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Keyword) + "',");
                        sb.Append("'Userid':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Userid) + "',");
                        sb.Append("'Time':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].Time) + "',");
                        sb.Append("'IP':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].IP) + "',");
                        sb.Append("'VistorCity':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].VistorCity) + "',");
                        sb.Append("'State':'" + AdminPage.wbvi[i].State + "',");
                        sb.Append("'HeartTime':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].HeartTime) + "',");
                        sb.Append("'operator':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].os) + "',");
                        sb.Append("'vistorpage':'" + AdminPage.locus.FindAll((TBL_locus a) => a.Vistorid == AdminPage.wbvi[i].Vistorid2).Count + "',");
                        sb.Append("'unreadcount':'" + AdminPage.chatmsg.FindAll((ChatMessage a) => a.Userid == userid && a.RecordState == 0 && a.Vistorid == AdminPage.wbvi[i].Vistorid2).Count.ToString() + "'");
                        sb.Append("}");
                    }
                }
                // Closes the visitor array, writes the backtick separator on its own line, and
                // opens the message array.
                sb.AppendLine("]");
                sb.AppendLine("`");
                sb.Append("[");
                // FindAll returns an empty list rather than null. With no messages the second
                // array is just "[]".
                List<ChatMessage> record = AdminPage.chatmsg.FindAll((ChatMessage a) => (a.Userid == userid));

                if(record != null && record.Count > 0)
                {
                    for(int i = 0; i <= record.Count - 1; i++)
                    {
                sb.AppendLine("{'Id':" + record[i].Id + ",");
                sb.Append("'content':'" + HttpUtility.JavaScriptStringEncode(record[i].Content) + "',");
                sb.Append("'userid':'" + HttpUtility.JavaScriptStringEncode(record[i].Userid) + "',");
                sb.Append("'fontcss':'" + HttpUtility.JavaScriptStringEncode(record[i].Fontcss) + "',");
                sb.Append("'vistorid':'" + HttpUtility.JavaScriptStringEncode(record[i].Vistorid) + "',");
                sb.Append("'sessionid':'" + HttpUtility.JavaScriptStringEncode(record[i].SessionID) + "',");
                sb.Append("'msgtype':'" + record[i].MsgType.ToString() + "',");
                sb.Append("'recordstate':'" + record[i].RecordState + "',");
                sb.Append("'chattime':'" + HttpUtility.JavaScriptStringEncode(record[i].Chattime) + "',");
                // Every message carries the unread count for its visitor within this operator's
                // messages. If visitor A has three messages and two have RecordState 0, each of
                // A's three entries shows 2.
                sb.Append("'unreadcount':'" + record.FindAll((ChatMessage b) => (b.RecordState == 0 && b.Vistorid == record[i].Vistorid)).Count.ToString() + "'");
                // Same comma rule as the visitor loop: only the last message closes without a
                // trailing comma.
                if (i < record.Count - 1)
                {
                    sb.Append("},");
                }
                else
                {
                    sb.Append("}");
                }
                    }
                }

                sb.AppendLine("]");
                // The write happens only inside the non-empty branch. When there are no visitors,
                // the response body is empty even if messages exist.
                context.Response.Write(sb.ToString());

            }

        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for every request.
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
