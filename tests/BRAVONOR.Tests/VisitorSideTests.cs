/*
 * Exercises the visitor-facing pages over HTTP: it seeds rows through Db, then checks the markup
 * and scripts the pages return, the rows they write, and the in-memory visitor list. Each run
 * appends the hex tick suffix Run to every logname and visitor id. It also picks a random base Com
 * and uses the ten companies after it, so runs sharing a database keep their rows apart. Agent and
 * Visitor create the fixtures. Record pulls one visitor's entry out of the agent poll. Yq reads
 * the invite poll script, whose empty answer is NoInvite.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace BRAVONOR.Tests
{
    /// <summary>
    /// The visitor side: page-view registration (sendacc), agent-list and call-back widgets (AOFAXKF,
    /// AOFAXKF1), invite popup (InviteBox), chat window (client_Chat), bottom ad bar (zdy_dbgg2),
    /// invite poll (yq) and the markup-only pages. Visitors are registered through sendacc.aspx; the
    /// in-memory visitor list is read back through handle/onlinekf.ashx.
    /// </summary>
    public class VisitorSideTests
    {
        /// <summary>
        /// Hex ticks of the start time; a tag such as "wa" becomes a logname unique to this run.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString("x");
        /// <summary>
        /// Next(90000) gives 0 to 89999, so Com is a multiple of ten from 300000 to 1199990; for
        /// example, 1234 gives 312340, and the tests use 312340 to 312349.
        /// </summary>
        static readonly int Com = 300000 + new Random().Next(90000) * 10;   // companies Com .. Com+9

        /// <summary>An agent of company enterid (logname tag+Run, name "N"+logname); returns its id.</summary>
        static int Agent(string tag, int enterid, int state, int dept = 0, int showstate = 0)
        {
            // The name is "N" plus the logname and the viewname is "V" plus the tag. The fixed
            // phone, mobile and qq values are the ones the chat window card shows later. The new
            // row id is returned.
            string logname = tag + Run;
            return Convert.ToInt32(Db.Scalar("insert into tbl_user(EnterID,logname,name,viewname,department,state,showstate,Telephone,Mobilephone,Email,msn,qq) " +
                "values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,'0755-1','13800000000','a@x.example','msn1','10001'); select last_insert_id()",
                enterid, logname, "N" + logname, "V" + tag, dept, state, showstate));
        }

        static string Visitor(string tag, int enterid)
        {
            // The response is ignored; only the registration it causes is used.
            string id = tag + Run;
            // Sends source URL, keyword, page and city, the details Record later shows.
            Web.GetBody("sendacc.aspx", "khid=" + id + "&comid=" + enterid + "&name=guest&srcurl=http%3A%2F%2Fs.example%2F&keyword=kw&webpage=http%3A%2F%2Fs.example%2F1&vistorcity=SZ");
            return id;
        }

        /// <summary>The record of a visitor in the agent poll (handle/onlinekf.ashx).</summary>
        static string Record(string id)
            => VisitorList.Record(Web.GetBody("handle/onlinekf.ashx", "logname=nobody&userid=nobody").Split('`')[0], id);

        /// <summary>
        /// The body is a short script assigning var a.
        /// </summary>
        static string Yq(string id) => Web.GetBody("yq.aspx", "khid=" + id);

        /// <summary>
        /// The poll answer when no invite is pending: name '0' and an empty second entry.
        /// </summary>
        const string NoInvite = "var a = {'project':[{'name':'0'},{'name':''}]};";

        [Fact]
        public void PageViewRegistersTheVisitorThenRefreshesIt()
        {
            string known = "sk" + Run;
            // A returning visitor exists only as a tbl_vistor row with 5 views and last agent kfA;
            // sendacc has never seen it.
            Db.Execute("insert into tbl_vistor(EnterID,Type,Vistorid,webnum,Weblastusername) values(@p0,1,@p1,5,'kfA')", Com, known);

            // First view of a new id: mode add and view count 0.
            string first = Web.GetBody("sendacc.aspx", "khid=sn" + Run + "&comid=" + Com + "&name=guest&webpage=http%3A%2F%2Fs.example%2F1");
            Assert.Contains("<p id=\"mode\">add</p>", first);
            Assert.Contains("<p id=\"webnum\">0</p>", first);
            // Same id again: mode edit, and the page shown is the latest one.
            string again = Web.GetBody("sendacc.aspx", "khid=sn" + Run + "&comid=" + Com + "&name=guest&srcurl=http%3A%2F%2Fs.example%2F&keyword=kw&webpage=http%3A%2F%2Fs.example%2F2&vistorcity=SZ");
            Assert.Contains("<p id=\"mode\">edit</p>", again);
            Assert.Contains("<p id=\"page\">http://s.example/2</p>", again);
            // For the seeded visitor, the view count and last agent come from its tbl_vistor row.
            string old = Web.GetBody("sendacc.aspx", "khid=" + known + "&comid=" + Com);
            Assert.Contains("<p id=\"webnum\">5</p>", old);
            Assert.Contains("<p id=\"lastkfname\">kfA</p>", old);

            // Userid '0' means no agent yet; vistorpage is '2' after the two views.
            string rec = Record("sn" + Run);
            Assert.Contains("'EnterID':" + Com + ",", rec);
            Assert.Contains("'Vistorid':'sn" + Run + "'", rec);
            Assert.Contains("'Name':'guest','Srcurl':'http://s.example/','Keyword':'kw','Userid':'0'", rec);
            Assert.Contains("'VistorCity':'SZ'", rec);
            Assert.Contains("'vistorpage':'2'", rec);
            // a later view that carries only the page keeps the details the earlier ones brought
            Web.GetBody("sendacc.aspx", "khid=sn" + Run + "&comid=" + Com + "&webpage=http%3A%2F%2Fs.example%2F3");
            rec = Record("sn" + Run);
            Assert.Contains("'Name':'guest','Srcurl':'http://s.example/','Keyword':'kw','Userid':'0'", rec);
            Assert.Contains("'VistorCity':'SZ'", rec);
            Assert.Contains("'WebNum':5,'lastusername':'kfA'", Record(known));

            // no visitor id: nothing is registered
            Assert.Contains("<p id=\"mode\"></p>", Web.GetBody("sendacc.aspx", "comid=" + Com));
        }

        /// <summary>
        /// Lists agents by department in the AOFAXKF widget, including a large department and the
        /// cases with no agent.
        /// </summary>
        [Fact]
        public void AgentListWidgetGroupsAgentsByDepartment()
        {
            // Each test uses its own offset from Com, so the widget lists only this test's agents.
            int c = Com + 1;
            // Department ids come from insertion order, and the widget orders departments by them.
            int d1 = Convert.ToInt32(Db.Scalar("insert into TBL_Dept(deptname) values('售前'); select last_insert_id()"));
            int d2 = Convert.ToInt32(Db.Scalar("insert into TBL_Dept(deptname) values('售后'); select last_insert_id()"));
            int on1 = Agent("wa", c, 1, d1), off1 = Agent("wb", c, 0, d1), off2 = Agent("wc", c, 0, d2);
            // An online agent with showstate 1 must not appear.
            int hidden = Agent("wd", c, 1, d1, showstate: 1);
            // This title image row is why the chat link below carries imgaddr=2.
            Db.Execute("insert into tbl_vistorui(enterid,titleimage) values(@p0,'img_2.gif')", c);
            Db.Execute("insert into TBL_kficon(EnterID,Onlineicon,Officon) values(@p0,'on.gif','')", c);

            // arg carries the logname in upper case and the page still finds the agent.
            string body = Web.GetBody("AOFAXKF.aspx", "arg=WA" + Run);
            Assert.Matches("var hostaddr = \"http://[^/\"]+/\";", body);
            Assert.Contains("client_Chat.aspx?khid=\" + khid + \"&comid=" + c + "&imgaddr=2&kfid=\" + kfid", body);
            Assert.Contains("src=\"http://web.kfchat.example/img/" + c + "/on.gif\"", body);
            Assert.Contains("function openwindow(", body);
            Assert.Contains("function hishow(", body);
            // online before offline within a department; departments in their order; hidden agents left out
            int a = body.IndexOf("openwindow(" + on1 + ")"), b = body.IndexOf("openwindow(" + off1 + ")"), d = body.IndexOf("openwindow(" + off2 + ")");
            // a > 0 also proves the online agent was found; the order must be on1, then off1 (same
            // department), then off2.
            Assert.True(a > 0 && a < b && b < d, body);
            Assert.DoesNotContain("openwindow(" + hidden + ")", body);
            Assert.Contains("online.gif\\\" onclick='openwindow(" + on1 + ")", body);
            Assert.Contains("offline.gif\\\" onclick='openwindow(" + off2 + ")", body);
            // The department name appears in the form CoderUtils.string2ASCII produces, not as raw
            // text.
            Assert.Contains(CoderUtils.string2ASCII("售前"), body);
            Assert.Contains("hsdiv0", body);

            // more than 100 agents, in a department with an apostrophe: the whole list is built
            int d3 = Convert.ToInt32(Db.Scalar("insert into TBL_Dept(deptname) values('VIP''s'); select last_insert_id()"));
            // Inserts 101 offline agents into the department whose name holds an apostrophe
            // (doubled in the SQL literal) in one statement, using the seq_1_to_101 row source.
            Db.Execute("insert into tbl_user(EnterID,logname,viewname,department,state) select @p0, concat('wm', seq, @p1), 'm', @p2, 0 from seq_1_to_101", c, Run, d3);
            string many = Web.GetBody("AOFAXKF.aspx", "arg=WA" + Run);
            foreach (System.Data.DataRow r in Db.Rows("select id from tbl_user where EnterID=@p0 and department=@p1", c, d3).Rows)
                Assert.Contains("openwindow(" + r["id"] + ")", many);
            // The bottom logo comes after the list, so the page was written to the end.
            Assert.Contains("hz6d_bottom_logo", many);

            // an unknown or missing agent: company 0, no list, the offline icon
            foreach (string q in new[] { "arg=nobody" + Run, "" })
            {
                // An unknown logname and no arg both yield company 0, an empty list and the
                // default offline icon.
                string none = Web.GetBody("AOFAXKF.aspx", q);
                Assert.Contains("document.write(\"\");", none);
                Assert.Contains("&comid=0&imgaddr=0&", none);
                Assert.Contains("src=\"http://kf.kfchat.example/gif/officon.gif\"", none);
            }
        }

        [Fact]
        public void CallbackWidgetShowsThePhoneBoxOnlyInWorkingHours()
        {
            // "HH:mm" bounds cannot reach the last minute of the day
            while (DateTime.Now.Hour == 23 && DateTime.Now.Minute == 59) Thread.Sleep(1000);
            // The call-back widget shows the phone box only when an active setting covers the
            // current time.
            int c = Com + 2;
            Agent("cb", c, 1);
            // Clears every tbl_pagecallset row, not just this company's, then stores one active
            // setting whose morning and afternoon ranges cover every minute but the last.
            Db.Execute("delete from tbl_pagecallset; insert into tbl_pagecallset(isactive,day,today,amtime,amtotime,pmtime,pmtotime,day1,today1,amtime1,amtotime1,pmtime1,pmtotime1,framestyle) " +
                "values(1,0,6,'00:00','12:00','12:00','23:59',0,0,'','','','','fs1')");

            // The phone box, the call button and the framestyle value fs1 from the setting must
            // appear.
            string body = Web.GetBody("AOFAXKF1.aspx", "arg=cb" + Run);
            Assert.Matches("var hostaddr1 = \"http://[^/\"]+/\";", body);
            Assert.Contains("id=\\\"phonenumber\\\"", body);
            Assert.Contains("onclick=\\\"pagecall();\\\"", body);
            Assert.Contains("id=\\\"framestyle\\\" value=\\\"fs1\\\"", body);
            Assert.Contains("x.open(\"POST\", hostaddr1 + \"AutoDailTask.ashx\", true);", body);
            // The call request posts this company id to AutoDailTask.ashx.
            Assert.Contains("\"enterid=" + c + "&logname=\"", body);

            // a holiday covering now, or switched off: nothing
            Db.Execute("update tbl_pagecallset set holidayfrom=now() - interval 1 day, holidayto=now() + interval 1 day");
            Assert.Contains("document.write(\"\");", Web.GetBody("AOFAXKF1.aspx", "arg=cb" + Run));
            // With the holiday cleared, isactive=0 alone also empties it.
            Db.Execute("update tbl_pagecallset set holidayfrom=null, holidayto=null, isactive=0");
            Assert.Contains("document.write(\"\");", Web.GetBody("AOFAXKF1.aspx", "arg=cb" + Run));
        }

        [Fact]
        public void InvitePopupShowsStyleTitleAndOnlineFlag()
        {
            // c has an online agent and both an invite box row and a title image; quiet has only
            // an offline agent and a title image.
            int c = Com + 3, quiet = Com + 4;
            Agent("ia", c, 1);
            Agent("ib", quiet, 0);
            Db.Execute("insert into tbl_vistorui(enterid,titleimage) values(@p0,'img_11.gif'),(@p1,'img_1.gif')", c, quiet);
            // The title is stored through MyCode.gb2312_iso8859; the page shows it percent-encoded
            // in lower case.
            Db.Execute("insert into TBL_Invitebox(enterid,stylesrc,Title) values(@p0,'sreenshot_ivt_pink.gif',@p1)", c, MyCode.gb2312_iso8859("欢迎光临"));

            string body = Web.GetBody("InviteBox.aspx", "arg=ia" + Run);
            // The pink style gives the #FF6699 border.
            Assert.Contains("border:1px solid #FF6699", body);
            Assert.Contains(">" + Uri.EscapeDataString("欢迎光临").ToLowerInvariant() + "</span>", body);
            Assert.Contains("var allline = 1;", body);
            Assert.Contains("&comid=" + c + "&imgaddr=1\"", body);
            // Text after a comma in arg does not change which agent or company is found.
            Assert.Contains("&comid=" + c + "&imgaddr=1\"", Web.GetBody("InviteBox.aspx", "arg=ia" + Run + ",1"));   // the agent before ','
            Assert.Contains("function refusedwindow()", body);

            // Without a TBL_Invitebox row, the default border and title are used, and allline is 0
            // because the agent is offline.
            string plain = Web.GetBody("InviteBox.aspx", "arg=ib" + Run);
            Assert.Contains("border:1px solid #1f4a9c", plain);
            Assert.Contains(">示例客服网 邀请</span>", plain);
            Assert.Contains("var allline = 0;", plain);
            Assert.Contains("&comid=" + quiet + "&imgaddr=0\"", plain);
        }

        [Fact]
        public void RefusedInviteSetsTheVisitorsStateToThree()
        {
            // Shares company Com+5 with the invite poll test; the visitor tags differ.
            int c = Com + 5;
            Agent("ra", c, 1);
            string v = Visitor("rv", c), other = Visitor("rw", c);
            // Both visitors get an invite with yqtype=2, which puts their state at '1'.
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=2&vistorid=" + v + "&msg=hi&logname=ra" + Run));
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=2&vistorid=" + other + "&msg=hi&logname=ra" + Run));
            Assert.Contains("'State':'1'", Record(v));

            // s=3 on InviteBox sets state 3 for the visitor named in u only.
            Web.GetBody("InviteBox.aspx", "u=" + v + "&s=3");

            Assert.Contains("'State':'3'", Record(v));
            // After the refusal the poll has no invite to give.
            Assert.Equal(NoInvite, Yq(v));
            Assert.Contains("'State':'1'", Record(other));
        }

        [Fact]
        public void ChatWindowShowsAgentCardCompanyAndEachVisitorsOwnId()
        {
            // bare has no tbl_vistorad row and no agent.
            int c = Com + 6, bare = Com + 7;
            int kf = Agent("ca", c, 1);
            Db.Execute("insert into tbl_vistorad(EnterID,company) values(@p0,@p1)", c, MyCode.gb2312_iso8859("示例公司"));
            string v1 = Visitor("cv1", c), v2 = Visitor("cv2", c);

            // With imgaddr=3 the window uses the green image path and the #40A2A3 colour.
            string body = Web.GetBody("client_Chat.aspx", "khid=" + v1 + "&comid=" + c + "&imgaddr=3&kfid=" + kf);
            Assert.Contains("<span id=\"kh_gid\">" + v1 + "</span>", body);
            Assert.Contains("<title>示例公司</title>", body);
            Assert.Contains("<input type=\"hidden\" id=\"enterid\" value=\"" + c + "\" />", body);
            Assert.Contains("value=\"kf.renrovel.example/im/img/green\"", body);
            Assert.Contains("#40A2A3", body);
            // The card's Viewname shows the agent's name column (N...), not its viewname.
            Assert.Contains("<p id=\"Viewname\">Nca" + Run + "</p>", body);
            Assert.Contains("<p id=\"Mobilephone\">13800000000</p>", body);
            Assert.Contains("<p id=\"qq\">10001</p>", body);
            // Opening the window with kfid assigns that agent to the visitor's record.
            Assert.Contains("'Userid':'Nca" + Run + "'", Record(v1));
            // hidKfid must name an agent that is online, shown and active; the count checks that
            // one such row exists.
            string online = Regex.Match(body, "id=\"hidKfid\" type=\"hidden\" value=\"(\\d+)\"").Groups[1].Value;
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("select count(*) from tbl_user where id=@p0 and state=1 and showstate=0 and activestate=0", online)));
            foreach (string ctl in new[] { "form1", "res_leaveword", "tel", "email", "content", "UserName", "mailto", "msn", "company", "ly_result", "ltswd", "card_content" })
                Assert.Contains("id=\"" + ctl + "\"", body);

            // With no company row and no kfid: the default title, the #6f90ca colour, and no agent
            // on the record.
            string second = Web.GetBody("client_Chat.aspx", "khid=" + v2 + "&comid=" + bare + "&imgaddr=0");
            Assert.Contains("<span id=\"kh_gid\">" + v2 + "</span>", second);
            Assert.Contains("<title>示例科技-RENROVEL</title>", second);
            Assert.Contains("value=\"" + bare + "\"", second);
            Assert.Contains("#6f90ca", second);
            Assert.Contains("'Userid':'0'", Record(v2));
        }

        [Fact]
        public void BottomAdBarHasBothLayoutsAndTheFixedRows()
        {
            // rows has two type-0 ads stored out of sequence order plus one of another adtype;
            // scroll has one ad with dbgtype 1.
            int rows = Com + 8, scroll = Com + 9;
            Db.Execute("insert into tbl_vistorbottomad(enterid,content,adlinkurl,dbgtype,adtype,sequence) values" +
                "(@p0,'second & last','http://a.example/2',0,0,2),(@p0,'first','http://a.example/1',0,0,1),(@p0,'other type','http://a.example/3',0,1,0)," +
                "(@p1,'moving','http://a.example/4',1,0,1)", rows, scroll);

            string body = Web.GetBody("zdy_dbgg2.aspx", "comid=" + rows);
            // first (sequence 1) must come before second (sequence 2), though inserted after it;
            // "&" is written as "&amp;".
            int a = body.IndexOf("<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"http://a.example/1\" target=\"_blank\">first</a>");
            int b = body.IndexOf("<a href=\"http://a.example/2\" target=\"_blank\">second &amp; last</a>");
            Assert.True(a > 0 && a < b, body);
            // Ads of adtype 1 are left out.
            Assert.DoesNotContain("other type", body);
            Assert.Contains("<table id=\"scroll\"", body);
            Assert.Contains("new Marquee(\"scroll\", 1, 1, 5000, 25, 80, 5000, 5000, 25);", body);
            Assert.Contains("function Marquee(", body);

            // dbgtype 1 gives the adv_list layout without the Marquee call.
            string marquee = Web.GetBody("zdy_dbgg2.aspx", "comid=" + scroll);
            Assert.Contains("id=\"adv_list\"", marquee);
            Assert.Contains("<a href=\"http://a.example/4\" target=\"_blank\">moving</a>", marquee);
            Assert.DoesNotContain("new Marquee(", marquee);

            // Com+3 has no ad rows, so the fixed default bar is shown: three rows with the
            // marquee.
            string none = Web.GetBody("zdy_dbgg2.aspx", "comid=" + (Com + 3));
            Assert.Contains("http://www.vendor-fax.example/chanpin/serverys.asp", none);
            Assert.Equal(3, Regex.Matches(none, "<tr><td>").Count);
            Assert.Contains("new Marquee(\"scroll\"", none);
        }

        [Fact]
        public void InvitePollAnswersAnAgentsInviteOnce()
        {
            // Shares company Com+5 with the refused-invite test; the visitor tags differ.
            int c = Com + 5;
            Agent("pa", c, 1);
            string v = Visitor("pv", c);
            Assert.Equal(NoInvite, Yq(v));

            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=2&vistorid=" + v + "&msg=hi&logname=pa" + Run));
            // A yqtype=2 invite is answered once, with '2' and the agent's name; the next poll is
            // empty again.
            Assert.Equal("var a = {'project':[{'name':'2'},{'name':'Npa" + Run + "'}]};", Yq(v));
            Assert.Equal(NoInvite, Yq(v));

            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=1&vistorid=" + v + "&msg=" + Uri.EscapeDataString("请稍候") + "&logname=pa" + Run));
            // A yqtype=1 invite answers '1' and the message in the form CoderUtils.string2ASCII
            // produces.
            Assert.Equal("var a = {'project':[{'name':'1'},{'name':'" + CoderUtils.string2ASCII("请稍候") + "'}]};", Yq(v));

            // an agent name with an apostrophe stays inside the script's quotes
            Db.Execute("update tbl_user set name=@p0 where logname=@p1", "O'Brien", "pa" + Run);
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=2&vistorid=" + v + "&msg=hi&logname=pa" + Run));
            Assert.Equal("var a = {'project':[{'name':'2'},{'name':'O\\u0027Brien'}]};", Yq(v));

            // A visitor never registered gets the empty answer.
            Assert.Equal(NoInvite, Yq("never" + Run));
        }

        [Fact]
        public void MarkupOnlyPagesOpen()
        {
            // These pages need no seeded data; each only has to return markup containing "<html>".
            foreach (string page in new[] { "iframe_font.aspx", "inner_imsg_high.aspx", "logout.aspx", "iframe_server_ad.aspx", "IM/chatapp.aspx", "getdata.aspx", "sendmsg.aspx" })
                Assert.Contains("<html>", Web.GetBody(page, ""));
        }
    }
}
