using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using static BRAVONOR.Tests.Names;

namespace BRAVONOR.Tests
{
    /// <summary>
    /// The visitor's chat (IM_Isonline, PowerTalk_IM_ChatResponse, IM/GetChatRecord,
    /// IM_TempChat + IM/GetTempChat, IM/KhMessage, IM/PoseKfleave, vote) and the idle sweep that
    /// Global.asax starts. Agent lines come from the agent console (handle/sendmsg.ashx?type=0). The
    /// chat lives in the site's AppDomain: it is seen through the pages and the rows the sweep writes.
    /// </summary>
    public class VisitorChatTests
    {
        const int Com = 4;

        // ---- the steps of a conversation, through the pages
        class Agent { public long Id; public string Name, Logname; }

        static Agent NewAgent(int state)
        {
            var a = new Agent { Name = Unique("agent"), Logname = Unique("kf") };
            a.Id = Convert.ToInt64(Db.Scalar("insert into tbl_user(EnterID,logname,name,state) values(@p0,@p1,@p2,@p3); select last_insert_id()",
                Com, a.Logname, a.Name, state));
            return a;
        }

        static string NewVisitor(string page = "http://shop.example/p1")
        {
            var v = Unique("v");
            Register(v, page);
            return v;
        }

        static void Register(string v, string page)
            => Web.GetBody("sendacc.aspx", $"khid={v}&comid={Com}&name=guest&srcurl=http%3A%2F%2Fsearch.example%2F&keyword=fax&webpage={Uri.EscapeDataString(page)}&vistorcity=Shenzhen");

        static string Connect(string v, object kfid)
            => Web.Get("IM_Isonline.aspx", $"enterid={Com}&khid={v}&kfid={kfid}&type=1").Body;

        // The visitor's message (MsgType 1)
        static void Send(string v, Agent a, string text)
        {
            var r = Web.Get("PowerTalk_IM_ChatResponse.aspx", $"fromuser={v}&ToUser={a.Name}&MsgType=1&Content={text}&Fontcss=%E5%AE%8B%E4%BD%93%7C14%7C%23000000");
            Assert.True(r.Status == 200 && r.Body == "", r.ToString());
        }

        // An agent's line to the visitor, from the agent console (what the visitor polls)
        static void AgentSays(string v, Agent a, string text)
            => Assert.Equal("ok", Web.Get("handle/sendmsg.ashx", $"type=0&vistorid={v}&msg={text}&logname={a.Logname}").Body);

        static XElement[] Poll(string v, string extra = "")
        {
            var r = Web.Get("IM/GetChatRecord.aspx", $"kfuid=x&comid={Com}&khid={v}{extra}");
            Assert.True(r.Status == 200, r.ToString());
            Assert.StartsWith("text/xml", r.Headers["Content-Type"]);
            return XDocument.Parse(r.Body).Root.Elements("row").ToArray();
        }

        static string Typing(string v)
        {
            var r = Web.Get("IM/GetTempChat.aspx", $"comid={Com}&khid={v}");
            Assert.StartsWith("text/xml", r.Headers["Content-Type"]);
            return (string)XDocument.Parse(r.Body).Root.Element("row").Attribute("tempmsg1");
        }

        // ---- 1. connect
        [Fact]
        public void Connect_AnswersAgentNameOrCode()
        {
            var online = NewAgent(1);
            var offline = NewAgent(0);
            var v = NewVisitor();

            Assert.Equal("2", Connect(v, offline.Id));          // agent not online
            Assert.Equal("2", Connect(v, "null"));              // no agent id: the agent assigned, offline
            Assert.Equal("3", Connect(Unique("v"), online.Id));   // visitor never registered
            Assert.Equal(online.Name, Connect(v, online.Id));
            Assert.Equal(online.Name, Connect(v, "null"));      // no agent id: the agent assigned

            var black = NewVisitor();
            Db.Execute("insert into tbl_blacklist(enterid,vistorid,state,endtime) values(@p0,@p1,0,now() + interval 1 day)", Com, black);
            Assert.Equal("4", Connect(black, online.Id));
        }

        // ---- 2. the visitor sends: the message joins the visitor's conversation
        [Fact]
        public void VisitorMessage_JoinsTheConversation()
        {
            var a = NewAgent(1);
            var v = NewVisitor();
            Assert.Equal(a.Name, Connect(v, a.Id));

            Send(v, a, "hello");              // the visitor's own line: not in the visitor's poll
            AgentSays(v, a, "welcome");       // an agent's line of the same conversation
            var rows = Poll(v);

            var row = Assert.Single(rows);
            Assert.Equal("welcome", (string)row.Attribute("content"));
            Assert.Equal(a.Name, (string)row.Attribute("userid"));
            Assert.Equal("3", (string)row.Attribute("id"));   // after the opening line and "hello"
            Assert.NotEqual("0", (string)row.Attribute("sessionid"));
        }

        // ---- 3. the visitor polls: unread agent lines once; viewstate marks one read
        [Fact]
        public void Poll_ReturnsUnreadAgentLinesOnce()
        {
            var a = NewAgent(1);
            var v = NewVisitor();
            Connect(v, a.Id);
            AgentSays(v, a, "first");         // id 2
            AgentSays(v, a, "second");        // id 3

            var rows = Poll(v, "&serverstate=viewstate&msgid=2");
            Assert.Equal(new[] { "second" }, rows.Select(r => (string)r.Attribute("content")));
            Assert.Empty(Poll(v));
        }

        // ---- 4. typing: shown once, and cleared when the message is sent
        [Fact]
        public void Typing_IsShownOnceAndClearedBySending()
        {
            var a = NewAgent(1);
            var v = NewVisitor();
            Connect(v, a.Id);

            Web.Get("IM_TempChat.aspx", $"fromuser={v}&Content=hel");
            Assert.Equal("hel正在输入消息", Typing(v));
            Assert.Equal("", Typing(v));

            Web.Get("IM_TempChat.aspx", $"fromuser={v}&Content=bye");
            Send(v, a, "bye");
            Assert.Equal("", Typing(v));
        }

        // ---- 5. leave a message
        [Fact]
        public void LeaveMessage_NamesTheEmptyFieldOrStoresIt()
        {
            var a = NewAgent(0);
            var v = NewVisitor("http://shop.example/contact");
            string Leave(string tel, string email, string msg)
                => Web.Get("IM/KhMessage.aspx", $"comid={Com}&khid={v}&kfid={a.Id}&message={msg}&email={email}&tel={tel}&qq=123&company=acme&ly_mode=1&ly_object=2").Body;

            Assert.Equal("tel", Leave("", "a@b.example", "call me"));
            Assert.Equal("email", Leave("555", "", "call me"));
            Assert.Equal("content", Leave("555", "a@b.example", ""));
            Assert.Equal("yes", Leave("555", "a@b.example", "call me"));

            var row = Assert.Single(Db.Rows("select * from TBL_Message where Vistorid=@p0", v).Rows.Cast<DataRow>());
            Assert.Equal(a.Logname, row["Userid"]);
            Assert.Equal("call me", row["Content"]);
            Assert.Equal("555", row["Phone"]);
            Assert.Equal("http://shop.example/contact", row["Webpage"]);
            Assert.Equal(1, Convert.ToInt32(row["ReplyMode"]));
        }

        // ---- 6. end: the conversation's TBL_evaluat row gets its end time and count
        [Fact]
        public void End_UpdatesTheConversationRow()
        {
            var a = NewAgent(1);
            var v = NewVisitor();
            Connect(v, a.Id);
            AgentSays(v, a, "hi");
            var session = (string)Poll(v).Single().Attribute("sessionid");
            Db.Execute("insert into TBL_evaluat(EnterID,SessionID,Vistorid,Userid) values(@p0,@p1,@p2,@p3)", Com, session, v, a.Name);

            var r = Web.PostForm("IM/PoseKfleave.aspx", "", $"fromuser={v}&ToUser={a.Name}&company_id={Com}");
            Assert.True(r.Status == 200 && r.Body == "", r.ToString());

            var row = Db.Rows("select Num,EndTime from TBL_evaluat where Vistorid=@p0", v).Rows[0];
            Assert.NotEqual(DBNull.Value, row["Num"]);
            Assert.NotEqual(DBNull.Value, row["EndTime"]);
        }

        // ---- 7 and 8. a whole conversation rated as it ends, and a visitor's two conversations; then the idle sweep writes them
        [Fact]
        public void Sweep_WritesTheIdleConversationsWithTheirRating()
        {
            var a = NewAgent(1);
            var b = NewAgent(1);
            var v = NewVisitor("http://shop.example/p1");
            Register(v, "http://shop.example/p2");
            Assert.Equal(a.Name, Connect(v, a.Id));
            Send(v, a, "q1");
            AgentSays(v, a, "a1");
            Send(v, a, "q2");
            AgentSays(v, a, "a2");
            Assert.Equal(2, Poll(v).Length);
            Web.PostForm("IM/PoseKfleave.aspx", "", $"fromuser={v}&ToUser={a.Name}&company_id={Com}");
            Assert.Equal(200, Web.Get("vote.aspx", $"vote=5&note=good&guest_id={v}&kfname={a.Name}").Status);   // before the sweep

            var w = NewVisitor();
            Assert.Equal(a.Name, Connect(w, a.Id));
            Send(w, a, "q1");
            AgentSays(w, a, "a1");
            Thread.Sleep(1100);                                     // a conversation's SessionID is its start second
            Assert.Equal(b.Name, Connect(w, b.Id));
            Send(w, b, "q2");
            AgentSays(w, b, "b2");
            Send(w, b, "q3");

            // idle from here: the threshold is 41 s and the timer runs every 5 s
            var deadline = DateTime.Now.AddSeconds(65);
            while (Db.Rows("select id from TBL_evaluat where Vistorid in (@p0,@p1)", v, w).Rows.Count < 3 && DateTime.Now < deadline)
                Thread.Sleep(1000);

            var ev = Assert.Single(Db.Rows("select * from TBL_evaluat where Vistorid=@p0", v).Rows.Cast<DataRow>());
            Assert.Equal(a.Name, ev["Userid"]);
            Assert.Equal(4, Convert.ToInt32(ev["Num"]));             // q1 a1 q2 a2; not the system lines
            Assert.Equal(1, Convert.ToInt32(ev["StartType"]));       // type=1 at connect
            Assert.Equal("http://shop.example/p2", ev["Webpage"]);
            Assert.NotEqual(DBNull.Value, ev["StartTime"]);
            Assert.Equal(5, Convert.ToInt32(ev["Evaluat"]));
            Assert.Equal("good", ev["Advice"]);
            Assert.NotEqual(DBNull.Value, ev["Time"]);

            var chat = Db.Rows("select Content,SessionID from TBL_ChatList where Vistorid=@p0 order by id", v).Rows.Cast<DataRow>().ToList();
            Assert.Equal(6, chat.Count);
            Assert.Equal(new[] { "a1", "a2", "q1", "q2" }, chat.Where(c => (string)c["SessionID"] == (string)ev["SessionID"]).Select(c => (string)c["Content"]).OrderBy(c => c));
            Assert.Contains(chat, c => ((string)c["Content"]).EndsWith("与您开始对话"));
            Assert.Contains(chat, c => (string)c["Content"] == "您与编号" + v + "的对话已经结束{afd#35#}");

            var vis = Assert.Single(Db.Rows("select * from tbl_vistor where Vistorid=@p0", v).Rows.Cast<DataRow>());
            Assert.Equal(a.Name, vis["Weblastusername"]);
            Assert.Equal(Com, Convert.ToInt32(vis["EnterID"]));
            Assert.Equal(2, Db.Rows("select Webpage from TBL_locus where Vistorid=@p0", v).Rows.Count);
            Assert.Equal("3", Connect(v, a.Id));                       // no longer in the visitor list

            var two = Db.Rows("select Userid,Num from TBL_evaluat where Vistorid=@p0 order by id", w).Rows.Cast<DataRow>();
            Assert.Equal(new[] { a.Name + " 2", b.Name + " 3" }, two.Select(row => row["Userid"] + " " + row["Num"]));
        }
    }
}
