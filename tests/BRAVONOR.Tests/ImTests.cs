/*
 * Drives the IM command endpoint over HTTP and checks what each command leaves in Redis, in MySQL
 * and in a recording HTTP service that collects the chats posted for archiving. Agent seeds a user
 * and a group membership. Connect runs the four-command handshake in the order sendmsg.aspx uses.
 * Send posts a private message. Queue and Archived read the results back. Every Redis key is built
 * from the prefix P, a kind name, the user id and, for per-device keys, "-" plus the device. The
 * last test goes through the SOAP service instead and checks the ChatList table.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using FreeRedis;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;
using static BRAVONOR.Tests.Names;

namespace BRAVONOR.Tests
{
    /// <summary>The IM commands of imcontrol.aspx (ImClient through ImHelper) and SendMsgServer.asmx.</summary>
    public class ImTests
    {
        /// <summary>
        /// Every Redis lookup below starts with this prefix; if it differs from the server's, each
        /// read hits an empty key and the assertions fail.
        /// </summary>
        const string P = "wsim_ws";   // ImClient's key prefix for PathMatch "/ws"
        /// <summary>
        /// One client for the whole class, built from the "Redis" app setting; the tests only read
        /// through it.
        /// </summary>
        static readonly RedisClient Redis = new RedisClient(ConfigurationManager.AppSettings["Redis"]);

        /// <summary>POSTs a command as sendmsg.aspx does: raw JSON in a form-urlencoded request.</summary>
        static string Cmd(string cmd, object body)
        {
            // The command and device type travel in the query string, while the body is the
            // compact JSON of the anonymous object sent as raw text.
            var r = Web.PostForm("imcontrol.aspx", "cmd=" + cmd + "&fromdevicetype=2", JObject.FromObject(body).ToString(Newtonsoft.Json.Formatting.None));
            // Passing the response as the message puts status and body into the failure output.
            Assert.True(r.Status == 200, r.ToString());
            return r.Body;
        }

        /// <summary>
        /// Inserts an active user (state 1) whose logname is a fresh unique id and adds it to the
        /// given group under EnterID 1. The logname is returned and serves as the IM user id. The
        /// department and group numbers reappear in keys such as unreaddepartment3 and Chan802-1.
        /// </summary>
        static string Agent(string name, int department, int group)
        {
            string id = Unique("i8");
            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into tbl_user(logname,name,department,ImageUrl,state) values(@l,@n,@d,@i,1)",
                new MySqlParameter("@l", id), new MySqlParameter("@n", name), new MySqlParameter("@d", department), new MySqlParameter("@i", "/img/" + id + ".png"));
            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into tbl_groupuser(GroupID,userID,EnterID) values(@g,@u,1)",
                new MySqlParameter("@g", group), new MySqlParameter("@u", id));
            return id;
        }

        /// <summary>Initialization, setredis, getUserInfo, joinChan: the order sendmsg.aspx uses.</summary>
        static JObject Connect(string id)
        {
            // Initialization must answer "success" before the others; the ServersUrl given here
            // becomes the host of the ws URL that setredis returns.
            Assert.Equal("success", Cmd("Initialization", new { ServersUrl = "127.0.0.1:8080" }));
            // setredis answers JSON with websocketId and server; it is returned so the test can
            // compare both with Redis.
            var ws = JObject.Parse(Cmd("setredis", new { userid = id, fromdevice = "1" }));
            Assert.Equal(id, (string)JObject.Parse(Cmd("getUserInfo", new { userid = id, fromdevice = "1" }))["id"]);
            // joinChan takes the websocketId from setredis, so the two calls cannot be swapped.
            Assert.Equal("success", Cmd("joinChan", new { userid = id, fromdevice = "1", websocketId = (string)ws["websocketId"] }));
            return ws;
        }

        /// <summary>send-privatemsg with the body sendmsg.aspx builds.</summary>
        static string Send(string from, string to, string content, string cid, bool withThirdpartyType = true)
        {
            // The inner message repeats sender, recipient, cid and opetype from the outer body;
            // cid is the value the server uses to drop a repeated send.
            var message = new JObject
            {
                ["type"] = "privatemsg", ["sender"] = "", ["SenderUserID"] = from, ["senderNick"] = "nick" + from, ["ToUserID"] = to,
                ["chan"] = "appincallscreen", ["timestamp"] = DateTimeOffset.Now.ToUnixTimeMilliseconds(), ["fromdevice"] = "1",
                ["msg"] = new JObject { ["type"] = "text", ["content"] = content, ["IsSeat"] = "" }, ["cid"] = cid, ["opetype"] = "add"
            };
            // Only the inner thirdpartyType is optional; the outer one is always "EP". Leaving the
            // inner one out makes the server answer "fail".
            if (withThirdpartyType) message["thirdpartyType"] = "EP";
            return Cmd("send-privatemsg", new JObject
            {
                ["SenderUserID"] = from, ["ToUserID"] = to, ["message"] = message,
                ["fromdevice"] = "1", ["opetype"] = "add", ["thirdpartyType"] = "EP"
            });
        }

        /// <summary>
        /// Reads the offline hash of one device and sorts it by field name; the tests expect that
        /// order to match the order of sending.
        /// </summary>
        static List<JObject> Queue(string user, string device)
            => Redis.HGetAll(P + "Offlinemsg" + user + "-" + device).OrderBy(kv => kv.Key).Select(kv => JObject.Parse(kv.Value)).ToList();

        /// <summary>The chat messages the archive stand-in (stubs/archive.py) received from these senders.</summary>
        static List<JObject> Archived(params string[] senders)
        {
            // The recording service keeps the requests of every test, so only PelnelioAddChat
            // posts whose body names one of the given unique senders are kept.
            using (var wc = new WebClient { Encoding = Encoding.UTF8 })
                return JArray.Parse(wc.DownloadString("http://127.0.0.1:8091/received"))
                    .Where(e => ((string)e["path"]).StartsWith("/SvrProcess.ashx?MethodName=PelnelioAddChat"))
                    .Select(e => JObject.Parse((string)e["body"]))
                    .Where(m => senders.Contains((string)m["SenderUserID"])).ToList();
        }

        [Fact]
        public void TwoAgentsExchangePrivateMessagesIntoOfflineQueuesCountersAndTheArchive()
        {
            // Different departments and groups for the two agents, so each counter and channel key
            // can be traced to one side.
            string a = Agent("张三", 3, 801), b = Agent("李四", 4, 802);
            JObject wsA = Connect(a), wsB = Connect(b);

            // setredis: the device's clientID is the websocketId, and the ws URL carries a 120 s token for it.
            Assert.Equal((string)wsA["websocketId"], Redis.HGet(P + "MemberList" + a + "-1", "clientID"));
            string server = (string)wsA["server"];
            Assert.StartsWith("ws://127.0.0.1:8080/ws?token=", server);
            // The token follows "token=" (six characters) in the URL; its Token key holds JSON
            // whose Item1 is the websocketId.
            string token = Redis.Get(P + "Token" + server.Substring(server.IndexOf("token=") + 6));
            Assert.Equal((string)wsA["websocketId"], (string)JObject.Parse(token)["Item1"]);
            // getUserInfo: the tbl_user row is the Redis profile; joinChan: the user's group is a channel.
            Assert.Equal("张三", Redis.HGet(P + "MemberList" + a, "username"));
            Assert.Equal("EP", Redis.HGet(P + "MemberList" + a, "usertype"));
            Assert.Equal((string)wsB["websocketId"], Redis.HGet(P + "Chan802-1", b));

            // Four fresh cids, used by sends that alternate direction: a to b, b to a, a to b, b
            // to a.
            string[] cids = Enumerable.Range(0, 4).Select(i => Unique("cid")).ToArray();
            Assert.Equal("success", Send(a, b, "你好 1", cids[0]));
            Assert.Equal("success", Send(b, a, "hello 1", cids[1]));
            Assert.Equal("success", Send(a, b, "你好 2", cids[2]));
            Assert.Equal("success", Send(b, a, "hello 2", cids[3]));

            // Only device 1 was connected, yet both devices 1 and 2 get a queue and counters.
            foreach (var device in new[] { "1", "2" })
            {
                var toB = Queue(b, device);
                Assert.Equal(new[] { cids[0], cids[2] }, toB.Select(m => (string)m["cid"]));
                Assert.Equal("你好 2", (string)toB[1]["msg"]["content"]);
                Assert.Equal(b, (string)toB[1]["tomemberuserid"]);
                // The first unread message of the conversation, as the private marker holds it.
                Assert.Equal((string)toB[0]["timestamp"], (string)toB[1]["onetimestampunread"]);
                Assert.Equal(new[] { cids[1], cids[3] }, Queue(a, device).Select(m => (string)m["cid"]));
                Assert.Equal(2, Redis.HGet<int>(P + "MemberList" + b + "-" + device, "unreadprivate" + a));
                // The department counter is named after the sender's department (3) and counts its
                // two messages.
                Assert.Equal(2, Redis.HGet<int>(P + "MemberList" + b + "-" + device, "unreaddepartment3"));
                // The last message of the conversation, whichever side wrote it, on both sides.
                Assert.Equal("hello 2", Redis.HGet(P + "MemberList" + b + "-" + device, "lastcontentprivate" + a));
                Assert.Equal("nick" + b, Redis.HGet(P + "MemberList" + a + "-" + device, "lastuserprivate" + b));
                Assert.Equal(2, Redis.HGet<int>(P + "MemberList" + a + "-" + device, "unreadprivate" + b));
            }
            // Both sides are sorted, so only the set of four cids is compared.
            Assert.Equal(cids.OrderBy(c => c), Archived(a, b).Select(m => (string)m["cid"]).OrderBy(c => c));
            Assert.All(Archived(a), m => Assert.Equal("李四", (string)m["TouserNick"]));   // the recipient's name
        }

        [Fact]
        public void ARepeatedCidIsSentOnceButAFailedSendCanBeRepeated()
        {
            // Same steps as above with new agents, so no state carries over.
            string a = Agent("王五", 5, 803), b = Agent("赵六", 6, 804);
            Connect(a);
            Connect(b);
            string cid = Unique("cid");
            Assert.Equal("success", Send(a, b, "once", cid));
            // The repeated cid still answers "success", but the queue, the counter and the archive
            // each hold it once.
            Assert.Equal("success", Send(a, b, "once", cid));
            Assert.Single(Queue(b, "1"));
            Assert.Equal(1, Redis.HGet<int>(P + "MemberList" + b + "-1", "unreadprivate" + a));
            Assert.Single(Archived(a));

            // A message the client cannot take (no thirdpartyType) fails, and its cid stays free.
            string cid2 = Unique("cid");
            // The failed send leaves the queue as it was; the same cid then succeeds, and the
            // queue order is cid, then cid2.
            Assert.Equal("fail", Send(a, b, "again", cid2, withThirdpartyType: false));
            Assert.Single(Queue(b, "1"));
            Assert.Equal("success", Send(a, b, "again", cid2));
            Assert.Equal(new[] { cid, cid2 }, Queue(b, "1").Select(m => (string)m["cid"]));
        }

        [Fact]
        public void AnUnknownUserHasNoProfileButMessagesToItAreQueued()
        {
            // The "none" id is never inserted into tbl_user.
            string a = Agent("孙七", 7, 805), nobody = Unique("i8none");
            Connect(a);
            // With no user row, getUserInfo answers an empty body and creates no profile hash.
            Assert.Equal("", Cmd("getUserInfo", new { userid = nobody, fromdevice = "1" }));
            Assert.False(Redis.Exists(P + "MemberList" + nobody));

            string cid = Unique("cid");
            Assert.Equal("success", Send(a, nobody, "anyone?", cid));
            Assert.Equal(cid, (string)Queue(nobody, "1").Single()["cid"]);
            // Without a profile, the recipient nick is written as the text "nil".
            Assert.Equal("nil", (string)Queue(nobody, "1").Single()["TouserNick"]);
        }

        [Fact]
        public void SendOneMsgStoresAChatListRow()
        {
            string from = Unique("i8f");
            // The content is XML-escaped in the envelope, so the stored row must hold the decoded
            // "<b>".
            string soap = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<SendOneMsg xmlns=\"http://tempuri.org/\"><fromuser>" + from + "</fromuser><touser>kf8</touser><content>你好 &lt;b&gt;</content></SendOneMsg>"
                + "</soap:Body></soap:Envelope>";
            // ASP.NET web services pick the method from the quoted SOAPAction header.
            var r = Web.Post("SendMsgServer.asmx", "", "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(soap),
                new Dictionary<string, string> { ["SOAPAction"] = "\"http://tempuri.org/SendOneMsg\"" });
            Assert.True(r.Status == 200 && r.Body.Contains("SendOneMsgResponse"), r.ToString());
            // The sender id is unique, so exactly one row is expected.
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Reciver,Content,State from ChatList where Sender=@s", new MySqlParameter("@s", from));
            Assert.Equal(1, ds.Tables[0].Rows.Count);
            Assert.Equal("kf8", ds.Tables[0].Rows[0]["Reciver"]);
            Assert.Equal("你好 <b>", ds.Tables[0].Rows[0]["Content"]);
            // A new row is stored with State 0.
            Assert.Equal(0, Convert.ToInt32(ds.Tables[0].Rows[0]["State"]));
        }
    }
}
