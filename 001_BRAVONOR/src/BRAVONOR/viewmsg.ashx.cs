/*
 * Answers polling requests chosen by the type parameter, reading in-memory lists held as static
 * members of AdminPage: chatmsg, evaluat and wbvi. It writes their entries as hand-built text in
 * JSON-like form. Type 1 gives either both list counts or one visitor's chat messages, type 0
 * gives every web visitor newest first, and type 2 gives one visitor's rating records. Any other
 * type value, or a filter that matches nothing, leaves the text/plain response empty.
 */
using System;
using System.Data.Odbc;
using System.Text;
using System.Web;
using System.Web.Services;

namespace BRAVONOR
{
    /// <summary>
    /// viewmsg 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class viewmsg : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // Both a missing and an empty type parameter are rejected with a plain-text message,
            // and the handler returns before any branch runs.
            if (context.Request["type"] == "" || context.Request["type"] == null)
            {
                context.Response.Write("類型不能為空");
                context.Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }
            // There are no else links between the type branches, so each later check is still
            // evaluated, but only one can match a given value.
            if (context.Request["type"].ToString() == "1")
            {
                if (context.Request["vistorid"] == "" || context.Request["vistorid"] == null)
                {
                    // Without a vistorid, only the sizes of the chat message list and the rating
                    // list are reported, as plain labelled text.
                    context.Response.Write("消息计数:" + AdminPage.chatmsg.Count.ToString() + "访客记录:"
                       + AdminPage.evaluat.Count.ToString());
                    context.Response.Flush();
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                }
                else
                {
                    System.Text.StringBuilder sb = new StringBuilder();
                    // FindAll builds a new list of the messages whose Vistorid equals the request
                    // value exactly. The loop then reads this snapshot rather than the shared
                    // list.
                    System.Collections.Generic.List<ChatMessage> messages = AdminPage.chatmsg.FindAll(a =>
                     a.Vistorid == context.Request["vistorid"].ToString());
                    if (messages.Count > 0)
                    {
                        sb.Append("[");
                        for (int i = 0; i <= messages.Count - 1; i++)
                        {
                            // Keys and string values are wrapped in single quotes and numbers are
                            // written bare. Strings go through JavaScriptStringEncode so quotes or
                            // backslashes in a value cannot break out of its quotes.
                            sb.AppendLine("{'Id':" + messages[i].Id.ToString() + ",");
                            sb.Append("'EnterID':" + messages[i].EnterID.ToString() + ",");
                            sb.Append("'SessionID':" + messages[i].SessionID.ToString() + ",");
                            sb.Append("'Userid':'" + HttpUtility.JavaScriptStringEncode(messages[i].Userid) + "',");
                            sb.Append("'Content':'" + HttpUtility.JavaScriptStringEncode(messages[i].Content) + "',");
                            sb.Append("'Vistorid':'" + HttpUtility.JavaScriptStringEncode(messages[i].Vistorid) + "',");
                            sb.Append("'Chattime':'" + HttpUtility.JavaScriptStringEncode(messages[i].Chattime) + "',");
                            // MsgType and RecordState are written as quoted strings whatever their
                            // underlying type.
                            sb.Append("'MsgType':'" + messages[i].MsgType.ToString() + "',");
                            sb.Append("'RecordState':'" + messages[i].RecordState.ToString() + "'");
                            // A comma follows every object but the last, so two messages give
                            // [{...},{...}] with no trailing comma.
                            sb.Append(i < messages.Count - 1 ? "}," : "}");
                        }
                        sb.AppendLine("]");
                        context.Response.Write(sb.ToString());
                        context.Response.Flush();
                        HttpContext.Current.ApplicationInstance.CompleteRequest();
                    }
                }
            }
            if (context.Request["type"].ToString() == "0")
            {
                // Only the sort runs under this lock. Comparing b to a puts later FirstVistorTime
                // first; for example, a visitor first seen at 10:00 comes before one seen at 9:00.
                lock (AdminPage.wbvi)
                AdminPage.wbvi.Sort((a, b) => b.FirstVistorTime.CompareTo(a.FirstVistorTime));
                if (AdminPage.wbvi.Count > 0)
                {
                    System.Text.StringBuilder sb = new StringBuilder();
                    sb.Append("[");
                    // This lock holds for the whole loop, so other code locking the same list
                    // waits until all entries have been written.
                    lock (AdminPage.wbvi)
                    for (int i = 0; i <= AdminPage.wbvi.Count - 1; i++)
                    {
                        // The two branches write the same fields and differ only in the closing
                        // text: "}," between entries and "}" after the last.
                        if (i < AdminPage.wbvi.Count - 1)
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
                            sb.Append("'HeartTime':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].HeartTime) + "'");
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
                            sb.Append("'HeartTime':'" + HttpUtility.JavaScriptStringEncode(AdminPage.wbvi[i].HeartTime) + "'");
                            sb.Append("}");
                        }
                    }
                    sb.AppendLine("]");
                    context.Response.Write(sb.ToString());
                    context.Response.Flush();
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                }
            }
            if (context.Request["type"].ToString() == "2")
            {
                // Rating records are matched on Vistorid exactly as chat messages are, but only
                // Id, EnterID and SessionID are written for each.
                System.Collections.Generic.List<tbl_evaluat> ratings = AdminPage.evaluat.FindAll(a =>
                    a.Vistorid == context.Request["vistorid"].ToString());
                if (ratings.Count > 0)
                {
                    System.Text.StringBuilder sb = new StringBuilder();
                    sb.Append("[");
                    for (int i = 0; i <= ratings.Count - 1; i++)
                    {
                        sb.AppendLine("{'Id':" + ratings[i].Id.ToString() + ",");
                        sb.Append("'EnterID':" + ratings[i].EnterID.ToString() + ",");
                        sb.Append("'SessionID':" + ratings[i].SessionID.ToString());
                        sb.Append(i < ratings.Count - 1 ? "}," : "}");
                    }
                    sb.AppendLine("]");
                    context.Response.Write(sb.ToString());
                    context.Response.Flush();
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                }
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request instead of
        /// pooling one.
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
