/*
 * Returns chat data held in the static lists AdminPage.chatmsg, AdminPage.evaluat and
 * AdminPage.wbvi as text, with the "type" request value choosing which data to return. Type 1
 * returns either two counts or one visitor's messages, type 0 returns every wbvi entry sorted
 * newest first, and type 2 returns one visitor's evaluat entries. Records are written as an array
 * of objects whose keys and strings use single quotes, with the strings escaped by
 * JavaScriptStringEncode, so the output is JavaScript-literal style rather than strict JSON. Each
 * branch that writes data ends the response right away; when nothing matches, nothing is written
 * and the body is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace BRAVONOR
{
	/// <summary>
	/// viewmsg 的摘要说明
	/// </summary>
	[WebService(Namespace = "http://tempuri.org/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	public class viewmsg : IHttpHandler {
	
		/// <summary>
		/// Request["type"] is looked up across the query string, form, cookies and server
		/// variables, so any of these can supply it.
		/// </summary>
		public void ProcessRequest (HttpContext context) {
			context.Response.ContentType = "text/plain";
			if(context.Request["type"]=="" ||context.Request["type"]==null) 
			{ 
			    context.Response.Write("類型不能為空"); 
			    // Response.End stops request processing here; for a missing or empty type, the
			    // error text is the whole reply.
			    context.Response.End();
			}
			else
			{
			    if (context.Request["type"].ToString() == "1")//人工消息和访客记录
			    {
			        // With no vistorid, only the two list sizes are returned, e.g. 3 messages and
			        // 2 evaluations give "消息计数:3访客记录:2".
			        if (context.Request["vistorid"] == "" || context.Request["vistorid"] == null){ context.Response.Write("消息计数:" + AdminPage.chatmsg.Count.ToString() + "访客记录:" + AdminPage.evaluat.Count.ToString()); context.Response.End(); }
			        else
			        {
			            System.Text.StringBuilder sb = new System.Text.StringBuilder();
			            // Messages are selected by exact, case-sensitive string equality on
			            // Vistorid.
			            List<ChatMessage> n = AdminPage.chatmsg.FindAll(delegate(ChatMessage a) { return a.Vistorid == context.Request["vistorid"].ToString(); });
			            // With no matching message nothing is written; the later type checks fail
			            // for "1", so the response ends empty.
			            if (n.Count > 0)
			            {
			                sb.Append("[");
			                for (int i = 0; i <= n.Count - 1; i++)
			                {
			                    // AppendLine puts a newline after each object's Id field. The
			                    // ternary at the end adds a comma only between objects, so two
			                    // messages give "[{...},{...}]".
			                    sb.AppendLine("{'Id':" + n[i].Id.ToString() + ",");
			                    sb.Append("'EnterID':" + n[i].EnterID.ToString() + ",");
			                    sb.Append("'SessionID':" + n[i].SessionID.ToString() + ",");
			                    sb.Append("'Userid':'" + HttpUtility.JavaScriptStringEncode(n[i].Userid) + "',");
			                    sb.Append("'Content':'" + HttpUtility.JavaScriptStringEncode(n[i].Content) + "',");
			                    sb.Append("'Vistorid':'" + HttpUtility.JavaScriptStringEncode(n[i].Vistorid) + "',");
			                    sb.Append("'Chattime':'" + HttpUtility.JavaScriptStringEncode(n[i].Chattime) + "',");
			                    // MsgType and RecordState are emitted as quoted strings, while Id,
			                    // EnterID and SessionID are bare numbers.
			                    sb.Append("'MsgType':'" + n[i].MsgType.ToString() + "',");
			                    sb.Append("'RecordState':'" + n[i].RecordState.ToString() + "'");
			                    sb.Append(i < n.Count - 1 ? "}," : "}");
			                }
			                sb.AppendLine("]");
			                context.Response.Write(sb.ToString());
			                context.Response.End();
			            }
			        }
			    }
			    if (context.Request["type"].ToString() == "0")//访客
			    {
			        // Comparing b to a sorts in descending FirstVistorTime order, so the most
			        // recent visitor comes first. The sort here and the loop below each hold the
			        // lock on the list object itself.
			        lock (AdminPage.wbvi)
			        AdminPage.wbvi.Sort((a, b) => { return b.FirstVistorTime.CompareTo(a.FirstVistorTime); });
			        if (AdminPage.wbvi.Count > 0)
			        {
			            System.Text.StringBuilder sb = new System.Text.StringBuilder();
			            sb.Append("[");
			            // The lock spans the whole loop, so Count and the indexed reads stay
			            // consistent with any other code that locks the same list.
			            lock (AdminPage.wbvi)
			            for (int i = 0; i <= AdminPage.wbvi.Count - 1; i++)
			            {
			                // The two branches differ only in the closing text: every entry but
			                // the last ends with "}," and the last ends with "}".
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
			            context.Response.End();
			        }

			    }
			    if (context.Request["type"].ToString() == "2")//评价计数
			    {
			        // Evaluations are matched by exact Vistorid equality, and each one is reduced
			        // to Id, EnterID and SessionID.
			        List<tbl_evaluat> lt = AdminPage.evaluat.FindAll(delegate(tbl_evaluat a) { return a.Vistorid == context.Request["vistorid"].ToString(); });
			        if (lt.Count > 0)
			        {
			            System.Text.StringBuilder sb = new System.Text.StringBuilder();
			            sb.Append("[");
			            for (int i = 0; i <= lt.Count - 1; i++)
			            {
			                sb.AppendLine("{'Id':" + lt[i].Id.ToString() + ",");
			                sb.Append("'EnterID':" + lt[i].EnterID.ToString() + ",");
			                sb.Append("'SessionID':" + lt[i].SessionID.ToString());
			                sb.Append(i < lt.Count - 1 ? "}," : "}");
			            }
			            sb.AppendLine("]");
			            context.Response.Write(sb.ToString());
			            context.Response.End();
			        }
			    }
			}
		}

		/// <summary>
		/// Returning false makes ASP.NET create a new handler instance for each request instead of
		/// reusing one.
		/// </summary>
		public bool IsReusable {
			get {
				return false;
			}
		}
	}
}
