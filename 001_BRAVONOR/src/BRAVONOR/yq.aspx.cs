/*
 * Answers a visitor's poll for a pending invitation with a JavaScript assignment to a. It first
 * replaces any null shared list in AdminPage with an empty one. Then, under the visitor-list lock,
 * it takes the first record for khid with a Type above 0, writes that type and its content, and
 * resets Type to 0 so the invitation is delivered only once. When nothing matches, or an error
 * occurs, it writes type 0 and empty content.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

namespace BRAVONOR
{
    /// <summary>
    /// yq 的摘要说明
    /// </summary>
    public partial class yq : System.Web.UI.Page
    {
        DataSet ds = null;
        public string khid = "";
        public string Condition = "";
        public string stype = "";
        public string yqcontent = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["khid"] != null)
            {
                khid = Request["khid"].ToString();
                Condition = "where type>0 and Vistorid2='" + khid + "'";
            }

            try
            {
                // Each shared list is recreated when it is null, so the lock and FindAll calls
                // below never receive null.
                if (AdminPage.wbvi == null)
                {
                    MyAccess.writeLogo("访客列表为空：", "NULL");
                    List<web_vistor> list = new List<web_vistor>();
                    AdminPage.wbvi = list;
                }
                if (AdminPage.chatmsg == null)
                {
                    MyAccess.writeLogo("聊天记录对象为空：", "NULL");
                    List<ChatMessage> list = new List<ChatMessage>();
                    AdminPage.chatmsg = list;
                }

                if (AdminPage.evaluat == null)
                {
                    MyAccess.writeLogo("聊天记录主明细为空：", "NULL");
                    List<tbl_evaluat> list = new List<tbl_evaluat>();
                    AdminPage.evaluat = list;
                }

                if (AdminPage.locus == null)
                {
                    MyAccess.writeLogo("访客轨迹为空：", "NULL");
                    List<TBL_locus> list= new List<TBL_locus>();
                    AdminPage.locus = list;
                }
                lock (AdminPage.wbvi)
                {
                    // A missing khid leaves it empty, so only records with an empty Vistorid2 can
                    // match.
                    List<web_vistor> invited = AdminPage.wbvi.FindAll(delegate(web_vistor vistor) { return vistor.Type > 0 && vistor.Vistorid2 == khid; });
                    if (invited.Count > 0)
                    {
                        stype = invited[0].Type.ToString();
                        // Type 2 sends the record's Userid, JavaScript-escaped. Any other positive
                        // type sends content, converted by CoderUtils.string2ASCII when it is not
                        // empty.
                        yqcontent = invited[0].Type == 2 ? HttpUtility.JavaScriptStringEncode(invited[0].Userid) : invited[0].content;
                        if (yqcontent != "" && invited[0].Type != 2)
                        {
                            yqcontent = CoderUtils.string2ASCII(yqcontent);
                        }
                        // Remove then Add moves the record to the end of wbvi with Type 0, so the
                        // next poll finds no invitation.
                        AdminPage.wbvi.Remove(invited[0]);
                        invited[0].Type = 0;
                        AdminPage.wbvi.Add(invited[0]);
                        // The values sit inside single-quoted script strings. For example, type 1
                        // gives {'name':'1'} followed by the converted content.
                        Response.Write("var a = {'project':[{'name':'" + stype + "'},{'name':'" + yqcontent + "'}]};");
                    }
                    else
                    {
                        Response.Write("var a = {'project':[{'name':'0'},{'name':''}]};");
                    }
                }
            }
            catch (Exception ex)
            {
                // When the stack trace mentions FindAll, the visitor list is replaced by a new
                // empty list, which drops every visitor record held in memory.
                if (ex.StackTrace.IndexOf("FindAll") > -1)
                {
                    List<web_vistor> list = new List<web_vistor>();
                    AdminPage.wbvi = list;
                }
                // This answer is identical to the no-invitation answer, so the client sees an
                // error the same way as an empty poll.
                Response.Write("var a = {'project':[{'name':'0'},{'name':''}]};");
                MyAccess.writeLogo("yq：", ex.StackTrace);
            }

        }

    }
}
