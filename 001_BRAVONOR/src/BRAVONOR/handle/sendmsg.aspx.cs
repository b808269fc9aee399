/*
 * Handles chat requests as plain text, choosing by the type parameter between posting a message
 * into the shared in-memory chat list and writing an invitation onto a visitor record. Both paths
 * first look up the operator's display name in tbl_user by the logname parameter. They then lock
 * AdminPage.wbvi, the shared visitor list, before touching it. The message path also takes a lock
 * on AdminPage.chatmsg inside that lock, so in this handler the two locks are taken in that order.
 * A changed visitor record is removed and added back, which moves it to the end of the list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Configuration;
using MySql.Data.MySqlClient;

namespace BRAVONOR.handle
{
    [System.Web.Services.WebServiceBinding(ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1)]
    [System.Web.Services.WebService(Namespace = "http://tempuri.org/")]
    public class sendmsg : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // A missing or empty type writes nothing, which leaves an empty text/plain body; an
            // unknown value also falls through to an empty response.
            if (context.Request["type"] != "" && context.Request["type"] != null)
            {
                string type = context.Request["type"].ToString();
                switch (type)
                {
                    case "0":
                        context.Response.Write(sendonlinemsg(context));
                        break;
                    case "1":
                        context.Response.Write(sendplease(context));
                        break;
                    default:
                        break;
                }
            }
        }

        public string sendonlinemsg(HttpContext context)
        {
            // The vistorid, msg and logname parameters are read with ToString, so a request that
            // lacks any of them throws; msg is URL-decoded before use, and line breaks in it
            // become an escaped br tag.
            string vistorid = context.Request["vistorid"].ToString();
            string content = context.Server.UrlDecode(context.Request["msg"].ToString());
            string enterid = ConfigurationSettings.AppSettings["enterid"];
            string username = context.Request["logname"].ToString();
            //替换转义字符
            content = content.Replace("\r\n", "&lt;br&gt;");
            // A fixed font descriptor is stored with every message as Fontcss: the face, size and
            // colour, separated by pipes.
            string style = "宋体|14|#0000FF";
            //从数据库获取名字
            string name = "";
            string sql = "select name from tbl_user where logname=@logname";
            // The query is parameterized; if no user matches, name stays empty and the message is
            // still stored.
            System.Data.DataSet ds = CommonMethod.ExecuteDataSetnew(sql, new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = username });
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                name = ds.Tables[0].Rows[0]["name"].ToString();
            }
            ds.Dispose();
            //从ip列表取出包含此访客的ip对象，通过相应的sessionid加消息到此list
            lock (AdminPage.wbvi)
            {
                // Only the first matching visitor is used. With no match, the message gets an
                // empty SessionID and no visitor counter is changed.
                List<web_vistor> visitRecord = AdminPage.wbvi.FindAll(a => a.Vistorid2 == vistorid);
                string sessionid = "";
                if (visitRecord.Count > 0)
                {
                    sessionid = visitRecord[0].SessionID.ToString();
                }

                ChatMessage chatmsg = new ChatMessage();
                lock (AdminPage.chatmsg)
                {
                    // Id is one more than the number of messages already held for this visitor;
                    // for example, three stored messages give Id 4. The count is taken under the
                    // chatmsg lock.
                    chatmsg.Id = AdminPage.chatmsg.FindAll(a => a.Vistorid == vistorid).Count + 1;
                    // Convert.ToInt32 turns a missing enterid setting into 0 and throws
                    // FormatException for a non-numeric one.
                    chatmsg.EnterID = Convert.ToInt32(enterid);
                    chatmsg.SessionID = sessionid.ToString();
                    chatmsg.Userid = name; //无用字段
                    chatmsg.Vistorid = vistorid; //无用字段
                    chatmsg.MsgType = 0; //0是提示，1是访客
                    chatmsg.Content = content;
                    chatmsg.Fontcss = style;
                    chatmsg.RecordState = 0;
                    chatmsg.Chattime = DateTime.Now.ToString();
                    chatmsg.LogDate = DateTime.Now.ToShortDateString();
                    AdminPage.chatmsg.Add(chatmsg);
                }
                // Increments Num and clears TempMsg on the visitor record; the remove-then-add
                // moves the record to the end of wbvi.
                if (visitRecord.Count > 0)
                {
                    AdminPage.wbvi.Remove(visitRecord[0]);
                    visitRecord[0].Num = visitRecord[0].Num + 1;
                    visitRecord[0].TempMsg = "";
                    AdminPage.wbvi.Add(visitRecord[0]);
                }
            }
            // Returns ok whether or not a visitor record was found.
            return "ok";
        }


        public string sendplease(HttpContext context)
        {
            string vistorid = context.Request["vistorid"].ToString();
            string content = context.Server.UrlDecode(context.Request["msg"].ToString());
            //替换转义字符
            content = content.Replace("\r\n", "&lt;br&gt;");
            // yqtype picks between the two branches below: 2 takes the first branch, and every
            // other value, including 0 and 1, takes the second.
            string yqtype = context.Request["yqtype"].ToString();
            //判断发送类型0邀请聊天，1安排服务，邀请提示（聊天界面），2回复邀请提示（消息框）

            string username = context.Request["logname"].ToString();
            //从数据库获取名字
            string name = "";
            string sql = "select name from tbl_user where logname=@logname";
            System.Data.DataSet ds = CommonMethod.ExecuteDataSetnew(sql, new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = username });
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                name = ds.Tables[0].Rows[0]["name"].ToString();
            }
            ds.Dispose();

            //发送请求（2邀请，1安排服务），写入邀请信息到访客属性
            lock (AdminPage.wbvi)
            {
                List<web_vistor> visitRecord = AdminPage.wbvi.FindAll(a => a.Vistorid2 == vistorid);
                // For an unknown visitor the response is empty and nothing changes; returning from
                // inside the lock block still releases the lock.
                if (visitRecord.Count == 0)
                {
                    return "";
                }
                // Sets State 1 and Type 2, and records the operator name and content on the
                // visitor.
                if (yqtype == "2")
                {
                    AdminPage.wbvi.Remove(visitRecord[0]);
                    visitRecord[0].State = 1;
                    visitRecord[0].Type = 2;
                    visitRecord[0].Userid = name;
                    visitRecord[0].content = content;
                    AdminPage.wbvi.Add(visitRecord[0]);
                }
                else
                {
                    // Makes the same update with State 100 and Type 1; as above, the
                    // remove-then-add moves the record to the end of wbvi.
                    AdminPage.wbvi.Remove(visitRecord[0]);
                    visitRecord[0].State = 100;
                    visitRecord[0].Type = 1;
                    visitRecord[0].Userid = name;
                    visitRecord[0].content = content;
                    AdminPage.wbvi.Add(visitRecord[0]);
                }
            }
            return "ok";

        }
        /// <summary>
        /// false makes ASP.NET create a new handler instance for each request instead of reusing
        /// this one.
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
