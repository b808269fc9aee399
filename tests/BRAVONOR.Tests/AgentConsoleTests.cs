/*
 * Each test creates its own agents with an insert into tbl_user and its own visitors through
 * sendacc.aspx. It then calls the handlers through Web.GetBody and checks the bodies as text, with
 * regular expressions, or after parsing them with JArray. Names carry the Run suffix, so rows left
 * by earlier runs never match. The onlinekf poll body has two parts split by a backquote: the
 * visitor list first, then the polling agent's messages.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BRAVONOR.Tests
{
    /// <summary>
    /// The agent console handlers: poll (handle/onlinekf), message and invite to a visitor
    /// (handle/sendmsg), state dump (viewmsg), seat tree (node), state (handle/state, handle/setstate)
    /// and login type (handle/trip). Visitors are registered through sendacc.aspx.
    /// </summary>
    public class AgentConsoleTests
    {
        /// <summary>
        /// The current ticks in hex, the same for the whole run and different between runs.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString("x");

        /// <summary>An agent of company enterid; returns its logname (its name is "N" + logname).</summary>
        static string Agent(string tag, int enterid = 1, int active = 0, int dept = 0)
        {
            // The handlers report an agent by name, so tests expect "N" + logname wherever a
            // Userid appears.
            string logname = tag + Run;
            Db.Execute("insert into tbl_user(EnterID,logname,name,department,ActiveState) values(@p0,@p1,@p2,@p3,@p4)",
                enterid, logname, "N" + logname, dept, active);
            return logname;
        }

        static string Visitor(string tag, string page = "p1")
        {
            string id = tag + Run;
            Web.GetBody("sendacc.aspx", "khid=" + id + "&comid=1&name=guest&srcurl=http%3A%2F%2Fs.example%2F&webpage=" + page);
            return id;
        }

        [Fact]
        public void PollListsVisitorsThenThisAgentsMessages()
        {
            string a = Agent("pa"), b = Agent("pb");
            string v1 = Visitor("pv1"), v2 = Visitor("pv2");
            // Registering v1 again with another page is what makes its vistorpage count 2 below.
            Visitor("pv1", "p2");
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=0&vistorid=" + v1 + "&msg=hello&logname=" + a));
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=0&vistorid=" + v2 + "&msg=other&logname=" + b));

            // Polls as agent a; passing userid N+a selects which messages come back in the second
            // part.
            string body = Web.GetBody("handle/onlinekf.ashx", "logname=" + a + "&userid=N" + a);

            string[] parts = body.Split(new[] { "`" }, StringSplitOptions.None);
            // Exactly one backquote separates the visitor list from the message list.
            Assert.Equal(2, parts.Length);
            // v1 shows 2 pages and 1 unread message from a's hello; v2 shows 1 page and 0 unread
            // in a's poll, even though b wrote to v2.
            Assert.Contains("'vistorpage':'2','unreadcount':'1'", VisitorList.Record(parts[0], v1));
            Assert.Contains("'vistorpage':'1','unreadcount':'0'", VisitorList.Record(parts[0], v2));
            // The message record carries the sender's name and the default font style string,
            // followed by the visitor id.
            Assert.Contains("'content':'hello','userid':'N" + a + "','fontcss':'宋体|14|#0000FF','vistorid':'" + v1 + "'", parts[1]);
            Assert.DoesNotContain("'content':'other'", parts[1]);
            // Polling stamps updatetime only for the polling agent; b never polled, so its
            // updatetime stays NULL.
            Assert.NotEqual(DBNull.Value, Db.Scalar("select updatetime from tbl_user where logname=@p0", a));
            Assert.Equal(DBNull.Value, Db.Scalar("select updatetime from tbl_user where logname=@p0", b));
        }

        [Fact]
        public void QuotesBackslashesAndLineBreaksComeBackIntact()
        {
            // Quotes, a line break and backslashes (also in the logname) must survive the
            // handlers' output, which is parsed as JSON below.
            string a = Agent("dom\\qa"), name = "O'Brien \"Bob\"", text = "it's \"ok\"\nC:\\temp";
            string v = Visitor("qv");
            // Registering the same khid again replaces the visitor's name.
            Web.GetBody("sendacc.aspx", "khid=" + v + "&comid=1&name=" + Uri.EscapeDataString(name));
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=0&vistorid=" + v + "&msg=" + Uri.EscapeDataString(text) + "&logname=" + Uri.EscapeDataString(a)));

            string[] parts = Web.GetBody("handle/onlinekf.ashx", "logname=" + Uri.EscapeDataString(a) + "&userid=" + Uri.EscapeDataString("N" + a)).Split('`');
            // The visitor list is matched by its Vistorid2 field, not by position.
            Assert.Equal(name, (string)JArray.Parse(parts[0]).Single(r => (string)r["Vistorid2"] == v)["Name"]);
            var own = (JObject)JArray.Parse(parts[1]).Single();
            Assert.Equal(new[] { text, "N" + a }, new[] { (string)own["content"], (string)own["userid"] });
            Assert.NotEqual(DBNull.Value, Db.Scalar("select updatetime from tbl_user where logname=@p0", a));

            // viewmsg type=1 with a vistorid returns that visitor's messages, with capitalised
            // field names.
            var msg = (JObject)JArray.Parse(Web.GetBody("viewmsg.ashx", "type=1&vistorid=" + v)).Single();
            Assert.Equal(new[] { text, "N" + a }, new[] { (string)msg["Content"], (string)msg["Userid"] });
            Assert.Equal(name, (string)JArray.Parse(Web.GetBody("viewmsg.ashx", "type=0")).Single(r => (string)r["Vistorid2"] == v)["Name"]);
        }

        [Fact]
        public void MessagesJoinTheVisitorsChatAsSeparatedRecords()
        {
            string a = Agent("ma"), b = Agent("mb");
            string v = Visitor("mv");
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=0&vistorid=" + v + "&msg=one&logname=" + a));
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=0&vistorid=" + v + "&msg=two&logname=" + b));

            // Line breaks are removed so that one anchored regular expression can match the whole
            // body.
            string body = Web.GetBody("viewmsg.ashx", "type=1&vistorid=" + v).Replace("\r", "").Replace("\n", "");

            // {0} is the Id, {1} the logname and {2} the content; the braces are escaped for
            // Regex, and Chattime may be any text without a quote.
            string rec = "\\{'Id':{0},'EnterID':1,'SessionID':0,'Userid':'N{1}','Content':'{2}','Vistorid':'" + v
                + "','Chattime':'[^']+','MsgType':'0','RecordState':'0'\\}";
            // The body must hold exactly these two records, Ids 1 and 2, in send order, even
            // though different agents sent them.
            Assert.Matches("^\\[" + rec.Replace("{0}", "1").Replace("{1}", a).Replace("{2}", "one") + ","
                + rec.Replace("{0}", "2").Replace("{1}", b).Replace("{2}", "two") + "\\]$", body);
            // The visitor record's Num counts the visitor's messages.
            Assert.Contains("'Num':2,", VisitorList.Record(Web.GetBody("viewmsg.ashx", "type=0"), v));
        }

        [Fact]
        public void InviteSetsTheVisitorsStateTypeAndAgent()
        {
            string a = Agent("ia");
            string v1 = Visitor("iv1"), v2 = Visitor("iv2");

            // type=1 is an invite; with yqtype 2 the visitor gets the agent as Userid and State 1,
            // and with yqtype 1 it gets State 100.
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=2&vistorid=" + v1 + "&msg=hi&logname=" + a));
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=1&vistorid=" + v2 + "&msg=come&logname=" + a));

            string body = Web.GetBody("handle/onlinekf.ashx", "logname=" + a + "&userid=N" + a);
            Assert.Contains("'Userid':'N" + a + "'", VisitorList.Record(body, v1));
            Assert.Contains("'State':'1'", VisitorList.Record(body, v1));
            Assert.Contains("'State':'100'", VisitorList.Record(body, v2));

            // an agent whose logname has a backslash; a visitor not (or no longer) in the list
            string d = Agent("dom\\ia");
            // A second invite by another agent replaces v1's Userid; the backslash in d's logname
            // is URL-escaped for the query.
            Assert.Equal("ok", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=2&vistorid=" + v1 + "&msg=hi&logname=" + Uri.EscapeDataString(d)));
            body = Web.GetBody("handle/onlinekf.ashx", "logname=" + a + "&userid=N" + a).Split('`')[0];
            Assert.Equal("N" + d, (string)JArray.Parse(body).Single(r => (string)r["Vistorid2"] == v1)["Userid"]);
            // An invite to a visitor id that was never registered answers an empty body instead of
            // "ok".
            Assert.Equal("", Web.GetBody("handle/sendmsg.ashx", "type=1&yqtype=2&vistorid=gone" + Run + "&msg=hi&logname=" + a));
        }

        [Fact]
        public void DumpAnswersEachType()
        {
            string v = Visitor("dv");
            // Without a type the dump answers a fixed error text.
            Assert.Equal("類型不能為空", Web.GetBody("viewmsg.ashx", ""));
            // type=1 without a vistorid gives the two counters instead of messages.
            Assert.Matches("^消息计数:\\d+访客记录:\\d+$", Web.GetBody("viewmsg.ashx", "type=1"));
            Assert.Contains("'Vistorid2':'" + v + "','Name':'guest','Srcurl':'http://s.example/'", Web.GetBody("viewmsg.ashx", "type=0"));
            // No rating entries exist before the visitor connects to an agent.
            Assert.Equal("", Web.GetBody("viewmsg.ashx", "type=2&vistorid=" + v));

            // a rating entry for each agent the visitor connects to (IM_Isonline)
            foreach (string a in new[] { Agent("dr1"), Agent("dr2") })
            {
                // The agent must have state 1 for IM_Isonline to answer with its name.
                Db.Execute("update tbl_user set state=1 where logname=@p0", a);
                Assert.Equal("N" + a, Web.GetBody("IM_Isonline.aspx", "enterid=1&khid=" + v + "&kfid=" + Db.Scalar("select id from tbl_user where logname=@p0", a) + "&type=1"));
            }
            var rated = JArray.Parse(Web.GetBody("viewmsg.ashx", "type=2&vistorid=" + v));
            // One entry per agent connected to, each in company 1.
            Assert.Equal(2, rated.Count);
            Assert.All(rated, r => Assert.Equal(1, (int)r["EnterID"]));
        }

        [Fact]
        public void SeatTreeListsActiveSeatsOfTheCompany()
        {
            // A company id from the clock, so no other agents belong to it; 100000 + 799999999 at
            // most still fits in int.
            int enterid = 100000 + (int)(DateTime.Now.Ticks % 800000000);
            int d1 = Convert.ToInt32(Db.Scalar("insert into TBL_Dept(deptname) values('d1'); select last_insert_id()"));
            int d2 = Convert.ToInt32(Db.Scalar("insert into TBL_Dept(deptname) values('d2'); select last_insert_id()"));
            // s2 is inserted before s1, yet the expected tree lists s1 first.
            string s2 = Agent("s2", enterid, 0, d2), s1 = Agent("s1", enterid, 0, d1);
            // ActiveState 1 keeps s3 out of the tree.
            Agent("s3", enterid, 1);
            object id1 = Db.Scalar("select id from tbl_user where logname=@p0", s1), id2 = Db.Scalar("select id from tbl_user where logname=@p0", s2);

            // Property names are unquoted; Json.NET still parses this text, as the JArray.Parse
            // below depends on.
            Assert.Equal("[{id:0, name:\"全体工号\",ename:\"nodes\", open:false, nodes:["
                + "{ id:" + id1 + ", name:\"N" + s1 + "\",ename:\"worker_" + id1 + "_N" + s1 + "\"},"
                + "{ id:" + id2 + ", name:\"N" + s2 + "\",ename:\"worker_" + id2 + "_N" + s2 + "\"}]}]",
                Web.GetBody("node.aspx", "dwid=" + enterid));
            Db.Execute("update tbl_user set name=@p1 where logname=@p0", s1, "O'Brien \"Bob\"");
            var seat = JArray.Parse(Web.GetBody("node.aspx", "dwid=" + enterid))[0]["nodes"][0];
            // Quotes in the name must come through intact in both name and ename.
            Assert.Equal(new[] { "O'Brien \"Bob\"", "worker_" + id1 + "_O'Brien \"Bob\"" }, new[] { (string)seat["name"], (string)seat["ename"] });
            Assert.Equal("", Web.GetBody("node.aspx", ""));
            // A missing dwid, or a company with no seats, gives an empty body.
            Assert.Equal("", Web.GetBody("node.aspx", "dwid=" + (enterid + 1)));
        }

        [Fact]
        public void StateIsSetThenRead()
        {
            string a = Agent("sa"), b = Agent("sb");
            // type=0 sets the given state and answers OK; type=1 reads it back.
            Assert.Equal("OK", Web.GetBody("handle/state.ashx", "type=0&logname=" + a + "&state=2"));
            Assert.Equal("2", Web.GetBody("handle/state.ashx", "type=1&logname=" + a));
            // setstate with type=0 takes no state value and sets 1.
            Assert.Equal("OK", Web.GetBody("handle/setstate.ashx", "type=0&logname=" + b));
            Assert.Equal("1", Web.GetBody("handle/setstate.ashx", "type=1&logname=" + b));
        }

        [Fact]
        public void StateAnswersMissingAndUnknown()
        {
            string nobody = "no" + Run;
            // A missing type or logname is reported before any lookup is made.
            Assert.Equal("type undefined", Web.GetBody("handle/state.ashx", "logname=" + nobody));
            Assert.Equal("logname undefined", Web.GetBody("handle/setstate.ashx", "type=0"));
            // An unknown logname answers NG from state type=0, -1 from state type=1 and -2 from
            // setstate type=0.
            Assert.Equal("NG", Web.GetBody("handle/state.ashx", "type=0&logname=" + nobody));
            Assert.Equal("-1", Web.GetBody("handle/state.ashx", "type=1&logname=" + nobody));
            Assert.Equal("-2", Web.GetBody("handle/setstate.ashx", "type=0&logname=" + nobody));
        }

        [Fact]
        public void LoginTypeIsSetThenRead()
        {
            string a = Agent("ta");
            // trip type=0 stores the login type from state, and type=1 reads it back.
            Assert.Equal("OK", Web.GetBody("handle/trip.ashx", "type=0&logname=" + a + "&state=1"));
            Assert.Equal("1", Web.GetBody("handle/trip.ashx", "type=1&logname=" + a));
        }
    }
}
