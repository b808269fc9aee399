/*
 * Integration tests for the dial-task web endpoints. AutoDailTask.ashx creates task, detail, agent
 * and key rows or returns a recording, the handle/task handlers read, copy and change those rows,
 * handle/trunk/list.ashx describes channels, ordernotice.ashx stores work orders and weibomsg.aspx
 * stores incoming messages. Each test seeds its own rows with SQL, using values built from Run and
 * the shared seq counter, then calls the endpoint over HTTP and checks both the answer and the
 * rows written. NewTask is the common entry: it creates a task through AutoDailTask.ashx and
 * returns the detail ids that the later handlers take as taskdetailid. EnterId makes sure an
 * enterprise row exists before any request names it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BRAVONOR.Tests
{
    /// <summary>
    /// The dial-task API (AutoDailTask.ashx), the task and trunk handlers, the work-order
    /// notice and the Weibo webhook. Each test makes its own rows with a per-run suffix.
    /// </summary>
    public class DialTaskTests
    {
        /// <summary>
        /// Ticks / 10000 is milliseconds, and % 100000000 keeps the last eight digits, padded by
        /// D8. For example, 1234567890123 ms gives "67890123". The stamp repeats only after
        /// 100000000 ms, about 27.8 hours.
        /// </summary>
        static readonly string Run = (DateTime.UtcNow.Ticks / 10000 % 100000000).ToString("D8");
        /// <summary>
        /// ++seq is not atomic. Every call in this class comes from the test thread, including the
        /// phones built before the concurrent test starts its threads.
        /// </summary>
        static int seq;
        /// <summary>
        /// For example, Run "67890123" with seq reaching 4 gives Uniq("u7_") = "u7_678901234".
        /// </summary>
        static string Uniq(string prefix) => prefix + Run + (++seq);

        /// <summary>AutoDailTask takes only the enterprise that `select id from tbl_enterpriseu` gives.</summary>
        static string EnterId()
        {
            // The insert happens only when the table is empty, so the select that follows always
            // has a row to return.
            Db.Execute("INSERT INTO tbl_enterpriseu(Acount) SELECT 'i7' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM tbl_enterpriseu)");
            // The id is returned as text because it is pasted straight into query strings.
            return Db.Scalar("select id from tbl_enterpriseu").ToString();
        }

        static string NewUser(string password = "pw")
        {
            var logname = Uniq("u7_");
            // The logname doubles as the display name. The password is what ordernotice.ashx later
            // checks.
            Db.Execute("INSERT INTO tbl_user(logname,name,password,enterid) VALUES(@p0,@p0,@p1,1)", logname, password);
            return logname;
        }

        /// <summary>
        /// A twelve-digit number: 139, the eight Run digits and the last digit of seq. For example,
        /// seq 15 gives 139678901235. Within a run only ten such numbers differ.
        /// </summary>
        static string Phone() => "139" + Run + (++seq % 10);

        static string Q(string s) => Uri.EscapeDataString(s);

        /// <summary>Creates a dial task with the given numbers; answers the detail ids.</summary>
        static string[] NewTask(string logname, params string[] phones)
        {
            // Dial type 1 with the creator as the only listed agent. The answer is "0," followed
            // by one detail id per number, separated by commas.
            var r = Web.Get("AutoDailTask.ashx", "enterid=" + EnterId() + "&logname=" + logname + "&phone=" + string.Join(",", phones)
                + "&dialtype=1&lognamelist=" + logname);
            Assert.StartsWith("0,", r.Body);
            // Skip(1) drops the leading status 0, leaving only the detail ids.
            return r.Body.Split(',').Skip(1).ToArray();
        }

        static JObject First(string body)
        {
            // The handlers answer a JSON array that must hold exactly one object, and that object
            // is returned.
            var a = JArray.Parse(body);
            Assert.Single(a);
            return (JObject)a[0];
        }

        // ---- 1. AutoDailTask.ashx

        [Fact]
        public void DialTask_TwoNumbers_WritesTaskDetailsUsersAndKeys()
        {
            string agent = NewUser(), other = NewUser(), p1 = Phone(), p2 = Phone();
            // All fields go in the form body. dialtype 9 with priority 3, two trunks, two agents,
            // and three keys paired by position with three voice paths.
            var r = Web.PostForm("AutoDailTask.ashx", "", "enterid=" + EnterId() + "&logname=" + agent + "&phone=" + p1 + "," + p2
                + "&dialtype=9&priority=3&trunks=801,802&lognamelist=" + agent + "," + other
                + "&keylist=1,2,3&keyvocname=" + Q("/voc/one.wav,/voc/two.txt,/voc/three.wav"));

            Assert.Equal(200, r.Status);
            var ids = r.Body.Split(',');
            // Exactly three parts: status 0 and one detail id for each of the two numbers.
            Assert.True(ids.Length == 3 && ids[0] == "0", r.Body);
            var details = Db.Rows("select Id,TaskID,Phone,UserID,Status from tbl_autodialtaskdetail where Id in (@p0,@p1) order by Id", ids[1], ids[2]);
            Assert.Equal(new[] { p1, p2 }, details.Rows.Cast<DataRow>().Select(d => d["Phone"].ToString()));
            // Every detail is assigned to the requesting logname, even though a second agent is
            // listed.
            Assert.All(details.Rows.Cast<DataRow>(), d => Assert.Equal(agent, d["UserID"].ToString()));
            var taskId = details.Rows[0]["TaskID"];
            Assert.Equal(taskId, details.Rows[1]["TaskID"]);

            var task = Db.Rows("select * from tbl_autodialtask where Id=@p0", taskId).Rows[0];
            Assert.Equal("HTTP_Dial", task["TaskName"]);
            Assert.Equal(9, task["PickSet"]);
            Assert.Equal(3, task["Priority"]);
            Assert.Equal("801,802", task["Trunks"]);
            Assert.Equal(2, task["SubmitType"]);     // dialtype 9: key collection
            Assert.Equal(1, task["answermode"]);
            // Workstatus 0 is the waiting state that resubmitTask.ashx requires later.
            Assert.Equal(0, task["Workstatus"]);
            // each chosen agent once, however many numbers the task has
            var users = Db.Rows("select UserID from tbl_autodialuser where TaskID=@p0 order by id", taskId);
            Assert.Equal(new[] { agent, other }, users.Rows.Cast<DataRow>().Select(u => u["UserID"].ToString()));
            // only keys whose voice is a .wav
            var keys = Db.Rows("select `Key`,Path,Sort from tbl_autodialkey where TaskID=@p0 order by Sort", taskId);
            // keylist 1,2,3 pairs with the three paths by position. Key 2, whose path ends in
            // .txt, is dropped, and Sort keeps the original positions 1 and 3 rather than
            // renumbering.
            Assert.Equal(new[] { "1:/voc/one.wav:1", "3:/voc/three.wav:3" },
                keys.Rows.Cast<DataRow>().Select(k => k["Key"] + ":" + k["Path"] + ":" + k["Sort"]));
        }

        [Fact]
        public void DialTask_ConcurrentRequests_EachGetsItsOwnTaskAndDetail()
        {
            // Eight requests for one agent, each with its own phone and with priority set to its
            // index, so each detail read back can be matched to the request that made it.
            string agent = NewUser(), enter = EnterId();
            var phones = Enumerable.Range(0, 8).Select(i => Phone()).ToArray();
            var bodies = new string[phones.Length];
            // Each thread writes only its own slot of bodies, so no lock is needed. Join makes
            // those writes visible before the checks below.
            var threads = phones.Select((p, i) => new System.Threading.Thread(() => bodies[i] = Web.Get("AutoDailTask.ashx",
                "enterid=" + enter + "&logname=" + agent + "&phone=" + p + "&dialtype=1&priority=" + i).Body)).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            for (int i = 0; i < phones.Length; i++)
            {
                Assert.StartsWith("0,", bodies[i]);
                var d = Db.Rows("select d.Phone,t.Priority from tbl_autodialtaskdetail d join tbl_autodialtask t on t.Id=d.TaskID where d.Id=@p0",
                    bodies[i].Substring(2)).Rows[0];
                // Phone and priority must both match request i, so a detail linked to another
                // request's task fails here.
                Assert.Equal(phones[i] + ":" + i, d["Phone"] + ":" + d["Priority"]);
            }
        }

        [Fact]
        public void DialTask_Refusals()
        {
            string agent = NewUser(), enter = EnterId();
            // a five-digit number that is not a service number
            Assert.Equal("1", Web.Get("AutoDailTask.ashx", "enterid=" + enter + "&logname=" + agent + "&phone=12345&dialtype=1").Body);
            // a three-digit emergency number passes the check but is too short to dial: no task detail
            Assert.Equal("-1", Web.Get("AutoDailTask.ashx", "enterid=" + enter + "&logname=" + agent + "&phone=110&dialtype=1").Body);
            // an unknown logname
            Assert.Equal("2", Web.Get("AutoDailTask.ashx", "enterid=" + enter + "&logname=" + Uniq("nobody") + "&phone=" + Phone() + "&dialtype=1").Body);
            // another enterprise
            Assert.Equal("参数不合法！", Web.Get("AutoDailTask.ashx", "enterid=99999999&logname=" + agent + "&phone=" + Phone() + "&dialtype=1").Body);
        }

        [Fact]
        public void DialTask_Words_SpokenToWavAndSmsQueued()
        {
            // Run is appended so the SMS content is specific to this run and can be compared
            // exactly.
            string agent = NewUser(), phone = Phone(), words = "您好，您的快递已到，请取件 " + Run;
            // dialtype 4 with sendmsg=1 and datatype=json. The answer is a JSON array carrying
            // phonenumber and taskdetailid instead of the comma text.
            var r = Web.PostForm("AutoDailTask.ashx", "", "enterid=" + EnterId() + "&logname=" + agent + "&phone=" + phone
                + "&dialtype=4&words=" + Q(words) + "&sendmsg=1&datatype=json");

            var item = First(r.Body);
            Assert.Equal(phone, (string)item["phonenumber"]);
            var voc = Db.Scalar("select t.Voicepath from tbl_autodialtask t join tbl_autodialtaskdetail d on d.TaskID=t.Id where d.Id=@p0",
                (string)item["taskdetailid"]).ToString();
            // the text-to-speech service (stubs/autoport.py) answered the path of a real .wav
            Assert.EndsWith(".wav", voc);
            // The path is read from the test machine's own disk, so server and tests must share
            // one file system.
            var wav = File.ReadAllBytes(voc);
            // In a WAV file, bytes 8 to 11 read "WAVE". Requiring more than 1000 bytes rules out a
            // file holding only a header.
            Assert.True(wav.Length > 1000 && System.Text.Encoding.ASCII.GetString(wav, 8, 4) == "WAVE", voc);

            var sms = Db.Rows("select content,state,type from tbl_sendsms where phone=@p0", phone);
            Assert.Single(sms.Rows);
            Assert.Equal(words, sms.Rows[0]["content"]);
            Assert.Equal(2, sms.Rows[0]["state"]);     // waiting for the SMS sender

            // dial type 5 speaks the words as the content voice
            item = First(Web.PostForm("AutoDailTask.ashx", "", "enterid=" + EnterId() + "&logname=" + agent + "&phone=" + Phone()
                + "&dialtype=5&words=" + Q(words) + "&datatype=json").Body);
            var task = Db.Rows("select t.Voicepath,t.ContentVocPath from tbl_autodialtask t join tbl_autodialtaskdetail d on d.TaskID=t.Id where d.Id=@p0",
                (string)item["taskdetailid"]).Rows[0];
            // In type 5 the spoken words go to ContentVocPath and Voicepath is left empty, unlike
            // type 4, which filled Voicepath.
            Assert.Equal("", task["Voicepath"]);
            Assert.EndsWith(".wav", task["ContentVocPath"].ToString());
        }

        [Fact]
        public void DialTask_FetchRecording()
        {
            // A detail id far above those created through AutoDailTask, varying by run and by
            // call. For example, Run 67890123 gives 6789012 plus 2 × seq. The step of 2 keeps
            // every id from this formula at one parity, so detailId + 1 is never one of them.
            int detailId = 800000000 + int.Parse(Run) / 10 + (++seq) * 2;
            Db.Execute("INSERT INTO tbl_callrecord(AutodialTaskDetailid,Calltime,VoiceName) VALUES(@p0,35,'/rec/i7.wav')", detailId);
            // A recording is looked up by detail id and answered as "0,<Calltime>,<VoiceName>". An
            // id with no record answers -1.
            Assert.Equal("0,35,/rec/i7.wav", Web.Get("AutoDailTask.ashx", "recordID=" + detailId).Body);
            Assert.Equal("-1", Web.Get("AutoDailTask.ashx", "recordID=" + (detailId + 1)).Body);
        }

        // ---- 2. handle/task/*.ashx

        [Fact]
        public void TaskState_LiveAndHistory()
        {
            string agent = NewUser(), phone = Phone();
            // A task just created is still in the live tables, so both handlers answer from them.
            var id = NewTask(agent, phone)[0];

            var d = First(Web.Get("handle/task/DetailTaskstate.ashx", "taskdetailid=" + id).Body);
            Assert.Equal("0", (string)d["errno"]);
            Assert.Equal(phone, (string)d["data"][0]["phone"]);
            Assert.Equal("0", (string)d["data"][0]["state"]);

            var t = First(Web.Get("handle/task/taskstate.ashx", "taskdetailid=" + id).Body);
            Assert.Equal("0", (string)t["errno"]);
            Assert.Equal("HTTP_Dial", (string)t["data"][0]["taskname"]);
            // dialtype comes back as the text "1", the value NewTask sent.
            Assert.Equal("1", (string)t["data"][0]["dialtype"]);
            Assert.Equal(Db.Scalar("select TaskID from tbl_autodialtaskdetail where Id=@p0", id).ToString(), (string)t["data"][0]["taskid"]);

            // a task the dialer has moved to the history tables
            int hid = 900000000 + int.Parse(Run) / 10 + (++seq) * 2000;
            // The task and its detail share one id in the history tables. The name is stored
            // through gb2312_iso8859, so taskstate has to convert it back for the JSON to equal
            // the original text.
            Db.Execute("INSERT INTO tbl_autodialtask_history(Id,EnterID,TaskName,Workstatus,PickSet) VALUES(@p0,1,@p1,1,4)", hid, MyCode.gb2312_iso8859("历史任务"));
            // Status 2 in the history detail and Workstatus 1 in the history task are what the two
            // handlers report as state below.
            Db.Execute("INSERT INTO tbl_autodialtaskdetail_history(Id,EnterID,TaskID,Phone,UserID,Status) VALUES(@p0,1,@p0,@p1,@p2,2)", hid, phone, agent);
            d = First(Web.Get("handle/task/DetailTaskstate.ashx", "taskdetailid=" + hid).Body);
            Assert.Equal("2", (string)d["data"][0]["state"]);
            t = First(Web.Get("handle/task/taskstate.ashx", "taskdetailid=" + hid).Body);
            Assert.Equal("历史任务", (string)t["data"][0]["taskname"]);
            Assert.Equal("1", (string)t["data"][0]["state"]);

            // refused ids
            foreach (var bad in new[] { "abc", "0", (hid + 1000).ToString() })
                foreach (var h in new[] { "DetailTaskstate", "taskstate" })
                    Assert.Equal("-1", (string)First(Web.Get("handle/task/" + h + ".ashx", "taskdetailid=" + bad).Body)["errno"]);
        }

        [Fact]
        public void ResubmitTask_CopiesTaskUsersAndNumbers()
        {
            string agent = NewUser(), p1 = Phone(), p2 = Phone();
            // One task with two numbers. Resubmitting from either detail copies the whole task, so
            // both phones come back in order.
            var ids = NewTask(agent, p1, p2);
            var oldTask = Db.Scalar("select TaskID from tbl_autodialtaskdetail where Id=@p0", ids[0]);

            var r = First(Web.Get("handle/task/resubmitTask.ashx", "taskdetailid=" + ids[1] + "&logname=" + agent + "&taskname=" + Q("重发一次")).Body);
            Assert.Equal("0", (string)r["errno"]);
            var copies = ((JArray)r["data"]).Select(x => (string)x["phone"]).ToArray();
            Assert.Equal(new[] { p1, p2 }, copies);
            var newId = (string)r["data"][0]["taskdetailid"];
            var newTask = Db.Scalar("select TaskID from tbl_autodialtaskdetail where Id=@p0", newId);
            // The copy is a new task, and the resubmitting agent is linked to it exactly once in
            // tbl_autodialuser.
            Assert.NotEqual(oldTask, newTask);
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("select count(*) from tbl_autodialuser where TaskID=@p0 and UserID=@p1", newTask, agent)));
            // the new task's name round-trips through taskstate
            Assert.Equal("重发一次", (string)First(Web.Get("handle/task/taskstate.ashx", "taskdetailid=" + newId).Body)["data"][0]["taskname"]);

            // without a name the copy is called <name>-RP<n>
            r = First(Web.Get("handle/task/resubmitTask.ashx", "taskdetailid=" + ids[0] + "&logname=" + agent).Body);
            // Without a taskname the copy is named after its source: HTTP_Dial, then "-RP", then
            // digits.
            var name = Db.Scalar("select t.TaskName from tbl_autodialtask t join tbl_autodialtaskdetail d on d.TaskID=t.Id where d.Id=@p0",
                (string)r["data"][0]["taskdetailid"]).ToString();
            Assert.Matches("^HTTP_Dial-RP[0-9]+$", name);

            // an unknown agent, and a task that is no longer waiting
            Assert.Equal("-1", (string)First(Web.Get("handle/task/resubmitTask.ashx", "taskdetailid=" + ids[0] + "&logname=" + Uniq("nobody")).Body)["errno"]);
            // Workstatus 2 takes the source task out of the waiting state, and resubmitting it is
            // then refused with errno -1.
            Db.Execute("UPDATE tbl_autodialtask SET Workstatus=2 WHERE Id=@p0", oldTask);
            Assert.Equal("-1", (string)First(Web.Get("handle/task/resubmitTask.ashx", "taskdetailid=" + ids[0] + "&logname=" + agent).Body)["errno"]);
        }

        [Fact]
        public void UpdateTaskState_EachAllowedStatus()
        {
            var id = NewTask(NewUser(), Phone())[0];
            var taskId = Db.Scalar("select TaskID from tbl_autodialtaskdetail where Id=@p0", id);
            // Statuses 2, 3 and 4 are each accepted, then 0 returns the task to waiting. Each
            // success answers the same empty-data JSON, and the column takes the value sent.
            foreach (var w in new[] { 2, 3, 4, 0 })
            {
                Assert.Equal("[{\"errno\":\"0\",\"data\":[]}]", Web.Get("handle/task/updateTaskState.ashx", "taskdetailid=" + id + "&workstatus=" + w).Body);
                Assert.Equal(w, Db.Scalar("select Workstatus from tbl_autodialtask where Id=@p0", taskId));
            }
            // Status 1, a non-number and a missing workstatus are each refused. The check that
            // follows shows the last accepted value, 0, was kept.
            foreach (var q in new[] { "workstatus=1", "workstatus=x", "" })
                Assert.Equal("-1", (string)First(Web.Get("handle/task/updateTaskState.ashx", "taskdetailid=" + id + "&" + q).Body)["errno"]);
            Assert.Equal(0, Db.Scalar("select Workstatus from tbl_autodialtask where Id=@p0", taskId));
        }

        // ---- 3. handle/trunk/list.ashx

        [Fact]
        public void TrunkList_ByType()
        {
            // A base that steps by 3 per seq, so no, no + 1 and no + 2 belong to this call alone
            // within a run.
            int no = 100000000 + int.Parse(Run) + (++seq) * 3;
            string seats = NewUser() + "," + NewUser(), picker = NewUser();
            // Three channels, each with its own phone number: no and no + 1 of channelType 0, and
            // no + 2 of channelType 2.
            Db.Execute("INSERT INTO call_status(no,channelType,phonum) VALUES(@p0,0,'0755100'),(@p1,0,'0755101'),(@p2,2,'0755102')", no, no + 1, no + 2);
            // Channel no is bound with TrunksType 0 and the two seats as username, and channel no
            // + 1 with TrunksType 1 and no seats. Both bindings carry picker as Userid.
            Db.Execute("INSERT INTO tbl_channelbind(Userid,no,TrunksType,username) VALUES(@p1,@p0,0,@p2),(@p1,@p3,1,'')", no, picker, seats, no + 1);
            // The type-2 channel no + 2 is linked to picker with extension 8102.
            Db.Execute("INSERT INTO tbl_userpicksort(channel,UserID,Extension,EnterID) VALUES(@p0,@p1,'8102',400)", no + 2, picker);

            var c = First(Web.Get("handle/trunk/list.ashx", "type=0&no=" + no).Body)["data"][0];
            Assert.Equal("0755100", (string)c["trunknumber"]);
            Assert.Equal("2", (string)c["channelmode"]);            // bound to seats
            Assert.Equal(seats, (string)c["bindseatlist"]);
            c = First(Web.Get("handle/trunk/list.ashx", "type=1&no=" + (no + 1)).Body)["data"][0];
            Assert.Equal("1", (string)c["channelmode"]);
            Assert.Equal("", (string)c["bindseatlist"]);
            c = First(Web.Get("handle/trunk/list.ashx", "type=2&no=" + (no + 2)).Body)["data"][0];
            Assert.Equal("2", (string)c["type"]);
            Assert.Equal(picker, (string)c["logname"]);
            Assert.Equal("8102", (string)c["Extension"]);
            // a type-2 channel is no type-1 channel; bad arguments
            foreach (var q in new[] { "type=1&no=" + (no + 2), "type=3", "type=", "no=0" })
                Assert.Equal("-1", (string)First(Web.Get("handle/trunk/list.ashx", q).Body)["errno"]);
        }

        // ---- 4. ordernotice.ashx

        [Fact]
        public void OrderNotice_ChecksThenStores()
        {
            // The agent's password is secret7, and the account names a new enterprise row that the
            // stored order must point to.
            string account = Uniq("acc"), agent = NewUser("secret7"), orderno = Uniq("WO");
            Db.Execute("INSERT INTO tbl_enterpriseu(Acount) VALUES(@p0)", account);
            // The base form lacks password and describe. Each refusal below adds fields, or alters
            // the account or the password.
            string form = "entername=" + account + "&logname=" + agent + "&orderno=" + orderno + "&url1=" + Q("http://files.example/a.png");

            // Each refusal answers its own error text word for word, and the count check shows
            // none of them wrote a row.
            Assert.Equal("error:password not be empty", Web.PostForm("ordernotice.ashx", "", form + "&describe=x").Body);
            Assert.Equal("error:describe not be empty", Web.PostForm("ordernotice.ashx", "", form + "&password=secret7").Body);
            Assert.Equal("error:renrovel number isn't current",
                Web.PostForm("ordernotice.ashx", "", form.Replace(account, account + "x") + "&password=secret7&describe=x").Body);
            Assert.Equal("error:username or password isn't current", Web.PostForm("ordernotice.ashx", "", form + "&password=wrong&describe=x").Body);
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from tbl_ordernotice where orderno=@p0", orderno)));

            // Success answers the literal text [{'state':'OK'}] in single quotes, so it is
            // compared as a string rather than parsed as JSON.
            Assert.Equal("[{'state':'OK'}]", Web.PostForm("ordernotice.ashx", "", form + "&password=secret7&describe=" + Q("打印机卡纸")).Body);
            // The join back to tbl_enterpriseu shows that enterid is the new account's id. url and
            // describe are stored as sent, with status 0.
            var row = Db.Rows("select o.url,o.`describe`,o.status,e.Acount from tbl_ordernotice o join tbl_enterpriseu e on e.Id=o.enterid where o.orderno=@p0", orderno).Rows[0];
            Assert.Equal(account, row["Acount"]);
            Assert.Equal("http://files.example/a.png", row["url"]);
            Assert.Equal("打印机卡纸", row["describe"]);
            Assert.Equal(0, row["status"]);
        }

        // ---- 5. weibomsg.aspx

        [Fact]
        public void WeiboWebhook_StoresMessageForTheAgent()
        {
            // Prefixes 9 and 8 make all-digit ids, which Msg writes unquoted as the numeric
            // sender_id.
            string friend = Uniq("9"), stranger = Uniq("8"), agent = NewUser();
            Db.Execute("INSERT INTO tbl_weibo_friend(idstr,screen_name,logname) VALUES(@p0,'粉丝甲',@p1)", friend, agent);
            // An active on-duty row is added so at least one exists. The expected agent is the
            // active row with the lowest id, which may come from an earlier run.
            Db.Execute("INSERT INTO tbl_onduty(IsActive,Userid) VALUES(1,@p0)", NewUser());
            var onduty = Db.Scalar("select Userid from tbl_onduty where IsActive=1 order by id asc").ToString();

            // The text is pasted into the JSON unescaped, so it must not hold double quotes or
            // backslashes.
            string Msg(string sender, string text) => "{\"type\":\"text\",\"receiver_id\":1900000001,\"sender_id\":" + sender
                + ",\"created_at\":\"Sun Dec 13 21:45:07 +0800 2026\",\"text\":\"" + text + "\",\"data\":\"\"}";
            Assert.Equal(200, Web.PostJson("weibomsg.aspx", "", Msg(friend, "你好，在吗")).Status);
            Assert.Equal(200, Web.PostJson("weibomsg.aspx", "", Msg(stranger, "it's me")).Status);

            // The friend's message takes its sender_name and logname from the tbl_weibo_friend
            // row.
            var a = Db.Rows("select * from tbl_weibochatlist where sender_id=@p0", friend).Rows[0];
            Assert.Equal("你好，在吗", a["content"]);
            Assert.Equal("粉丝甲", a["sender_name"]);
            Assert.Equal(agent, a["logname"]);            // the friend's agent
            Assert.Equal("1900000001", a["receiver_id"]);
            Assert.Equal("text", a["msgtype"]);
            // created_at carries a +0800 offset and is stored as the server's local time. The
            // stored value is parsed with zh-CN rules and compared with the same instant converted
            // to local time.
            Assert.Equal(DateTimeOffset.Parse("2026-12-13T21:45:07+08:00").LocalDateTime,
                DateTime.Parse(a["logdate"].ToString(), System.Globalization.CultureInfo.GetCultureInfo("zh-CN")));
            var b = Db.Rows("select * from tbl_weibochatlist where sender_id=@p0", stranger).Rows[0];
            // The apostrophe is stored exactly as sent.
            Assert.Equal("it's me", b["content"]);
            Assert.Equal(onduty, b["logname"]);           // nobody's friend: the agent on duty
        }
    }
}
