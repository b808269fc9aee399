using FreeRedis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using System.Web;

public class ImClient
{
    protected RedisClient _redis;
    protected string[] _servers;
    protected string _redisPrefix;
    protected string _pathMatch;
    protected string _authserver;
    public EventHandler<ImSendEventArgs> OnSend;
    public string[] viewdevice = { "1", "2" };//设备类型ID  在 userlogin sql中定义 

    /// <summary>
    /// Instance initializers run before the constructor body, so a missing appSettings key throws
    /// NullReferenceException on construction.
    /// </summary>
    string Adminbackstage = System.Configuration.ConfigurationManager.AppSettings["Adminbackstage"].ToString();
    string Adminport = System.Configuration.ConfigurationManager.AppSettings["Adminport"].ToString();
    string headimgUrl = System.Configuration.ConfigurationManager.AppSettings["uploadUrl"].ToString();

    public ImClient(ImClientOptions options)
    {
        if (options.Redis == null) throw new ArgumentException("ImClientOptions.Redis 参数不能为空");
        // A null Servers array makes Any throw ArgumentNullException.
        if (!options.Servers.Any()) throw new ArgumentException("ImClientOptions.Servers 参数不能为空");

        _redis = options.Redis;
        _servers = options.Servers;
        // With the default "/ws" the prefix is "wsim_ws", so keys look like
        // "wsim_wsMemberList42-1".
        _redisPrefix = "wsim" + (options.PathMatch ?? "/ws").Replace('/', '_');
        _pathMatch = options.PathMatch ?? "/ws";
        _authserver = options.AuthServer;
    }
    /// <summary>
    /// 客户端离开频道
    /// </summary>
    /// <param name="userID"></param>
    /// <param name="fromdevice"></param>
    /// <param name="websocketId"></param>
    public void LeaveChan(string userID, string fromdevice, string websocketId)
    {
        var lstchanid = GetChanListByClientId(userID, fromdevice);
        // With no channels the method returns before any deletes, so the Client key stays.
        if (lstchanid == null || !lstchanid.Any()) return;
        // The clientID is read before the pipe runs, because the pipe deletes by it.
        var clientID = _redis.HGet(_redisPrefix + "MemberList" + userID + "-" + fromdevice, "clientID");
        using (var pipe = _redis.StartPipe())
        {
            pipe.Del(_redisPrefix + "Chanlist" + userID + "-" + fromdevice);//从频道列表中移除
            pipe.Del(_redisPrefix + "Client" + clientID);
            foreach (var chan in lstchanid)
            {
                // The member is not removed. Its field stays in the channel hash with a fresh
                // random GUID, so HVals-based fan-out targets a GUID that no client holds.
                // HKeys-based readers, such as the read-receipt lists and ResetUnreadChanMsg,
                // still see the user.
                pipe.HSet($"{_redisPrefix}Chan{chan}-{fromdevice}", userID, Guid.NewGuid().ToString());//移除频道的客户端
            }
            pipe.EndPipe();
        }
    }

    protected string SelectServer(Guid clientId)
    {
        // The "N" format is 32 hex digits, and Substring(28) takes the last 4, which gives
        // 0..65535. The modulo then keeps each client on the same server. For example, a GUID
        // ending in 00ff gives 255 and picks index 1 with two servers. Guid.Empty ends in 0000 and
        // always picks the first server.
        var svrIndex = int.Parse(clientId.ToString("N").Substring(28), System.Globalization.NumberStyles.HexNumber) % _servers.Length;
        if (svrIndex >= _servers.Length) svrIndex = 0;
        return _servers[svrIndex];
    }
    /// <summary>
    /// 客户端连接前调用此方法告诉SDK会在哪台服务器Connect，返回临时的websocket链接地址
    /// </summary>
    /// <param name="clientId">用户身份标识，一般填写用户id，如果前端无用户信息也必须生成一个随机的Guid作为身份</param>
    /// <param name="clientMetaData">向用户提供的额外数据，这个数据存储于redis，客户端连接成功时会给你tag查询</param>
    /// <returns>返回临时的websocket链接地址</returns>
    public string PrevConnectServer(Guid clientId, string clientMetaData, out string tokeninto)
    {
        var serverIp = SelectServer(clientId);
        // Four GUIDs without dashes make a 128-character hex token.
        var token = $"{Guid.NewGuid()}{Guid.NewGuid()}{Guid.NewGuid()}{Guid.NewGuid()}".Replace("-", "");
        // The token expires after 120 seconds, so the client must connect within that window.
        // Newtonsoft writes the tuple as Item1 and Item2.
        _redis.Set(_redisPrefix + "Token" + token, JsonConvert.SerializeObject((clientId, clientMetaData)), 120);

        // Hands the caller the same JSON the token now maps to.
        tokeninto = _redis.Get(_redisPrefix + "Token" + token); 
        return $"ws://{serverIp}{_pathMatch}?token={token}";
    }

    /// <summary>
    /// 向客户端发送数据（或者自定义格式文本）
    /// </summary>
    /// <param name="senderClientId">发送者客户端id（未知填写Guid.Empty）</param>
    /// <param name="receiveClientId">接收者客户端id</param>
    /// <param name="message">发送内容，可以实现重写对象拓展[SERIALIZE(content)]方法，解决应用程序自定义序列化问题</param>
    /// <param name="receipt">是否回执，客户端接收数据后会返回 ack 文本</param>
    public void SendMessage(Guid senderClientId, IEnumerable<Guid> receiveClientId, object message, bool receipt = false)
    {//先转换为数组，有可能是个Select表达式树，可能会执行多次
        receiveClientId = receiveClientId.Distinct().ToArray();
        var sendEvents = new Dictionary<string, ImSendEventArgs>();
        foreach (var cid in receiveClientId)
        {
            var serverIp = SelectServer(cid);
            // One event per server; each recipient is appended to its server's list.
            if (!sendEvents.ContainsKey(serverIp)) sendEvents.Add(serverIp,
                new ImSendEventArgs(serverIp, senderClientId, message, receipt));
            sendEvents[serverIp].ReceiveClientId.Add(cid);
        }
        foreach (var send in sendEvents.Values)
        {
            // OnSend runs outside the try, so an exception thrown by a handler stops the remaining
            // groups from being published.
            OnSend?.Invoke(this, send);
            try
            {
                // Every group is published on the same channel. Grouping by server only decides
                // how many publishes are made and which ids travel in each. Newtonsoft writes the
                // tuple as Item1..Item4: sender, receiver list, message, receipt flag.
                _redis.Publish($"{_redisPrefix}Server_server", JsonConvert.SerializeObject((
                senderClientId,
                send.ReceiveClientId,
                message,
                send.Receipt
                )));
            }
            catch (Exception ex)
            {
                // A failed publish is only logged, and the loop carries on with the next server
                // group.
                WriteLog("Publish Exception", ex.Message, "SendMessage");
            }
        }
    }

    /// <summary>
    /// 根据几种在线的客户端列表
    /// </summary>
    /// <returns>客户端id</returns>
    public IEnumerable<Guid> GetClientListByOnline()
    {
        // Fields that are not GUIDs are dropped.
        return _redis.HKeys($"{_redisPrefix}Online").Select(a => Guid.TryParse(a, out var guid) ? guid : Guid.Empty).Where(a => a != Guid.Empty);
    }

    /// <summary>
    /// 客户端是否在线
    /// </summary>
    /// <param name="clientId">客户端id</param>
    /// <returns>true:在线/false:离线</returns>
    public bool HasOnline(Guid clientId)
    {
        // Only a count above zero means online.
        return _redis.HGet<int>($"{_redisPrefix}Online", clientId.ToString()) > 0;
    }

    public bool HasOnline(string userID,string fromdevice)
    {
       string clientid= _redis.HGet(_redisPrefix + "MemberList" + userID + "-" + fromdevice, "clientID");
        Guid clientId; 
        // An empty or non-GUID clientID counts as offline.
        return !string.IsNullOrEmpty(clientid)&&  Guid.TryParse(clientid,out clientId)  && HasOnline(clientId);
    }

    static Guid ToClientGuid(string clientId)
    {
        // Returns Guid.Empty for null or invalid text. The send paths pass this as the sender when
        // the clientID is unknown.
        if (!Guid.TryParse(clientId, out var cidGuid)) return Guid.Empty; return cidGuid;
    }
    /// <summary>
    /// 自定义事件总线
    /// </summary>
    /// <param name="offline"></param>
    public void EventBus(Action<(Guid clientId, string clientMetaData)> offline)
    {
        var chanOffline = $"evt_{_redisPrefix}Offline";
        _redis.Subscribe(chanOffline, (chan, msg) =>
        {
        });
    }

    /// <summary>
    /// 加入频道用户初始化频道
    /// redis里面的频道chan小写
    /// </summary>
    /// <param name="userID"></param>
    /// <param name="chan"></param>
    /// <param name="fromDevice"></param>
    public void InitChanMembers(string chan, string userID, string fromdevice)
    {

        // A generated GUID is written only into the channel hash. MemberList is not updated, so
        // the next call generates another one.
        var clientID = string.IsNullOrEmpty(_redis.HGet(_redisPrefix + "MemberList" + userID + "-" + fromdevice, "clientID")) ? Guid.NewGuid().ToString() : _redis.HGet(_redisPrefix + "MemberList" + userID + "-" + fromdevice, "clientID");
        _redis.HSet(_redisPrefix + "Chan" + chan + "-" + fromdevice, userID, clientID);
    }


    /// <summary>
    /// 从频道移除对应的用户
    /// </summary>
    /// <param name="chan"></param>
    /// <param name="userID"></param>
    /// <param name="fromdevice"></param>
    public void DeleteChanMembers(string chan, string userID, string fromdevice)
    {
        _redis.HDel(_redisPrefix + "Chan" + chan + "-" + fromdevice, userID);
    }


    /// <summary>
    /// 获取频道所有用户
    /// </summary>
    /// <param name="chan"></param>
    /// <param name="userID"></param>
    /// <param name="fromdevice"></param>
    public string[] GetChanMembers(string chan, string userID, string fromdevice)
    {
        // The values are clientIDs; the field names are user IDs.
        return _redis.HVals(_redisPrefix + "Chan" + chan + "-" + fromdevice).ToArray();
    }


    public string GetChanMembersByuserID(string chan, string userID, string fromdevice)
    {
        return _redis.HGet(_redisPrefix + "Chan" + chan + "-" + fromdevice, userID);
    }

    /// <summary>
    /// 初始化用户
    /// </summary>
    public void InitMember(string memberobj,string fromdevice)
    {
        var obj=JObject.Parse(memberobj); 
        // This is the device-less profile hash. The per-device hash "MemberList{id}-{device}"
        // holds the clientID and counters. Each field is a separate write.
        _redis.HSet(string.Format("{0}MemberList{1}", _redisPrefix, obj["id"]), "userid", obj["id"]);
        _redis.HSet(string.Format("{0}MemberList{1}", _redisPrefix, obj["id"]), "username", obj["username"]);
        _redis.HSet(string.Format("{0}MemberList{1}", _redisPrefix, obj["id"]), "department", obj["department"]);
        // The input property "sign" is stored as "signremark".
        _redis.HSet(string.Format("{0}MemberList{1}", _redisPrefix, obj["id"]), "signremark", obj["sign"]);
        _redis.HSet(string.Format("{0}MemberList{1}", _redisPrefix, obj["id"]), "avatar", obj["avatar"]);
        _redis.HSet(string.Format("{0}MemberList{1}", _redisPrefix, obj["id"]), "usertype", obj["usertype"]); 
        _redis.HSet(string.Format("{0}MemberList{1}", _redisPrefix, obj["id"]), "belonguserid", obj["belonguserid"]);
    }



    /// <summary>
    /// 加入频道
    /// lstlower小写是以频道存储 hash chan+频道key  网页端Lstlower  手机端的lstmac
    /// </summary>
    /// <param name="userID"></param>
    /// <param name="chan">频道名 跟sql中一致 不需要传递前缀  </param>
    /// <param name="fromdevice"></param>
    public void JoinChan(string userID, string chan, string fromdevice)
    {
        // Reuses the device's clientID when one is stored; otherwise a new GUID is used.
        var clientID = string.IsNullOrEmpty(_redis.HGet(_redisPrefix + "MemberList" + userID + "-" + fromdevice, "clientID")) ? Guid.NewGuid().ToString() : _redis.HGet(_redisPrefix + "MemberList" + userID + "-" + fromdevice, "clientID");
        using (var pipe = _redis.StartPipe())
        {
            pipe.HSet(_redisPrefix + "Chan" + chan + "-" + fromdevice, userID, clientID.ToString());//加入频道的客户端
            // The value 0 is a placeholder; only the field names are read back.
            pipe.HSet(_redisPrefix + "Chanlist" + userID + "-" + fromdevice, chan, 0);//客户所在频道列表
            // This is the reverse lookup from clientID to userID.
            pipe.Set(_redisPrefix + "Client" + clientID.ToString(), userID);

            pipe.EndPipe();
        }
    }
    /// <summary>
    /// 获取当前频道中所有的成员CID列表
    /// </summary>
    /// <param name="chan"></param>
    /// <returns></returns>
    public Guid[]  GetChanClientList(string chan)
    {
        // The clientIDs of the channel's hash on each device; Guid.Parse throws FormatException on
        // any value that is not a GUID.
        return viewdevice.SelectMany(d => _redis.HVals(_redisPrefix + "Chan" + chan + "-" + d)).Select(a => Guid.Parse(a)).ToArray();
    }
    /// <summary>
    /// 清除在线成员中不在线的客户
    /// </summary>
    /// <param name="chan"></param>
    public void ClearChanClient(string chan)
    {

    }
    /// <summary>
    /// 获取频道列表
    /// </summary>
    /// <returns></returns>
    public IEnumerable<(string chan, long online)> GetChanList()
    {
        // ListChan maps channel names to online counts.
        return _redis.HGetAll<long>($"{_redisPrefix}ListChan").Select(a => (a.Key, a.Value));
    }
    public string[] GetChanListByClientId(string userID, string fromdevice)
    {
        return _redis.HKeys($"{_redisPrefix}Chanlist" + userID + "-" + fromdevice);
    }
    /// <summary>
    /// 获取当前频道在线人数
    /// </summary>
    /// <returns></returns>
    public long GetChanOnline(string chan)
    {
        return _redis.HGet<long>($"{_redisPrefix}ListChan", chan);
    }


    /// <summary>
    /// 记录频道最近消息
    /// </summary>
    /// <param name="SenderUserID"></param>
    /// <param name="chanID"></param>
    /// <param name="message"></param>
    public void AddNewChanChat(string SenderUserID, string chanID, object message, string fromdevice, JObject jObj)
    {
        var iMaxMessages = 10;
        // A missing timestamp or cid throws here, which SendChanMessage turns into "fail".
        string timestamp = jObj["timestamp"].ToString();
        string sCID = jObj["cid"].ToString();

        // Field keys are millisecond timestamps. As equal-length digit strings, their sorted order
        // is chronological, so index 0 below is the oldest record.
        var items = _redis.HGetAll<string>($"{_redisPrefix}Chan" + chanID + "Member" + SenderUserID + "-" + fromdevice).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1);
        var arrkeys = items.Select(u => u.Item1).ToArray();
        var valkeys = items.Select(u => u.Item2).ToArray();
        // At most 10 records are kept per sender, channel and device. At 10 entries the oldest is
        // removed before the new one is added, so the count stays at 10. Only one is removed per
        // call, so a hash already above 10 does not shrink.
        if (valkeys.Length >= iMaxMessages)
        {
            _redis.HDel(_redisPrefix + "Chan" + chanID + "Member" + SenderUserID + "-" + fromdevice, arrkeys[0]);
            // The read receipts of the evicted message are deleted with it.
            _redis.Del(_redisPrefix + "ChatCID" + valkeys[0]);
        }
        // A second message in the same millisecond overwrites the first record.
        _redis.HSet(_redisPrefix + "Chan" + chanID + "Member" + SenderUserID + "-" + fromdevice, timestamp, sCID);//记录成员聊天时间戳和CID

        var arrwebsocketId = _redis.HKeys(_redisPrefix + "Chan" + chanID + "-" + fromdevice);

    }


    public string SendChanMessage(string SenderUserID, string chanID, object message, string fromdevice, string opetype, string typeinfo)
    {
        try
        {
            var time = DateTimeToLongTimeStamp(DateTime.Now);


            var SenderwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID + "-" + fromdevice, "clientID");

            // message must be a JSON object string. Any other object becomes null here, and the
            // call ends in the catch with "fail".
            var jObj = JObject.Parse(message as string);
            jObj["timestamp"] = time;
            // This call must follow the timestamp assignment above, because AddNewChanChat reads
            // jObj["timestamp"] to key its record.
            AddNewChanChat(SenderUserID, chanID, message, fromdevice, jObj);

            jObj.Add(new JProperty("SenderEnterID", _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "EnterID") ?? ""));
            jObj.Add(new JProperty("SenderAvatar", _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "avatar") ?? ""));

            // JObject.Add throws when the property already exists. An incoming message that
            // already carries any of these names ends in "fail", whereas the indexer assignments
            // below overwrite instead.
            jObj.Add(new JProperty("UnreadmsgCounts", 0));
            jObj.Add(new JProperty("DeleteUnreadmsgCounts", 0));
            jObj.Add(new JProperty("DeleteATUnreadmsgCounts", 0));
            jObj.Add(new JProperty("onetimestampunread", 0));
            jObj.Add(new JProperty("ToGroupID", chanID));
            jObj.Add(new JProperty("todevice", fromdevice));
            jObj["sender"] = SenderwebsocketId;
            jObj["usertype"] = "EP";
            // jObj is changed per device and serialized inside the loop, so each device type
            // receives its own todevice value.
            for (var i = 0; i < viewdevice.Length; i++)
            {
                jObj["todevice"] = viewdevice[i];

                // The sender is excluded only by the clientID of the device it sent from. The
                // sender's entry in the other device hash holds a different clientID, so that
                // device still receives the message.
                var arrwebsocketId = _redis.HVals(_redisPrefix + "Chan" + chanID + "-" + viewdevice[i]).Where(a => a != SenderwebsocketId).ToArray();
                if (arrwebsocketId.Length != 0)
                {
                    // A value that fails to parse becomes Guid.Empty and stays in the list.
                    // SendMessage then routes it to the first server like any other id.
                    var clientId = arrwebsocketId.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();
                    SendMessage(ToClientGuid(SenderwebsocketId), clientId, JsonConvert.SerializeObject(jObj), false);

                }
            }

            return "success";
        }
        catch (Exception e)
        {
            // Any exception is swallowed and reported only as "fail".
            return "fail";
        }
    }

    public string SendChanMessage2(string SenderUserID, string chanID, object message, string fromdevice, string opetype)
    {
        try
        {
            var time = DateTimeToLongTimeStamp(DateTime.Now);

            var SenderwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID + "-" + fromdevice, "clientID");
            var jObj = JObject.Parse(message as string);
            jObj["timestamp"] = time;

            AddNewChanChat(SenderUserID, chanID, message, fromdevice, jObj);

            jObj.Add(new JProperty("SenderEnterID", _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "EnterID") ?? ""));
            jObj.Add(new JProperty("SenderAvatar", _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "avatar") ?? ""));
            jObj.Add(new JProperty("UnreadmsgCounts", 0));
            jObj.Add(new JProperty("DeleteUnreadmsgCounts", 0));
            jObj.Add(new JProperty("DeleteATUnreadmsgCounts", 0));
            jObj.Add(new JProperty("onetimestampunread", 0));
            jObj.Add(new JProperty("ToGroupID", chanID));
            jObj.Add(new JProperty("todevice", fromdevice));
            jObj["sender"] = SenderwebsocketId;
            jObj["usertype"] = "EP";

            string i = "2";
            jObj["todevice"] = i;
            // Only device type "2" is targeted. The stored record and the added fields are the
            // same as in SendChanMessage.
            var arrwebsocketId = _redis.HVals(_redisPrefix + "Chan" + chanID + "-" + i).Where(a => a != SenderwebsocketId).ToArray();
            if (arrwebsocketId.Length != 0)
            {
                var clientId = arrwebsocketId.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();

                SendMessage(ToClientGuid(SenderwebsocketId), clientId, JsonConvert.SerializeObject(jObj), false);


            }
            return "success";
        }
        catch (Exception e)
        {
            return "fail";
        }

    }


    private void SendMessage_Task1(JObject jObj, string SenderwebsocketId, string chanID)
    {
        string i = "1";
        jObj["todevice"] = i;
        var arrwebsocketId = _redis.HVals(_redisPrefix + "Chan" + chanID + "-" + i).Where(a => a != SenderwebsocketId).ToArray();
        if (arrwebsocketId.Length != 0)
        {
            var clientId = arrwebsocketId.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();

            SendMessage(ToClientGuid(SenderwebsocketId), clientId, JsonConvert.SerializeObject(jObj), false);

        }

    }
    private void SendMessage_Task2(JObject jObj, string SenderwebsocketId, string chanID)
    {
        string i = "2";
        jObj["todevice"] = i;
        var arrwebsocketId = _redis.HVals(_redisPrefix + "Chan" + chanID + "-" + i).Where(a => a != SenderwebsocketId).ToArray();
        if (arrwebsocketId.Length != 0)
        {
            var clientId = arrwebsocketId.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();

            SendMessage(ToClientGuid(SenderwebsocketId), clientId, JsonConvert.SerializeObject(jObj), false);

        }

    }
    private void SendMessage_Task3(JObject jObj, string SenderwebsocketId, string chanID)
    {
        // The upper bound is exclusive, so i takes only 1 and 2, the two device types.
        Parallel.For(1, 3, i =>
        {
            var device = i.ToString();
            jObj["todevice"] = device;
            var arrwebsocketId = _redis.HVals(_redisPrefix + "Chan" + chanID + "-" + device).Where(a => a != SenderwebsocketId).ToArray();
            if (arrwebsocketId.Length != 0)
            {
                var clientId = arrwebsocketId.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();

                SendMessage(ToClientGuid(SenderwebsocketId), clientId, JsonConvert.SerializeObject(jObj), false);

            }

        });

    }


    public string GetChanMsgReadedTotal(string SenderUserID, string chanID, string fromdevice)
    {
        List<ChanReadMember> lstRetlist = new List<ChanReadMember>();
        for (var i = 0; i < viewdevice.Length; i++)
        {
            // The fromdevice argument is overwritten, so both device types are always summed into
            // one list.
            fromdevice = viewdevice[i].ToString();

            var cids = _redis.HGetAll<string>(_redisPrefix + "Chan" + chanID + "Member" + SenderUserID + "-" + fromdevice).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).OrderBy(t => t.Item1).Select(u => u.Item2).ToArray();

            foreach (var item in cids)
            {
                ChanReadMember chanReadMember = new ChanReadMember();
                chanReadMember.chanid = chanID;
                chanReadMember.cid = item;
                // A receipt counts as read when its value contains "-1". ResetUnreadChanMsg writes
                // values of the form "{ms}-1".
                var items = _redis.HGetAll<string>(_redisPrefix + "ChatCID" + item).Select(a => (a.Key, a.Value)).Where(a => a.Item2.Contains("-1")).OrderBy(a => a.Item2);
                chanReadMember.readcounts = items.ToList().Count;
                // Only counts are returned here; the lists stay null.
                chanReadMember.unreadlist = null;
                chanReadMember.readlist = null;
                lstRetlist.Add(chanReadMember);
            }
        }
        return JsonConvert.SerializeObject(lstRetlist);
    }

    public string GetChanMsgReadedlist(string SenderUserID, string chanID, string fromdevice, string cid)
    {
        List<ChanReadMember> lstRetlist = new List<ChanReadMember>();
        ChanReadMember chanReadMember = new ChanReadMember();
        List<object> lstunread = new List<object>();
        List<object> lstread = new List<object>();
        chanReadMember.chanid = chanID;
        chanReadMember.cid = cid;
        //获取频道内所有用户
        var mbers = _redis.HKeys(_redisPrefix + "Chan" + chanID + "-" + fromdevice);
        var items = _redis.HGetAll<string>(_redisPrefix + "ChatCID" + cid).Select(a => (a.Key, a.Value)).Where(a => a.Item2.Contains("-1")).OrderBy(a => a.Item2);
        foreach (var item in items)
        {
            string thisuserid = item.Item1.ToString();
            string Nick = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "username");
            string avatar = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "avatar");
            string SignRemark = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "signremark");
            Nick = string.IsNullOrEmpty(Nick) ? thisuserid : Nick;
            // A missing avatar falls back to a fixed image under the uploadUrl setting.
            avatar = string.IsNullOrEmpty(avatar) ? headimgUrl + "/headimg/Head/212.png" : avatar;
            SignRemark = string.IsNullOrEmpty(SignRemark) ? thisuserid : SignRemark;
            string timestamp = _redis.HGet(_redisPrefix + "ChatCID" + cid, item.Item1.ToString());
            string[] lststamp = null;
            string readflag = "";
            if (string.IsNullOrEmpty(timestamp))
            { timestamp = ""; }
            if (timestamp.Contains("-"))
            {
                // Splitting on "-" gives [timestamp, flag], and index 1 exists because the value
                // contains a dash. For example, "123-1" yields flag "1".
                lststamp = Regex.Split(timestamp, "-", RegexOptions.IgnoreCase);
                if (lststamp.Length != 0)
                {
                    readflag = lststamp[1].ToString();
                }
            }
            else
            {
                readflag = timestamp;

            }
      
            if (readflag == "1")
            {
                chanReadMember.readcounts++;
                lstread.Add(new { ReadUserId = thisuserid, ReaduserName = Nick, Avatar = avatar, Remark = SignRemark });
            }
        }
        foreach (var item in mbers)
        {
            string thisuserid = item.ToString();
            // The sender and the "all" entry are never reported as unread.
            if (SenderUserID != item && "all" != item)
            {
                string Nick = _redis.HGet(_redisPrefix + "MemberList" + item, "username");
                string avatar = _redis.HGet(_redisPrefix + "MemberList" + item, "avatar");
                string SignRemark = _redis.HGet(_redisPrefix + "MemberList" + item, "signremark");
                Nick = string.IsNullOrEmpty(Nick) ? thisuserid : Nick;
                avatar = string.IsNullOrEmpty(avatar) ? headimgUrl + "/headimg/Head/212.png" : avatar;
                SignRemark = string.IsNullOrEmpty(SignRemark) ? thisuserid : SignRemark;
                string timestamp = _redis.HGet(_redisPrefix + "ChatCID" + cid, item.ToString());
                string[] lststamp = null;
                string readflag = "";
                // A member with no receipt, or with a receipt without a dash, counts as unread.
                if (!string.IsNullOrEmpty(timestamp) && timestamp.Contains("-"))
                {
                    lststamp = Regex.Split(timestamp, "-", RegexOptions.IgnoreCase);
                    if (lststamp.Length != 0)
                    {
                        readflag = lststamp[1].ToString();

                    }
                }
                else
                {
                    readflag = "0";
                }
                if (readflag == "0" && item != "all")
                {
                    chanReadMember.unreadcounts++;
                    lstunread.Add(new { ReadUserId = thisuserid, ReaduserName = Nick, Avatar = avatar, Remark = SignRemark });
                }
            }

        }
        chanReadMember.unreadlist = lstunread;
        chanReadMember.readlist = lstread;
        lstRetlist.Add(chanReadMember);
        return JsonConvert.SerializeObject(lstRetlist);
    }


    public string GetChanMsgReaded(string SenderUserID, string chanID, string fromdevice)
    {
        List<ChanReadMember> lstRetlist = new List<ChanReadMember>();
        // There is one entry per CID the sender stored on this device, oldest first.
        foreach (var cid in _redis.HGetAll<string>(_redisPrefix + "Chan" + chanID + "Member" + SenderUserID + "-" + fromdevice).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).OrderBy(t => t.Item1).Select(u => u.Item2).ToArray())
        {
            ChanReadMember chanReadMember = new ChanReadMember();
            List<object> lstunread = new List<object>();
            List<object> lstread = new List<object>();
            chanReadMember.chanid = chanID;
            chanReadMember.cid = cid;
            //已读人员
            var allcids = _redis.HGetAll<string>(_redisPrefix + "ChatCID" + cid);
            // Read receipts are the entries whose value contains "-1".
            var items = allcids.Select(a => (a.Key, a.Value)).Where(a => a.Item2.Contains("-1")).OrderBy(a => a.Item2);

            foreach (var item in items)
            {
                string thisuserid = item.Item1.ToString();
                string Nick = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "username");
                string avatar = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "avatar");
                string SignRemark = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "signremark");
                Nick = string.IsNullOrEmpty(Nick) ? thisuserid : Nick;
                avatar = string.IsNullOrEmpty(avatar) ? headimgUrl + "/headimg/Head/212.png" : avatar;
                SignRemark = string.IsNullOrEmpty(SignRemark) ? thisuserid : SignRemark;
                string timestamp = _redis.HGet(_redisPrefix + "ChatCID" + cid, item.Item1.ToString());
                string[] lststamp = null;
                string readflag = "";
                if (string.IsNullOrEmpty(timestamp))
                { timestamp = ""; }
                if (timestamp.Contains("-"))
                {
                    lststamp = Regex.Split(timestamp, "-", RegexOptions.IgnoreCase);
                    if (lststamp.Length != 0)
                    {
                        readflag = lststamp[1].ToString();

                    }
                }
                else
                {
                    readflag = timestamp;

                }

                if (readflag == "1")
                {
                    chanReadMember.readcounts++;
                    lstread.Add(new { ReadUserId = thisuserid, ReaduserName = Nick, Avatar = avatar, Remark = SignRemark });
                }

            }
            //未已读人员
            var items2 = allcids.Select(a => (a.Key, a.Value)).Where(a => a.Item2 == "0").OrderBy(a => a.Item1);
            foreach (var item in items2)
            {
                string thisuserid = item.Item1.ToString();
                string Nick = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "username");
                string avatar = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "avatar");
                string SignRemark = _redis.HGet(_redisPrefix + "MemberList" + item.Item1, "signremark");
                Nick = string.IsNullOrEmpty(Nick) ? thisuserid : Nick;
                avatar = string.IsNullOrEmpty(avatar) ? headimgUrl + "/headimg/Head/212.png" : avatar;
                SignRemark = string.IsNullOrEmpty(SignRemark) ? thisuserid : SignRemark;
                string timestamp = _redis.HGet(_redisPrefix + "ChatCID" + cid, item.Item1.ToString());
                string[] lststamp = null;
                string readflag = "";
                if (timestamp.Contains("-"))
                {
                    lststamp = Regex.Split(timestamp, "-", RegexOptions.IgnoreCase);
                    if (lststamp.Length != 0)
                    {
                        readflag = lststamp[1].ToString();

                    }
                }
                else
                {
                    readflag = timestamp;
                }
                if (readflag == "0" && item.Item1 != "all")
                {
                    chanReadMember.unreadcounts++;
                    lstunread.Add(new { ReadUserId = thisuserid, ReaduserName = Nick, Avatar = avatar, Remark = SignRemark });
                }

            }
            chanReadMember.unreadlist = lstunread;
            chanReadMember.readlist = lstread;
            lstRetlist.Add(chanReadMember);
        }
        return JsonConvert.SerializeObject(lstRetlist);
    }

    public string SendMemberMessageTH001TH002TH003(string SenderUserID, string toUserID, object message, bool isReceipt, string fromdevice, string opetype)
    {
        try
        {
            // The list ends with a comma, so Split also yields an empty entry. An empty
            // SenderUserID therefore counts as one of these senders too.
            var atsentorfrom = new System.Collections.Generic.List<string>("TH001,TH002,TH003,TH004,TH005,TH006,TH007,TH008,TH009,TH010,TH011,TH012,".Split(new char[] { ',' })).Contains(SenderUserID);
            var time = DateTimeToLongTimeStamp(DateTime.Now);
            //查询所有设备 分别推送

            var fstype = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "usertype");
            // For wechat senders, the sender clientID is taken from the recipient's device hash.
            var SenderwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + (fstype == "wechat" ? toUserID : SenderUserID) + "-" + fromdevice, "clientID");

            if (string.IsNullOrEmpty(SenderwebsocketId))
            {
                // The loop does not stop early, so the last device type other than fromdevice
                // wins. With the types "1" and "2" that is the single other one.
                for (var n = 0; n < viewdevice.Length; n++)
                {
                    if (viewdevice[n] != fromdevice)
                    {
                        SenderwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + (fstype == "wechat" ? toUserID : SenderUserID) + "-" + viewdevice[n].ToString(), "clientID");

                    }
                }

            }


            var jObj = JObject.Parse(message as string);
            jObj["timestamp"] = time;
            jObj.Add(new JProperty("SenderEnterID", _redis.HGet(_redisPrefix + "MemberList" + (fstype == "wechat" ? toUserID : SenderUserID), "EnterID") ?? ""));
            jObj.Add(new JProperty("SenderAvatar", _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "avatar") ?? ""));
            // senderNick, cid, opetype, msg, thirdpartyType and type must all be present. A
            // missing one throws, and the call is logged and returns "fail".
            string senderfrom = jObj["senderNick"].ToString();
            string qjcid = jObj["cid"].ToString();//CID
            string qjopetype = jObj["opetype"].ToString();//消息类型 add  revoke
            // msg is parsed as a JSON object. If it has no content property, the preview is empty.
            var qjmsgobj = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(jObj["msg"].ToString());
            string qjContent = qjmsgobj.ContainsKey("content") ? qjmsgobj["content"].ToString() : "";
            int maxMessages = 20;
            // The offline queue cap in effect is 10 entries per user and device.
            maxMessages = 10;
            //获取目的用户信息
            var userenterid = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "EnterID");
            var usernick = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "username");
            var useravatar = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "avatar");
            var userdept = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "department");
            if (jObj["thirdpartyType"].ToString() == "wechat")
            {
                if (jObj.ContainsKey("TouserEnterID_af"))
                {
                    jObj.Add(new JProperty("TouserEnterID", jObj["TouserEnterID_af"].ToString()));

                }
                else
                {
                    // Falls back to the sender's EnterID when the recipient has none.
                    jObj.Add(new JProperty("TouserEnterID", (string.IsNullOrEmpty(userenterid) ? (_redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "EnterID") ?? "") : userenterid)));

                }
                if (jObj.ContainsKey("TouserNick_af"))
                {
                    jObj.Add(new JProperty("TouserNick", jObj["TouserNick_af"].ToString()));

                }
                else
                {
                    jObj.Add(new JProperty("TouserNick", (string.IsNullOrEmpty(usernick) ? ("nil") : usernick.ToString())));

                }
                if (jObj.ContainsKey("TouserAvatar_af"))
                {
                    jObj.Add(new JProperty("TouserAvatar", jObj["TouserAvatar_af"].ToString()));

                }
                else
                {
                    jObj.Add(new JProperty("TouserAvatar", (string.IsNullOrEmpty(useravatar) ? ("nil") : useravatar.ToString())));

                } 

                // Senders in the TH list never raise counters, so they report "0".
                if (atsentorfrom)
                {
                    jObj.Add(new JProperty("UnreadmsgCounts", "0"));
                    jObj.Add(new JProperty("DeleteUnreadmsgCounts", "0"));
                }
                else
                {
                    // These counts are read from the recipient's hash for fromdevice only, before
                    // this message's increments. Each device branch below recomputes them.
                    jObj.Add(new JProperty("UnreadmsgCounts", GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                    jObj.Add(new JProperty("DeleteUnreadmsgCounts", GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));

                }
                jObj.Add(new JProperty("DeleteATUnreadmsgCounts", 0));
                jObj.Add(new JProperty("onetimestampunread", GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                jObj.Add(new JProperty("TouserDepartmentID", (string.IsNullOrEmpty(userdept) ? ("0") : userdept.ToString())));

            }
            else
            {
                if (!string.IsNullOrEmpty(userenterid))
                {
                    jObj.Add(new JProperty("TouserEnterID", userenterid));
                }
                else
                {
                    jObj.Add(new JProperty("TouserEnterID", (string.IsNullOrEmpty(userenterid) ? (_redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "EnterID") ?? "") : userenterid)));
                }

                jObj.Add(new JProperty("TouserNick", (string.IsNullOrEmpty(usernick) ? ("nil") : usernick.ToString())));

                jObj.Add(new JProperty("TouserAvatar", (string.IsNullOrEmpty(useravatar) ? ("nil") : useravatar.ToString())));
                if (atsentorfrom)
                {
                    jObj.Add(new JProperty("UnreadmsgCounts", "0"));
                    jObj.Add(new JProperty("DeleteUnreadmsgCounts", "0"));
                }
                else
                {
                    jObj.Add(new JProperty("UnreadmsgCounts", GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                    jObj.Add(new JProperty("DeleteUnreadmsgCounts", GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));

                }
                jObj.Add(new JProperty("DeleteATUnreadmsgCounts", 0));
                jObj.Add(new JProperty("onetimestampunread", GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                jObj.Add(new JProperty("TouserDepartmentID", (string.IsNullOrEmpty(userdept) ? ("0") : userdept.ToString())));

            }
            jObj.Add(new JProperty("todevice", fromdevice));
            jObj.Add(new JProperty("tomemberuserid", toUserID));

            jObj["sender"] = SenderwebsocketId;
            jObj["usertype"] = fstype;
            AddNewPrivateChat(SenderUserID, toUserID, message, fromdevice);
            // Recipients without an EnterID, outside wechat, take this path, and nothing is pushed
            // to them. Any opetype other than "add" returns success after only AddNewPrivateChat
            // has run.
            if (jObj["thirdpartyType"].ToString() != "wechat" && string.IsNullOrEmpty(userenterid))
            {
                //5存一份  接收的及 发送的

                if (opetype == "add")
                {
                    if (fstype == "EP") {
                         // Only EP senders are archived.
                         saveChat(_authserver, JsonConvert.SerializeObject(jObj));
                    }
#region OLD 
                    for (var i = 0; i < viewdevice.Length; i++)
                    {   //SenderwebsocketId
                        using (var pipe = _redis.StartPipe())
                        {
                            if (atsentorfrom)
                            {
                                // HIncrBy by 0 creates the counter at 0 when it is missing and
                                // leaves an existing value unchanged. Listed senders get the field
                                // without raising the count.
                                pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadprivate" + SenderUserID, 0);
                                pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreaddepartment" + userdept, 0);
                            }
                            else
                            {
                                pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadprivate" + SenderUserID, 1);
                                // The department counter is keyed by the sender's department.
                                // ResetUnreadPrivateMsg decrements the same field.
                                pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreaddepartment" + userdept, 1);
                            }

                            pipe.EndPipe();
                        }



                        if (!atsentorfrom)
                        {
                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lastcontentprivate" + SenderUserID, qjContent);
                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lastuserprivate" + SenderUserID, senderfrom);
                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lasttimestampinfoprivate" + SenderUserID, $"{time}");

                            _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lastcontentprivate" + toUserID, qjContent);
                            _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lastuserprivate" + toUserID, senderfrom); _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lasttimestampinfoprivate" + toUserID, $"{time}");
                        }


                        jObj["todevice"] = viewdevice[i];
                        // The offline queue per recipient and device is capped. At 10 entries the
                        // oldest is dropped before the new one is stored, so the size stays the
                        // same: 10 → 9 → 10.
                        var itemcount = _redis.HLen(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]);
                        if (Convert.ToInt32(itemcount) >= maxMessages)
                        {
                            // Flags that the recipient's queue overflowed for this sender.
                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadmarkprivate" + SenderUserID, 1);
                            // Ascending key order puts the oldest entry first, and that is the
                            // entry evicted.
                            var oldest = _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).OrderBy(a => a.Key).Select(a => (a.Key, a.Value)).ToArray().First();
                            string oldestKey = oldest.Item1;
                            var oldestMsg = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(oldest.Item2);
                            _redis.HDel(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], oldestKey);
                            string sdelteltime = "";
                            // The evicted entry must carry type and opetype, or the
                            // ConcurrentDictionary indexer throws KeyNotFoundException. Chan
                            // entries record the drop time under their ToUserID, private ones
                            // under their SenderUserID.
                            if (oldestMsg["type"].ToString() == "chanmsg" && oldestMsg["opetype"].ToString() == "add")
                            {
                                sdelteltime = oldestMsg["ToUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + sdelteltime, $"{time}");
                            }
                            if (oldestMsg["type"].ToString() == "privatemsg" && oldestMsg["opetype"].ToString() == "add")
                            {
                                sdelteltime = oldestMsg["SenderUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + sdelteltime, $"{time}");
                            }

                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();

                            // The field key is the message timestamp, so two messages in the same
                            // millisecond share one entry.
                            _redis.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }
                        else if (!atsentorfrom)
                        {
                            // This runs only below the cap and only for senders outside the TH
                            // list. TH senders below the cap store nothing.
                            var sText2 = "";
                            // The first-unread marker is the oldest queued timestamp, or this
                            // message's own timestamp when the queue is empty.
                            if (Convert.ToInt32(itemcount) == 0)
                            {
                                sText2 = $"{jObj["timestamp"]}";
                            }
                            else
                            {
                                sText2 = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(_redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Key).ToArray().First().Item2)["timestamp"].ToString();
                            }
                            if (jObj["type"].ToString() == "chanmsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "onetimestampunreadchan" + SenderUserID, sText2 ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + SenderUserID, $"{time}");
                            }
                            if (jObj["type"].ToString() == "privatemsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "onetimestampunreadprivate" + SenderUserID, sText2 ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + SenderUserID, $"{time}");
                            }

                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();

                            _redis.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }
                    }
                    #endregion
                }
                return "success";
            }
            //老用户
            var islocal = false;
            for (var i = 0; i < viewdevice.Length; i++)
            {
                jObj["todevice"] = viewdevice[i];
                // An empty clientID on a device is taken to mean the recipient is offline there.
                var userwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "clientID");
                var userstatus = _redis.HGet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "status");
                //5存一份  接收的及 发送的对应进入未读
                if (string.IsNullOrEmpty(userwebsocketId))
                {
#region 该人不存在
                    // Commands queued on the pipe only run at EndPipe, while the direct _redis
                    // calls below run at once. So the HLen below does not yet see this message's
                    // increments.
                    using (var pipe = _redis.StartPipe())
                    {
                        if (!atsentorfrom)
                        {
                            pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadprivate" + SenderUserID, 1);
                            pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreaddepartment" + userdept, 1);
                        }

                        var itemcount = _redis.HLen(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]);
                        if (Convert.ToInt32(itemcount) >= maxMessages)
                        {
                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadmarkprivate" + SenderUserID, 1);
                            var oldest = _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Key).ToArray().First();
                            string oldestKey = oldest.Item1;
                            var oldestMsg = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(oldest.Item2);
                            _redis.HDel(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], oldestKey);
                            string sdelteltime = "";
                            if (oldestMsg["type"].ToString() == "chanmsg" && oldestMsg["opetype"].ToString() == "add")
                            {
                                sdelteltime = oldestMsg["ToUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + sdelteltime, $"{time}");
                            }
                            if (oldestMsg["type"].ToString() == "privatemsg" && oldestMsg["opetype"].ToString() == "add")
                            {
                                sdelteltime = oldestMsg["SenderUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + sdelteltime, $"{time}");
                            }
                            pipe.EndPipe();
                            // EndPipe runs before the counters are read back, so the pushed
                            // UnreadmsgCounts includes this message's increment.
                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();

                            _redis.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }

                        else if (!atsentorfrom)
                        {
                            var sTextorigin = "";
                            if (Convert.ToInt32(itemcount) == 0)
                            {
                                sTextorigin = $"{jObj["timestamp"]}";
                            }
                            else
                            {
                                sTextorigin = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(_redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Key).ToArray().First().Item2)["timestamp"].ToString();

                            }

                            if (jObj["type"].ToString() == "chanmsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "onetimestampunreadchan" + SenderUserID, sTextorigin ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + SenderUserID, $"{time}");
                            }
                            if (jObj["type"].ToString() == "privatemsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "onetimestampunreadprivate" + SenderUserID, sTextorigin ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + SenderUserID, $"{time}");
                            }

                            pipe.EndPipe();
                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            pipe.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }
                        pipe.EndPipe();
                    }
#endregion
                }
                else
                {
#region 用户在线
                    //5存一份  接收的及 发送的对应进入未读      
                    if (!atsentorfrom)
                    {
                        using (var pipe = _redis.StartPipe())
                        {
                            // Messages to oneself do not raise the per-sender counter, but the
                            // department counter still rises.
                            if (toUserID != SenderUserID)
                            {
                                pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadprivate" + SenderUserID, 1); 
                            }
                            pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreaddepartment" + userdept, 1);
                            pipe.EndPipe();
                        } 
                    }  
                    if (!atsentorfrom)
                    {
                        jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                        jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                        jObj["DeleteATUnreadmsgCounts"] = "0";
                        jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                    }
                    // Messages to oneself are not queued.
                    var save = true;
                    if (toUserID == SenderUserID)
                    {
                        save = false;
                    }
                    if (save && !atsentorfrom)
                    {
                        _redis.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                    }

                    if (!atsentorfrom)
                    {
                        // The whole queue is sent oldest first, including the entry just stored.
                        // This method does not remove entries; NotifyMsgArrived deletes one by its
                        // timestamp key.
                        var offlineMsgs = _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray();
                        saveChat(_authserver, JsonConvert.SerializeObject(jObj));
                        // Records that this message was archived, so the fallback archive after
                        // the loop is skipped.
                        islocal = true;
                        var clientId = new[] { userwebsocketId }.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();
                        foreach (var item in offlineMsgs)
                        {
                            SendMessage(ToClientGuid(SenderwebsocketId), clientId, item, isReceipt);
                        }
                    }
                    #endregion
                }

                /* 5存一份  接收的及 发送的对应进入未读 */
                if (!atsentorfrom)
                {
                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lastcontentprivate" + SenderUserID, qjContent);
                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lastuserprivate" + SenderUserID, senderfrom);
                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lasttimestampinfoprivate" + SenderUserID, $"{time}");

                    _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lastcontentprivate" + toUserID, qjContent);
                    _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lastuserprivate" + toUserID, senderfrom);
                    _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lasttimestampinfoprivate" + toUserID, $"{time}");
                }
                /* 发信息者自己的其他设备也要同步存储 */
                if (!(viewdevice[i] == fromdevice) && fstype == "EP" && SenderUserID != "TA001"
                    && SenderUserID != "TH001" && SenderUserID != "TH002" && SenderUserID != "TH003")
                {
                    //其他设备存储信息
                    var mylastwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "clientID");
                    // Syncing to the sender's own other devices only applies to EP senders other
                    // than TA001, TH001, TH002 and TH003.
                    var mylaststatus = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "status");
                    //mylastwebsocketId为空证明自己也离线
                    if (string.IsNullOrEmpty(mylastwebsocketId))
                    {
                        // The sender's other device has no clientID, so the message goes into the
                        // sender's own offline queue for it.
                        var queue = _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i]);
                        var queuedMsgs = queue.Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray();

                        if (qjopetype == "revoke")
                        {
                            // A revoke deletes the oldest queued entry whose JSON text contains
                            // the revoked cid.
                            var revokedMsgs = queue.Select(a => (a.Key, a.Value)).Where(a => a.Item2.Contains(qjcid)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray();
                            if (revokedMsgs.Length != 0)
                            {
                                var recalltimestamp = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(revokedMsgs[0])["timestamp"].ToString();
                                _redis.HDel(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i], recalltimestamp);
                            }
                        }
                        // queuedMsgs was read before the revoke deletion, so it can still list the
                        // entry just removed. At 10 entries the oldest is dropped and the
                        // first-unread marker moves to the next one.
                        if (queuedMsgs.Length >= maxMessages)
                        {
                            var first = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(queuedMsgs[0]);
                            var firsttimestamp = first["timestamp"].ToString();
                            _redis.HDel(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i], firsttimestamp);


                            string sdelteltime = "";
                            if (first["type"].ToString() == "chanmsg" && first["opetype"].ToString() == "add")
                            {
                                sdelteltime = first["ToUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + sdelteltime, $"{time}");
                            }
                            if (first["type"].ToString() == "privatemsg" && first["opetype"].ToString() == "add")
                            {
                                sdelteltime = first["SenderUserID"].ToString();
                                // For private entries the counterpart is the other party. When the
                                // sender is this user, ToUserID is used instead.
                                if (SenderUserID == sdelteltime)
                                {
                                    sdelteltime = first["ToUserID"].ToString();
                                }
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + sdelteltime, $"{time}");

                            }

                            // queuedMsgs[1] exists because the length is at least 10 in this branch.
                            var second = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(queuedMsgs[1]);
                            var secondtimestamp = second["timestamp"].ToString();
                            if (second["type"].ToString() == "chanmsg" && second["opetype"].ToString() == "add")
                            {
                                var touser = second["ToUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "onetimestampunreadchan" + touser, secondtimestamp ?? "");
                            }
                            if (second["type"].ToString() == "privatemsg" && second["opetype"].ToString() == "add")
                            {
                                var touser = second["SenderUserID"].ToString();
                                if (SenderUserID == touser)
                                {
                                    touser = first["ToUserID"].ToString();
                                }
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "onetimestampunreadprivate" + touser, secondtimestamp ?? "");
                            } 
                            // Counters are read with the sender on both sides.
                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();

                            _redis.HSet(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }
                        else
                        {
                            var sText = "";
                            //如果是第一条为开始
                            if (queuedMsgs.Length == 0)
                            {
                                sText = $"{jObj["timestamp"]}";
                            }
                            else
                            {
                                var tg = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(queuedMsgs[0]);
                                sText = tg["timestamp"].ToString();
                            }
                            if (jObj["type"].ToString() == "chanmsg" && opetype == "add")
                            {
                                // The marker field is keyed by the sender's own id.
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "onetimestampunreadchan" + SenderUserID, sText ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + SenderUserID, $"{time}");


                            }
                            if (jObj["type"].ToString() == "privatemsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "onetimestampunreadprivate" + SenderUserID, sText ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + SenderUserID, $"{time}");


                            }
                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            _redis.HSet(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }
                    }
                    else
                    {
                        var clientId = new[] { mylastwebsocketId }.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();
                        //先发送websocketid消息
                        jObj["DeleteATUnreadmsgCounts"] = "0";
                        // The message is pushed straight to the sender's other online device with
                        // zero counts and is not queued. jObj is shared across device iterations,
                        // so these values carry into the next iteration until later code
                        // overwrites them.
                        jObj["UnreadmsgCounts"] = "0";
                        SendMessage(ToClientGuid(SenderwebsocketId), clientId, JsonConvert.SerializeObject(jObj), isReceipt);
                    }
                }


                //自己发布不改自己的
            }
            // Archives once when no online delivery above did so, and only for EP senders.
            if (!islocal && fstype == "EP")
            {
                saveChat(_authserver, JsonConvert.SerializeObject(jObj));
            }

            return "success";
        }
        catch (Exception e)
        {
            // Logs the full exception text, including the stack trace.
            WriteLog("Sendprivatemsg", e.ToString(), "SendMemberMessage");
            return "fail";

        }
    }

    public string SendMemberMessage(string SenderUserID, string toUserID, object message, bool isReceipt, string fromdevice, string opetype)
    {
        try
        {
            var time = DateTimeToLongTimeStamp(DateTime.Now);
            //查询所有设备 分别推送
             
            var fstype = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "usertype");
            var SenderwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + (fstype == "wechat" ? toUserID : SenderUserID) + "-" + fromdevice, "clientID");
            
            if (string.IsNullOrEmpty(SenderwebsocketId))
            {
                for (var n = 0; n < viewdevice.Length; n++)
                {
                    if (viewdevice[n] != fromdevice)
                    {
                        SenderwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + (fstype == "wechat" ? toUserID : SenderUserID) + "-" + viewdevice[n].ToString(), "clientID");
                    }
                }

            }
            // A missing sender clientID is only logged. Sending continues with Guid.Empty as the
            // sender.
            if (string.IsNullOrEmpty(SenderwebsocketId))
            {
                WriteLog("Sendprivatemsg", "发送方 clientID 为空(对方设备离线或 MemberList 缺少 usertype)，以 Guid.Empty 继续推送，SenderUserID=" + SenderUserID + "，toUserID=" + toUserID + "，fromdevice=" + fromdevice, "SendMemberMessage");
            }
            else if (ToClientGuid(SenderwebsocketId) == Guid.Empty)
            {
                // clientID 形态异常(非空但非 GUID)，写入日志便于追查
                WriteLog("Sendprivatemsg", "clientID 异常(疑似Redis连接错位)，值=" + SenderwebsocketId + "，SenderUserID=" + SenderUserID + "，fromdevice=" + fromdevice, "SendMemberMessage");
            }

            var jObj = JObject.Parse(message as string);
            jObj["timestamp"] = time;
            jObj.Add(new JProperty("SenderEnterID", _redis.HGet(_redisPrefix + "MemberList" + (fstype == "wechat" ? toUserID : SenderUserID), "EnterID") ?? ""));
            jObj.Add(new JProperty("SenderAvatar", _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "avatar") ?? ""));
            string senderfrom = jObj["senderNick"].ToString();
            string qjcid = jObj["cid"].ToString();//CID
            string qjopetype = jObj["opetype"].ToString();//消息类型 add  revoke
            var qjmsgobj = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(jObj["msg"].ToString());
            string qjContent = qjmsgobj.ContainsKey("content") ? qjmsgobj["content"].ToString() : "";
            int maxMessages = 20;
            maxMessages = 10;
            //获取目的用户信息
            var userenterid = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "EnterID");
            var usernick = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "username");
            var useravatar = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "avatar");
            var userdept = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "department");
            if (jObj["thirdpartyType"].ToString() == "wechat")
            {
                if (jObj.ContainsKey("TouserEnterID_af"))
                {
                    jObj.Add(new JProperty("TouserEnterID", jObj["TouserEnterID_af"].ToString()));

                }
                else
                {
                    jObj.Add(new JProperty("TouserEnterID", (string.IsNullOrEmpty(userenterid) ? (_redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "EnterID") ?? "") : userenterid)));

                }
                if (jObj.ContainsKey("TouserNick_af"))
                {
                    jObj.Add(new JProperty("TouserNick", jObj["TouserNick_af"].ToString()));

                }
                else
                {
                    jObj.Add(new JProperty("TouserNick", (string.IsNullOrEmpty(usernick) ? ("nil") : usernick.ToString())));

                }
                if (jObj.ContainsKey("TouserAvatar_af"))
                {
                    jObj.Add(new JProperty("TouserAvatar", jObj["TouserAvatar_af"].ToString()));

                }
                else
                {
                    jObj.Add(new JProperty("TouserAvatar", (string.IsNullOrEmpty(useravatar) ? ("nil") : useravatar.ToString())));

                }
                // Unlike the TH variant, counters are always computed here, and no sender is
                // exempt.
                jObj.Add(new JProperty("UnreadmsgCounts", GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                jObj.Add(new JProperty("DeleteUnreadmsgCounts", GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                jObj.Add(new JProperty("DeleteATUnreadmsgCounts", 0));
                jObj.Add(new JProperty("onetimestampunread", GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                jObj.Add(new JProperty("TouserDepartmentID", (string.IsNullOrEmpty(userdept) ? ("0") : userdept.ToString())));

            }
            else
            {
                if (!string.IsNullOrEmpty(userenterid))
                {
                    jObj.Add(new JProperty("TouserEnterID", userenterid));
                }
                else
                {
                    jObj.Add(new JProperty("TouserEnterID", (string.IsNullOrEmpty(userenterid) ? (_redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "EnterID") ?? "") : userenterid)));
                }

                jObj.Add(new JProperty("TouserNick", (string.IsNullOrEmpty(usernick) ? ("nil") : usernick.ToString())));

                jObj.Add(new JProperty("TouserAvatar", (string.IsNullOrEmpty(useravatar) ? ("nil") : useravatar.ToString())));
                jObj.Add(new JProperty("UnreadmsgCounts", GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                jObj.Add(new JProperty("DeleteUnreadmsgCounts", GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                jObj.Add(new JProperty("DeleteATUnreadmsgCounts", 0));
                jObj.Add(new JProperty("onetimestampunread", GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString()));
                jObj.Add(new JProperty("TouserDepartmentID", (string.IsNullOrEmpty(userdept) ? ("0") : userdept.ToString())));

            }
            jObj.Add(new JProperty("todevice", fromdevice));
            jObj.Add(new JProperty("tomemberuserid", toUserID));

            jObj["sender"] = SenderwebsocketId;
            jObj["usertype"] = fstype;
            AddNewPrivateChat(SenderUserID, toUserID, message, fromdevice);
            if (jObj["thirdpartyType"].ToString() != "wechat" && string.IsNullOrEmpty(userenterid))
            {
                //5存一份  接收的及 发送的

                if (opetype == "add")
                {
                    if (fstype == "EP") {
                        saveChat(_authserver, JsonConvert.SerializeObject(jObj));
                    }
                    
                     
                        for (var i = 0; i < viewdevice.Length; i++)
                        {   //SenderwebsocketId
                            using (var pipe = _redis.StartPipe())
                            {
                                // Every recipient device gets both counters raised, with no
                                // exemption for particular senders.
                                pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadprivate" + SenderUserID, 1);
                                pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreaddepartment" + userdept, 1);
                                pipe.EndPipe();
                            }



                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lastcontentprivate" + SenderUserID, qjContent);
                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lastuserprivate" + SenderUserID, senderfrom);
                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lasttimestampinfoprivate" + SenderUserID, $"{time}");

                            _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lastcontentprivate" + toUserID, qjContent);
                            _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lastuserprivate" + toUserID, senderfrom);
                            _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lasttimestampinfoprivate" + toUserID, $"{time}");



                            jObj["todevice"] = viewdevice[i];
                            var itemcount = _redis.HLen(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]);
                            if (Convert.ToInt32(itemcount) >= maxMessages)
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadmarkprivate" + SenderUserID, 1);
                                var oldest = _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Key).ToArray().First();
                                string oldestKey = oldest.Item1;
                                var oldestMsg = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(oldest.Item2);
                                _redis.HDel(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], oldestKey);
                                string sdelteltime = "";
                                if (oldestMsg["type"].ToString() == "chanmsg" && oldestMsg["opetype"].ToString() == "add")
                                {
                                    sdelteltime = oldestMsg["ToUserID"].ToString();
                                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + sdelteltime, $"{time}");
                                }
                                if (oldestMsg["type"].ToString() == "privatemsg" && oldestMsg["opetype"].ToString() == "add")
                                {
                                     sdelteltime = oldestMsg["SenderUserID"].ToString();
                                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + sdelteltime, $"{time}");
                                }

                                jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                                jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                                jObj["DeleteATUnreadmsgCounts"] = "0";
                                jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();

                                _redis.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                            }
                            else
                            {

                                // Below the cap the new entry is added, and the first-unread
                                // marker is set from the oldest queued timestamp.
                                var sText2 = "";
                                if (Convert.ToInt32(itemcount) == 0)
                                {
                                    sText2 = $"{jObj["timestamp"]}";
                                }
                                else
                                {
                                    sText2 = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(_redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Key).ToArray().First().Item2)["timestamp"].ToString();
                                }
                                if (jObj["type"].ToString() == "chanmsg" && opetype == "add")
                                {
                                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "onetimestampunreadchan" + SenderUserID, sText2 ?? "");
                                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + SenderUserID, $"{time}");
                                }
                                if (jObj["type"].ToString() == "privatemsg" && opetype == "add")
                                {
                                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "onetimestampunreadprivate" + SenderUserID, sText2 ?? "");
                                    _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + SenderUserID, $"{time}");
                                }

                                jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                                jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                                jObj["DeleteATUnreadmsgCounts"] = "0";
                                jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                                _redis.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                            }

                        }
                   
                }
                // Returns success for any opetype, even when nothing was queued.
                return "success";


            }
            //在线用户
            var islocal = false;
            for (var i = 0; i < viewdevice.Length; i++)
            {
                jObj["todevice"] = viewdevice[i];
                var userwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "clientID");
                var userstatus = _redis.HGet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "status");
                //5存一份  接收的及 发送的对应进入未读
                if (string.IsNullOrEmpty(userwebsocketId))
                {
                    // Commands queued on this pipe only run at EndPipe, while the direct _redis
                    // calls inside run at once. So the HLen below does not yet see this message's
                    // increments.
                    using (var pipe = _redis.StartPipe())
                    {
                        pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadprivate" + SenderUserID, 1);
                        pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreaddepartment" + userdept, 1);

                        var itemcount = _redis.HLen(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]);
                        if (Convert.ToInt32(itemcount) >= maxMessages)
                        {
                            _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadmarkprivate" + SenderUserID, 1);
                            var oldest = _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Key).ToArray().First();
                            string oldestKey = oldest.Item1;
                            var oldestMsg = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(oldest.Item2);
                            _redis.HDel(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], oldestKey);
                            string sdelteltime = "";
                            if (oldestMsg["type"].ToString() == "chanmsg" && oldestMsg["opetype"].ToString() == "add")
                            {
                                sdelteltime = oldestMsg["ToUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + sdelteltime, $"{time}");
                            }
                            if (oldestMsg["type"].ToString() == "privatemsg" && oldestMsg["opetype"].ToString() == "add")
                            {
                                sdelteltime = oldestMsg["SenderUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + sdelteltime, $"{time}");
                            }
                            // Flushing the queued increments first makes the counters read below
                            // include this message.
                            pipe.EndPipe();
                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();

                            _redis.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }

                        else
                        {
                            var sTextorigin = "";
                            if (Convert.ToInt32(itemcount) == 0)
                            {
                                sTextorigin = $"{jObj["timestamp"]}";
                            }
                            else
                            {
                             sTextorigin = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(_redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Key).ToArray().First().Item2)["timestamp"].ToString();
                         
                            }

                            if (jObj["type"].ToString() == "chanmsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "onetimestampunreadchan" + SenderUserID, sTextorigin ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + SenderUserID, $"{time}");
                            }
                            if (jObj["type"].ToString() == "privatemsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "onetimestampunreadprivate" + SenderUserID, sTextorigin ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + SenderUserID, $"{time}");
                            }
                           
                            pipe.EndPipe();
                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                            pipe.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                            //自己发布不改自己的
                        }
                        pipe.EndPipe();
                    }
                }
                else
                {
                    //5存一份  接收的及 发送的对应进入未读
                    using (var pipe = _redis.StartPipe())
                    {

                        // Messages to oneself do not raise the per-sender counter, but the
                        // department counter still rises.
                        if (toUserID != SenderUserID)
                        {
                            pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreadprivate" + SenderUserID, 1);
                        }
                        pipe.HIncrBy(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "unreaddepartment" + userdept, 1);
                        pipe.EndPipe();
                    }

                   
                    jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                    jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                    jObj["DeleteATUnreadmsgCounts"] = "0";
                    jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, toUserID, fromdevice).ToString();
                    var save = true;
                    if (toUserID == SenderUserID)
                    {
                        save = false;
                    }
                    if (save)
                    {
                        _redis.HSet(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                    }
                    // The whole queue is sent oldest first, including the entry just stored. This
                    // method does not remove entries; NotifyMsgArrived deletes one by its
                    // timestamp key.
                    var offlineMsgs = _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + toUserID + "-" + viewdevice[i]).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray();
                    saveChat(_authserver, JsonConvert.SerializeObject(jObj));
                    islocal = true;
                    var clientId = new[] { userwebsocketId }.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();
                    foreach (var item in offlineMsgs)
                    {
                        SendMessage(ToClientGuid(SenderwebsocketId), clientId, item, isReceipt);
                    }
                }

                /* 5存一份  接收的及 发送的对应进入未读 */
                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lastcontentprivate" + SenderUserID, qjContent);
                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lastuserprivate" + SenderUserID, senderfrom);
                _redis.HSet(_redisPrefix + "MemberList" + toUserID + "-" + viewdevice[i], "lasttimestampinfoprivate" + SenderUserID, $"{time}");

                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lastcontentprivate" + toUserID, qjContent);
                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lastuserprivate" + toUserID, senderfrom);
                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "lasttimestampinfoprivate" + toUserID, $"{time}");
                /* 发信息者自己的其他设备也要同步存储 */
                if (!(viewdevice[i] == fromdevice) && fstype == "EP" && SenderUserID != "TA001"
                    && SenderUserID != "TH001")
                {
                    //其他设备存储信息
                    var mylastwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "clientID");
                    // Only TA001 and TH001 are excluded from the own-device sync in this variant.
                    var mylaststatus = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "status");
                    //mylastwebsocketId为空证明自己也离线
                    if (string.IsNullOrEmpty(mylastwebsocketId))
                    {
                        var queue = _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i]);
                        var queuedMsgs = queue.Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray();

                        if (qjopetype == "revoke")
                        {
                            var revokedMsgs = queue.Select(a => (a.Key, a.Value)).Where(a => a.Item2.Contains(qjcid)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray();
                            if (revokedMsgs.Length != 0)
                            {
                                var recalltimestamp = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(revokedMsgs[0])["timestamp"].ToString();
                                _redis.HDel(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i], recalltimestamp);
                            }
                        }
                        // At 10 entries the oldest own-queue entry is dropped, and the
                        // first-unread marker moves to the second one.
                        if (queuedMsgs.Length >= maxMessages)
                        {
                            var first = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(queuedMsgs[0]);
                            var firsttimestamp = first["timestamp"].ToString();
                            _redis.HDel(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i], firsttimestamp);


                            string sdelteltime = "";
                            if (first["type"].ToString() == "chanmsg" && first["opetype"].ToString() == "add")
                            {
                                sdelteltime = first["ToUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + sdelteltime, $"{time}");
                            }
                            if (first["type"].ToString() == "privatemsg" && first["opetype"].ToString() == "add")
                            {
                                sdelteltime = first["SenderUserID"].ToString();
                                if (SenderUserID == sdelteltime)
                                {
                                    sdelteltime = first["ToUserID"].ToString();
                                }
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + sdelteltime, $"{time}");
                            }
                            var second = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(queuedMsgs[1]);
                            var secondtimestamp = second["timestamp"].ToString();
                            if (second["type"].ToString() == "chanmsg" && second["opetype"].ToString() == "add")
                            {
                                var touser = second["ToUserID"].ToString();
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "onetimestampunreadchan" + touser, secondtimestamp ?? "");
                            }
                            if (second["type"].ToString() == "privatemsg" && second["opetype"].ToString() == "add")
                            {
                                var touser = second["SenderUserID"].ToString();
                                if (SenderUserID == touser)
                                {
                                    touser = first["ToUserID"].ToString();
                                }
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "onetimestampunreadprivate" + touser, secondtimestamp ?? "");
                            }
                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();

                            _redis.HSet(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }
                        else
                        {
                            var sText = "";
                            //如果是第一条为开始
                            if (queuedMsgs.Length == 0)
                            {
                                sText = $"{jObj["timestamp"]}";
                            }
                            else
                            {
                                var tg = JsonConvert.DeserializeObject<ConcurrentDictionary<string, object>>(queuedMsgs[0]);
                                sText = tg["timestamp"].ToString();

                            }
                            if (jObj["type"].ToString() == "chanmsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "onetimestampunreadchan" + SenderUserID, sText ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "deletelasttimestampunreadchan" + SenderUserID, $"{time}");


                            }
                            if (jObj["type"].ToString() == "privatemsg" && opetype == "add")
                            {
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "onetimestampunreadprivate" + SenderUserID, sText ?? "");
                                _redis.HSet(_redisPrefix + "MemberList" + SenderUserID + "-" + viewdevice[i], "deletelasttimestampunreadprivate" + SenderUserID, $"{time}");


                            }
                            jObj["UnreadmsgCounts"] = GetUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            jObj["DeleteUnreadmsgCounts"] = GetDeleteUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            jObj["DeleteATUnreadmsgCounts"] = "0";
                            jObj["onetimestampunread"] = GetonetimestampUnreadPrivateMsgs(SenderUserID, SenderUserID, fromdevice).ToString();
                            _redis.HSet(_redisPrefix + "Offlinemsg" + SenderUserID + "-" + viewdevice[i], $"{jObj["timestamp"]}", JsonConvert.SerializeObject(jObj));
                        }
                    }
                    else
                    {
                        var clientId = new[] { mylastwebsocketId }.Where(a => !string.IsNullOrEmpty(a)).Select(a => { Guid.TryParse(a, out var guid); return guid; }).ToArray();
                        //先发送websocketid消息
                        jObj["DeleteATUnreadmsgCounts"] = "0";
                        // The message is pushed straight to the sender's other online device with
                        // zero counts and is not queued. jObj is shared across device iterations,
                        // so these values carry into the next iteration until later code
                        // overwrites them.
                        jObj["UnreadmsgCounts"] = "0";
                        SendMessage(ToClientGuid(SenderwebsocketId), clientId, JsonConvert.SerializeObject(jObj), isReceipt);
                    }
                }


                //自己发布不改自己的
            }
            if (!islocal && fstype == "EP")
            {
                saveChat(_authserver, JsonConvert.SerializeObject(jObj));
            }

            return "success";
        }
        catch (Exception e)
        {

            // Only the exception message is logged, not the stack trace.
            string sbuf = e.Message.ToString();
            WriteLog("Sendprivatemsg", sbuf, "SendMemberMessage");
            return "fail";

        }
    }

    public string GetSenderwebsocketId(string SenderUserID, string toUserID, string fromdevice)
    {
        // Resolves the clientID the same way the send methods do, but without falling back to the
        // other device.
        var fstype = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "usertype");
        return _redis.HGet(_redisPrefix + "MemberList" + (fstype == "wechat" ? toUserID : SenderUserID) + "-" + fromdevice, "clientID");
    }
    public void AddNewPrivateChat(string SenderUserID, string toUserID, object message, string fromdevice)
    {
        if (SenderUserID == toUserID) { return; }//自己的话不保存会话表
        // Keeps at most 10 CIDs per sender, recipient and device.
        int maxMessages = 10;
        // The message is parsed again from the caller's original string. So the timestamp here is
        // the one the client sent, not the server time the caller wrote into its own copy. A
        // message without timestamp or cid throws, and the caller returns "fail".
        var jObj = JObject.Parse(message as string);
        string sCID = jObj["cid"].ToString();
        string timestamp = jObj["timestamp"].ToString();

        var items = _redis.HGetAll<string>($"{_redisPrefix}Private" + SenderUserID + "To" + toUserID + "-" + fromdevice).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1);
        var arrkeys = items.Select(u => u.Item1).ToArray();
        var valkeys = items.Select(u => u.Item2).ToArray();
        // At 10 entries the oldest CID is removed before the new one is added, so the count stays
        // at 10.
        if (valkeys.Length >= maxMessages)
        {
            _redis.HDel(_redisPrefix + "Private" + SenderUserID + "To" + toUserID + "-" + fromdevice, arrkeys[0]);
            // The evicted CID's message body and receipt status go with it.
            _redis.Del(_redisPrefix + "ChatCIDmsg" + valkeys[0]);
            _redis.Del(_redisPrefix + "PrivateChatCID" + valkeys[0]);
        }
        _redis.HSet(_redisPrefix + "Private" + SenderUserID + "To" + toUserID + "-" + fromdevice, timestamp, sCID);//记录成员聊天时间戳和CID
        // Serializing a string yields a quoted JSON string literal. ChatCIDmsg therefore holds the
        // message as an escaped string, not as a JSON object.
        _redis.Set(_redisPrefix + "ChatCIDmsg" + sCID, JsonConvert.SerializeObject(message));
        _redis.HSet(_redisPrefix + "PrivateChatCID" + sCID, toUserID, "0");//记录关系cid 0 未读 1已经读过了

    }

    /// <summary>
    /// 获取私聊已读未读
    /// </summary>
    /// <param name="SenderUserID"></param>
    /// <param name="toUserID"></param>
    /// <param name="fromdevice"></param>
    public string GetPrivateMsgReaded(string SenderUserID, string toUserID, string fromdevice)
    {
        string retString = "";
        List<ChanReadMember> lstRetlist = new List<ChanReadMember>();
        for (var i = 0; i < viewdevice.Length; i++)
        {
            // The fromdevice argument is overwritten, so both device types are always included.
            fromdevice = viewdevice[i].ToString();
            //获取会话CID
            foreach (var cid in _redis.HGetAll<string>(_redisPrefix + "Private" + SenderUserID + "To" + toUserID + "-" + fromdevice).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray())
            {
                ChanReadMember chanReadMember = new ChanReadMember();
                List<object> lstunread = new List<object>();
                List<object> lstread = new List<object>();
                chanReadMember.chanid = toUserID;
                chanReadMember.cid = cid;
                chanReadMember.msgtype = "privatemsg";
                //先是未读
                string thisuserid = toUserID;
                string Nick = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "username");
                string avatar = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "avatar");
                string SignRemark = _redis.HGet(_redisPrefix + "MemberList" + toUserID, "signremark");
                Nick = string.IsNullOrEmpty(Nick) ? thisuserid : Nick;
                avatar = string.IsNullOrEmpty(avatar) ? headimgUrl + "/img/Head/212.png" : avatar;
                SignRemark = string.IsNullOrEmpty(SignRemark) ? thisuserid : SignRemark;

                // A status other than "0" or "1", including a missing one, lands in neither list.
                if (_redis.HGet(_redisPrefix + "PrivateChatCID" + cid, toUserID) == "0")
                {
                    chanReadMember.unreadcounts++;
                    lstunread.Add(new { ReadUserId = thisuserid, ReaduserName = Nick, Avatar = avatar, Remark = SignRemark });
                }
                if (_redis.HGet(_redisPrefix + "PrivateChatCID" + cid, toUserID) == "1")
                {
                    chanReadMember.readcounts++;
                    lstread.Add(new { ReadUserId = thisuserid, ReaduserName = Nick, Avatar = avatar, Remark = SignRemark });
                }

                chanReadMember.unreadlist = lstunread;
                chanReadMember.readlist = lstread;
                lstRetlist.Add(chanReadMember);
            }
            // The list accumulates across devices, so the last serialization holds the entries for
            // both.
            retString = JsonConvert.SerializeObject(lstRetlist);
        }
        return retString;
    }
    /// <summary>
    ///  获取私聊已读单人
    /// </summary>
    /// <param name="SenderUserID"></param>
    /// <param name="toUserID"></param>
    /// <param name="cid"></param>
    /// <returns></returns>
    public string GetPrivateMsgReadedmsg(string SenderUserID, string toUserID, string cid)
    {
        string retString = "";
           
           // Anything other than exactly "0", including a missing entry, reports "read".
           if (_redis.HGet(_redisPrefix+"PrivateChatCID" + cid, toUserID) == "0")
            {
                retString = "unread";
            }
           else
            {
                retString = "read";
            }
      
        return retString;
    }
    /// <summary>
    ///  服务器推送通知类，不在私聊或者频道范围内
    /// </summary>
    /// <param name="SenderUserID"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public void SendNoticeMessage(string SenderUserID, object message, bool isReceipt, string fromdevice, string opetype)
    {

        // Any failure is dropped silently.
        try
        {


            var SenderwebsocketId = _redis.HGet(_redisPrefix + "MemberList" + SenderUserID + "-" + fromdevice, "clientID");

            var jObj = JObject.Parse(message as string);
            jObj.Add(new JProperty("SenderEnterID", _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "EnterID") ?? ""));
            jObj.Add(new JProperty("SenderAvatar", _redis.HGet(_redisPrefix + "MemberList" + SenderUserID, "avatar") ?? ""));
            jObj.Add(new JProperty("todevice", fromdevice));
            // Broadcasts to every client listed in the Online hash, not to a channel or a single
            // user.
            SendMessage(ToClientGuid(SenderwebsocketId), GetClientListByOnline(), JsonConvert.SerializeObject(jObj), isReceipt);
        }
        catch (Exception e)
        {
        }
    }





    /// <summary>
    /// 获取私聊未读
    /// </summary>
    /// <param name="MyUserID"></param>
    /// <param name="FriendUserID"></param>
    /// <param name="fromdevice"></param>
    public int GetUnreadPrivateMsgs(string MyUserID, string FriendUserID, string fromdevice)
    {
        try
        {
            // The counter lives in the friend's device hash, under the id of the other party. A
            // missing field converts to 0, and a non-numeric value throws and returns 0.
            int unreadcount = Convert.ToInt32(_redis.HGet(_redisPrefix + "MemberList" + FriendUserID + "-" + fromdevice, "unreadprivate" + MyUserID));
            // Negative values, which the unconditional decrements can leave, are clamped and
            // written back as 0.
            if (unreadcount < 0)
            {
                unreadcount = 0;
                _redis.HSet(_redisPrefix + "MemberList" + FriendUserID + "-" + fromdevice, "unreadprivate" + MyUserID, 0);
            }
            return unreadcount;
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    public int GetDeleteUnreadPrivateMsgs(string MyUserID, string FriendUserID, string fromdevice)
    {
        try
        {
            int unreadcount = Convert.ToInt32(_redis.HGet(_redisPrefix + "MemberList" + FriendUserID + "-" + fromdevice, "deleteunreadprivate" + MyUserID));
            if (unreadcount < 0)
            {
                unreadcount = 0;
                _redis.HSet(_redisPrefix + "MemberList" + FriendUserID + "-" + fromdevice, "deleteunreadprivate" + MyUserID, 0);
            }
            return unreadcount;
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    public int Getunreadmarkprivate(string MyUserID, string FriendUserID, string fromdevice)
    {
        try
        {
            // Unlike the unread counters, the mark lives in MyUserID's own device hash.
            int unreadarkcount = Convert.ToInt32(_redis.HGet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadmarkprivate" + FriendUserID));
            if (unreadarkcount < 0)
            {
                unreadarkcount = 0;
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadmarkprivate" + FriendUserID, 0);
            }
            return unreadarkcount;
        }
        catch (Exception e)
        {
            return 0;
        }
    }

    /// <summary>
    /// 获取消息提醒列表
    /// </summary>
    /// <param name="FriendUserID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public Dictionary<string, string> GetALLUnreadMsgs(string FriendUserID, string fromdevice)
    {
        try
        {
            // Returns the whole per-device hash, clientID and counters included, or null on error.
            return _redis.HGetAll(_redisPrefix + "MemberList" + FriendUserID + "-" + fromdevice);
        }
        catch (Exception e)
        {
            return null;
        }
    }
    /// <summary>
    /// 获取离线消息总数合计
    /// </summary>
    /// <param name="UserID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public int GetOfflinemsgTotal(string UserID, string fromdevice)
    {
        try
        {
            // Sorting does not change the result; this is the number of queued entries, or 0 on
            // error.
            return _redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + UserID + "-" + fromdevice).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray().Length;
        }
        catch (Exception e)
        {
            return 0;
        }
    }

    public string GetonetimestampUnreadPrivateMsgs(string MyUserID, string FriendUserID, string fromdevice)
    {
        try
        {
            // Reads the onetimestampunreadprivate field named after MyUserID from the friend's
            // device hash. A missing field gives "".
            string onetimestampunreadprivate = Convert.ToString(_redis.HGet(_redisPrefix + "MemberList" + FriendUserID + "-" + fromdevice, "onetimestampunreadprivate" + MyUserID));
            if (string.IsNullOrEmpty(onetimestampunreadprivate))
            {
                onetimestampunreadprivate = "";
            }
            return onetimestampunreadprivate;
        }
        catch (Exception e)
        {
            return "";
        }
    }
    /// <summary>
    /// 重置未读数量
    /// </summary>
    /// <param name="SenduserID"></param>
    /// <param name="ToUserID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public string ResetUnreadPrivateMsg(string SenduserID, string ToUserID, string fromdevice)
    {
        try
        {
            //获取本人对应部门 对方绑定dept+userid  
            var unreaddepart = "";
            // callerDevice keeps the caller's device, because fromdevice is reassigned in the loop.
            var callerDevice = fromdevice;
            for (var i = 0; i < viewdevice.Length; i++)
            {
                fromdevice = viewdevice[i].ToString();


                // This is the same department field the send paths increment, keyed by the
                // sender's department.
                var senderDept = _redis.HGet(_redisPrefix + "MemberList" + SenduserID, "department");
                // The count is read before the reset so the department counter can be lowered by
                // the same amount. For example, unreadprivate 3 and unreaddepartment 5 leave the
                // department at 2.
                var itemcount = GetUnreadPrivateMsgs(SenduserID, ToUserID, fromdevice);
                _redis.HSet(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "unreadprivate" + SenduserID, 0);
                _redis.HSet(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "deleteunreadprivateTA001", 0);
                _redis.HSet(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "unreadprivateTA001", 0);
                _redis.HSet(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "unreadprivateTA001", 0);
                if (itemcount > 0)
                {
                    _redis.HIncrBy(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "unreaddepartment" + senderDept, -itemcount);
                }
                var cid = _redis.HVals(_redisPrefix + "Private" + SenduserID + "To" + ToUserID + "-" + fromdevice);
                foreach (var thiscid in cid)
                {
                    // Every stored CID for this pair on this device is marked read.
                    _redis.HSet(_redisPrefix + "PrivateChatCID" + thiscid, ToUserID, "1");
                }
                unreaddepart = GetUnreadDepartmentMsgs(SenduserID, ToUserID, fromdevice);
            }
            //清除未读

            ImHelper.Resetunreadmarkprivate(ToUserID, SenduserID, callerDevice);
            // Returns the department JSON of the last device in viewdevice, or null on error.
            return unreaddepart;
        }
        catch (Exception e)
        {
            return null;
        }
    }
    /// <summary>
    /// 刷新消息收到记数变小//变0 正常增长
    /// </summary>
    /// <param name="SenduserID"></param>
    /// <param name="ToUserID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public int ResetDeleteUnreadPrivateMsg(string SenduserID, string ToUserID, string fromdevice, int pagesize, string timestamp)
    {
        //从设置的时间点减去所有10条 大于10条就说明存在
        //小于10条 数量清空
        try
        {
            int iunreadcount = GetDeleteUnreadPrivateMsgs(SenduserID, ToUserID, fromdevice);
            if (!string.IsNullOrEmpty(timestamp))
            {
                // With pagesize 10, a count of 25 becomes 15, while a count of 7 is set to 0.
                if (iunreadcount > pagesize)
                {
                    _redis.HIncrBy(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "deleteunreadprivate" + SenduserID, -pagesize);
                }
                else
                {
                    _redis.HSet(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "deleteunreadprivate" + SenduserID, 0);
                }
            }
            else
            {
                // Without a timestamp the subtraction is unconditional and can go below zero. For
                // example, 7 − 10 = −3, which the read below returns and stores as 0.
                _redis.HIncrBy(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "deleteunreadprivate" + SenduserID, -pagesize);
            }

            return GetDeleteUnreadPrivateMsgs(SenduserID, ToUserID, fromdevice);
        }
        catch (Exception e)
        {
            return 0;
        }

    }
    public int ResetDeleteUnreadPrivateMsg(string SenduserID, string ToUserID, string fromdevice)
    {
        try
        {
            if (GetDeleteUnreadPrivateMsgs(SenduserID, ToUserID, fromdevice) > 0)
            {
                _redis.HSet(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "deleteunreadprivate" + SenduserID, 0);
            }
            // Always returns 0.
            return 0;
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    /// <summary>
    /// 刷新消息提醒变为0 
    /// </summary>
    /// <param name="MyUserID"></param>
    /// <param name="FriendUserID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public int Resetunreadmarkprivate(string MyUserID, string FriendUserID, string fromdevice)
    {
        try
        {
            if (Getunreadmarkprivate(MyUserID, FriendUserID, fromdevice) > 0)
            {
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadmarkprivate" + FriendUserID, 0);
            }
            return 0;
        }
        catch (Exception e)
        {
            return 0;
        }
    }

    /// <summary>
    /// 重置私聊未读记数
    /// </summary>
    /// <param name="SenduserID"></param>
    /// <param name="ToUserID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public int RsetUnreadPrivateMsg(string SenduserID, string ToUserID, string fromdevice)
    {
        try
        {
            // Clears both counters for this device only. The department counter and the read
            // receipts are left untouched.
            _redis.HSet(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "unreadprivate" + SenduserID, 0);
            _redis.HSet(_redisPrefix + "MemberList" + ToUserID + "-" + fromdevice, "deleteunreadprivate" + SenduserID, 0);
            return 0;

        }
        catch (Exception e)
        {
            return 0;
        }
    }
    /// <summary>
    /// 获取频道未读
    /// </summary>
    /// <param name="MyUserID"></param>
    /// <param name="ChanID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public int GetUnreadChanMsgs(string MyUserID, string ChanID, string fromdevice)
    {
        try
        {
            // Channel counters live in the user's own device hash, unlike the private ones.
            int unreadcount = Convert.ToInt32(_redis.HGet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadchan" + ChanID));
            if (unreadcount < 0)
            {
                unreadcount = 0;
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadchan" + ChanID, 0);
            }
            return unreadcount;
        }
        catch (Exception e)
        {

            return 0;
        }
    }
    public int GetDeleteUnreadChanMsgs(string MyUserID, string ChanID, string fromdevice)
    {
        try
        {
            int unreadcount = Convert.ToInt32(_redis.HGet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteunreadchan" + ChanID));
            if (unreadcount < 0)
            {
                unreadcount = 0;
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteunreadchan" + ChanID, 0);
            }
            return unreadcount;
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    public int Getunreadmarkchan(string MyUserID, string ChanID, string fromdevice)
    {
        try
        {
            int unreadarkcount = Convert.ToInt32(_redis.HGet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadmarkchan" + ChanID));
            if (unreadarkcount < 0)
            {
                unreadarkcount = 0;
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadmarkchan" + ChanID, 0);
            }
            return unreadarkcount;
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    public int GetDeleteATUnreadChanMsgs(string MyUserID, string ChanID, string fromdevice)
    {
        try
        {
            int unreadcount = Convert.ToInt32(_redis.HGet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteatunreadchan" + ChanID));
            if (unreadcount < 0)
            {
                unreadcount = 0;
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteatunreadchan" + ChanID, 0);
            }
            return unreadcount;
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    public string GetOnetimestampUnreadChanMsgs(string MyUserID, string ChanID, string fromdevice)
    {
        try
        {
            string onetimestampunreadchan = Convert.ToString(_redis.HGet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "onetimestampunreadchan" + ChanID));
            if (string.IsNullOrEmpty(onetimestampunreadchan))
            {
                onetimestampunreadchan = "";
            }
            return onetimestampunreadchan;
        }
        catch (Exception e)
        {
            return "";
        }
    }
    DateTime ToLocalTimeDateByMilliseconds(long unix)
    {
        DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(unix);
        // Interprets the value as milliseconds since the Unix epoch and returns local time.
        return dateTimeOffset.ToLocalTime().DateTime;
    }
    /// <summary>
    /// 将System.DateTime时间转换成Unix时间戳(毫秒)
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public long ToUnixTimestampByMilliseconds(DateTime dt)
    {
        // new DateTimeOffset uses dt.Kind. Local and Unspecified values take the local offset, and
        // Utc values get offset zero.
        DateTimeOffset dateTimeOffset = new DateTimeOffset(dt);
        return dateTimeOffset.ToUnixTimeMilliseconds();
    }
    /// <summary>
    /// 重置频道未读并标记频道消息已读
    /// </summary>
    /// <param name="MyUserID"></param>
    /// <param name="ChanID"></param>
    /// <param name="fromdevice"></param>
    /// <param name="timestamp"></param>
    /// <returns></returns>
    public int ResetUnreadChanMsg(string MyUserID, string ChanID, string fromdevice, string timestamp)
    {
        // The timestamp argument is replaced by the current time in milliseconds.
        timestamp = Convert.ToString(ToUnixTimestampByMilliseconds(DateTime.Now));
        // callerDevice keeps the caller's device, because fromdevice is reassigned in the loop.
        var callerDevice = fromdevice;
        try
        {

            for (var i = 0; i < viewdevice.Length; i++)
            {
                fromdevice = viewdevice[i].ToString();

                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadchan" + ChanID, 0);
                var chanmebers = _redis.HKeys(_redisPrefix + "Chan" + ChanID + "-" + fromdevice);
                for (var m = 0; m < chanmebers.Length; m++)
                {
                    var othermember = chanmebers[m];
                    // Only messages sent by other members are marked.
                    if (othermember != MyUserID)
                    {
                        var othercid = _redis.HVals(_redisPrefix + "Chan" + ChanID + "Member" + othermember + "-" + fromdevice);
                        foreach (var thiscid in othercid)
                        {
                            var statuscid = _redis.HGet(_redisPrefix + "ChatCID" + thiscid, MyUserID);
                            // Writes "{ms}-1", the form the read-receipt queries match with "-1".
                            // Running it again moves the time forward.
                            _redis.HSet(_redisPrefix + "ChatCID" + thiscid, MyUserID, timestamp + "-" + "1");
                        }
                    }
                }

            }

            //清除未读
            ImHelper.Resetunreadmarkchan(MyUserID, ChanID, callerDevice);
            // Always returns 0, also on error.
            return 0;
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    /// <summary>
    /// 刷新消息收到记数变小//变0 正常增长
    /// </summary>
    /// <param name="MyUserID"></param>
    /// <param name="ChanID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public int ResetDeleteUnreadChanMsg(string MyUserID, string ChanID, string fromdevice, int pagesize, string timestamp)
    {
        //从设置的时间点减去所有10条 大于10条就说明存在
        //小于10条 数量清空
        try
        {
            int iunreadcount = GetDeleteUnreadChanMsgs(MyUserID, ChanID, fromdevice);
            if (!string.IsNullOrEmpty(timestamp))
            {
                // With pagesize 10, a count of 25 becomes 15, while a count of 7 is set to 0.
                if (iunreadcount > pagesize)
                {
                    _redis.HIncrBy(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteunreadchan" + ChanID, -pagesize);
                }
                else
                {
                    _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteunreadchan" + ChanID, 0);
                }
            }
            else
            {
                // Without a timestamp the subtraction is unconditional. A negative result is
                // clamped to 0 by the read below.
                _redis.HIncrBy(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteunreadchan" + ChanID, -pagesize);
            }

            return GetDeleteUnreadChanMsgs(MyUserID, ChanID, fromdevice);

        }
        catch (Exception e)
        {
            return 0;
        }
    }
    public void ClearResetDeleteUnreadChanMsg(string MyUserID, string ChanID, string fromdevice)
    {
        try
        {
            // Clears both the plain and the @-mention counters for this device.
            _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteunreadchan" + ChanID, 0);
            _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteatunreadchan" + ChanID, 0);

        }
        catch (Exception e)
        {

        }
    }
    public int ResetDeleteUnreadChanMsg(string MyUserID, string ChanID, string fromdevice)
    {
        try
        {
            if (GetDeleteUnreadChanMsgs(MyUserID, ChanID, fromdevice) > 0)
            {
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteunreadchan" + ChanID, 0);
            }
            if (GetDeleteATUnreadChanMsgs(MyUserID, ChanID, fromdevice) > 0)
            {
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteatunreadchan" + ChanID, 0);
            }

            // Clears the drop time set when the offline queue overflowed.
            _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deletelasttimestampunreadchan" + ChanID, "");
            return 0;
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    /// <summary>
    /// 刷新消息提醒变为0 
    /// </summary>
    /// <param name="MyUserID"></param>
    /// <param name="ChanID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public int Resetunreadmarkchan(string MyUserID, string ChanID, string fromdevice)
    {
        try
        {
            if (Getunreadmarkchan(MyUserID, ChanID, fromdevice) > 0)
            {
                _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "unreadmarkchan" + ChanID, 0);
            }
            return 0;
        }
        catch (Exception e)
        {
            return 0;
        }
    }

    public int ResetDeleteATUnreadChanMsg(string MyUserID, string ChanID, string fromdevice, int pagesize, string timestamp)
    {
        try
        {
            int iunreadcount = GetDeleteATUnreadChanMsgs(MyUserID, ChanID, fromdevice);
            // Without a timestamp nothing changes here, unlike the other two pagination variants.
            if (!string.IsNullOrEmpty(timestamp))
            {
                if (iunreadcount > pagesize)
                {
                    _redis.HIncrBy(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteatunreadchan" + ChanID, -pagesize);
                }
                else
                {
                    _redis.HSet(_redisPrefix + "MemberList" + MyUserID + "-" + fromdevice, "deleteatunreadchan" + ChanID, 0);
                }
            }
            return GetDeleteATUnreadChanMsgs(MyUserID, ChanID, fromdevice);
        }
        catch (Exception e)
        {
            return 0;
        }
    }
    /// <summary>
    /// 获取部门未读
    /// </summary>
    /// <param name="SendUserID"></param>
    /// <param name="TouserID"></param>
    /// <returns></returns>
    public string GetUnreadDepartmentMsgs(string SendUserID, string TouserID, string fromdevice)
    {
        try
        {
            string department;
            int unreadcount = 0;
            department = _redis.HGet(_redisPrefix + "MemberList" + SendUserID, "department");
            unreadcount = Convert.ToInt32(_redis.HGet(_redisPrefix + "MemberList" + TouserID + "-" + fromdevice, "unreaddepartment" + department));
            if (unreadcount < 0)
            {
                unreadcount = 0;
                _redis.HSet(_redisPrefix + "MemberList" + TouserID + "-" + fromdevice, "unreaddepartment" + department, 0);
            }
            // Returns {"dept":…,"count":…}, or "" on error.
            return JsonConvert.SerializeObject(new { dept = department, count = unreadcount });
        }
        catch (Exception e)
        {
            return "";
        }
    }
    /// <summary>
    /// 刷新部门未读
    /// </summary>
    /// <param name="FriendUserID"></param>
    /// <param name="fromdevice"></param>
    /// <returns></returns>
    public int ResetUnreadDepartmentMsgs(string FriendUserID, string fromdevice)
    {
        try
        {
            // Uses the user's own department, read from its profile hash.
            var department = _redis.HGet(_redisPrefix + "MemberList" + FriendUserID, "department");
            _redis.HSet(_redisPrefix + "MemberList" + FriendUserID + "-" + fromdevice, "unreaddepartment" + department, 0);
            return 0;

        }
        catch (Exception e)
        {
            return 0;
        }
    }
    public long NotifyMsgArrived(string UserID, string fromdevice, object msgObj, string timestamp)
    {
        long removed;
        string ackTimestamp = "";
        if (string.IsNullOrEmpty(timestamp))
        {
            IDictionary<string, object> jObj = JsonConvert.DeserializeObject<IDictionary<string, object>>(msgObj as string);
            // Returns -1 when there is no timestamp to match.
            if (!jObj.ContainsKey("timestamp")) { return -1; }
            ackTimestamp = jObj["timestamp"].ToString();
        }
        else
        {
            ackTimestamp = timestamp;
        }
        // Acknowledgment: removes the delivered entry from the offline queue by its timestamp key.
        removed = _redis.HDel(_redisPrefix + "Offlinemsg" + UserID + "-" + fromdevice, ackTimestamp);
        // Returns the number of fields removed, which is 1 for a single match.
        if (removed > 0) { return removed; }//删除则不推送
        // When nothing was removed, the timestamp is published on MsgArrived, and Redis returns
        // the number of subscribers that received it.
        return _redis.Publish(_redisPrefix +"MsgArrived", ackTimestamp);
    }
    void saveChat(string strHost, string strContext)
    {
        try
        {
            if (string.IsNullOrEmpty(strHost)) { return; }
            if (string.IsNullOrEmpty(strContext)) { return; }
            var jObj = JObject.Parse(strContext);
            var sendid = jObj["SenderUserID"] != null ? jObj["SenderUserID"].ToString() : "";
            var stype = jObj["type"] != null ? jObj["type"].ToString() : "";
            var toUserID = jObj["ToUserID"] != null ? jObj["ToUserID"].ToString() : "";


            // Friend messages to TA001 are not archived.
            if (stype == "friend" && toUserID == "TA001") { return; }

            var sHosturl = "http://" + strHost + "/SvrProcess.ashx?MethodName=PelnelioAddChat";
            var sResponse = "";
            // SendResult catches its own errors and returns false, which is ignored here. HTTP
            // failures therefore never reach the caller; only parse errors are rethrown.
            SendResult(sHosturl, "", strContext, ref sResponse, "POST");
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public void saveChatinfo(string strContext)
    {
        try
        {
            string strHost = _authserver;
            if (string.IsNullOrEmpty(strHost)) { return; }
            if (string.IsNullOrEmpty(strContext)) { return; }
            // Posts to the same endpoint as saveChat, without the TA001 filter.
            var sHosturl = "http://" + strHost + "/SvrProcess.ashx?MethodName=PelnelioAddChat";
            var sResponse = "";
            SendResult(sHosturl, "", strContext, ref sResponse, "POST");
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public void deleteOfflinemsgbyuseridfromdevice(string UserID, string fromdevice)
    {
        // Drops the whole offline queue for this device.
        _redis.Del(_redisPrefix + "Offlinemsg" + UserID + "-" + fromdevice); 
    }
    public string resetunreadmarkchan(string UserID, string touserid, string fromdevice, string type)
    {
        string thiscid = "";
        string thisuserid = "";
        string unreadmark = "unreadmarkchan";
        // The queue is scanned oldest first.
        var arrmsg = (_redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + UserID + "-" + fromdevice)).Select(a => (a.Key, a.Value)).OrderBy(a => a.Item1).Select(u => u.Item2).ToArray();
        if (arrmsg.Length != 0)
        {
            foreach (var thismsg in arrmsg)
            {
                IDictionary<string, object> jObj = JsonConvert.DeserializeObject<IDictionary<string, object>>(thismsg);

                var msgtype = jObj["type"].ToString();
                thisuserid = "";
                // Private and friend entries are matched by SenderUserID, all others by ToUserID.
                if (msgtype == "privatemsg" || msgtype == "friend")
                {
                    thisuserid = jObj["SenderUserID"].ToString();
                    unreadmark = "unreadmarkprivate" + thisuserid;
                }
                else
                {
                    thisuserid = jObj["ToUserID"].ToString();
                    unreadmark = "unreadmarkchan" + thisuserid;

                }
                if (touserid == thisuserid)
                {
                    // The first match sets the mark to 1 and returns touserid. With no match, the
                    // result is "".
                    _redis.HSet(_redisPrefix + "MemberList" + UserID + "-" + fromdevice, unreadmark, 1);
                    thiscid = touserid;
                    return thiscid;
                }
            }
        }
        return thiscid;
    }



    public static bool SendResult(string sHosturl, string authorization, string sendData, ref string sResult, string sReqsWay = "POST")
    {
        try
        {
            if (string.IsNullOrEmpty(sHosturl))
            {
                return false;
            }
            var webClient = new WebClient();
            webClient.Encoding = System.Text.Encoding.UTF8;
            webClient.Headers.Add("Accept", "*/*");
            webClient.Headers["Content-Type"] = "application/json;charset=UTF-8";
            if (!string.IsNullOrEmpty(authorization))
            {
                webClient.Headers["Authorization"] = authorization;
            }
            // An empty sendData sends nothing and still returns true. A null sendData throws and
            // returns false.
            if (sendData.Length > 0)
            {
                if (sReqsWay == "POST")
                {
                    sResult = webClient.UploadString(sHosturl, sendData);
                }
                // GET runs only when sendData is non-empty, and sendData itself is not sent.
                if (sReqsWay == "GET")
                {
                    sResult = webClient.DownloadString(sHosturl);
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            // Any failure is reported only as false.
            return false;
        }
    }

    /// <summary>
    /// 按天写通信服务器日志（log/yyyyMM/yyyyMMdd_分类.log）
    /// </summary>
    public static void WriteLog(string title, string info, string category = "Server", string level = null)
    {
        try
        {
            string dir;
            if (HttpContext.Current != null)
            {
                // Web 请求中：log 为站点虚拟目录
                dir = HttpContext.Current.Server.MapPath("log");
            }
            else
            {
                // 无 HttpContext 时使用程序目录下的 log
                dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            }
            if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); }

            // 文件名：yyyyMMdd_分类.log
            string safeCat = Regex.Replace(string.IsNullOrEmpty(category) ? "Server" : category, @"[^\w\-]", "_");
            string folder = Path.Combine(dir, DateTime.Now.ToString("yyyyMM"));
            if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); }
            if (string.IsNullOrEmpty(level))
            {
                // 根据标题/内容简单推断级别，异常类自动标记为 Error
                string joined = title + " " + info;
                // Only "Exception" is matched case-insensitively; the Chinese keywords are matched
                // exactly.
                level = joined.IndexOf("异常", StringComparison.Ordinal) >= 0
                     || joined.IndexOf("报错", StringComparison.Ordinal) >= 0
                     || joined.IndexOf("错误", StringComparison.Ordinal) >= 0
                     || joined.IndexOf("失败", StringComparison.Ordinal) >= 0
                     || joined.IndexOf("Exception", StringComparison.OrdinalIgnoreCase) >= 0
                     ? "Error" : "Info";
            }
            // For example, category "Send msg/1" becomes "Send_msg_1", giving
            // yyyyMMdd_Send_msg_1.log. \w includes Unicode letters, so Chinese categories are
            // kept.
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_") + safeCat + ".log");
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + title + " " + info + Environment.NewLine;

            // 多线程追加写入需加锁
            lock (_logSyncRoot)
            {
                // UTF-8 without a byte-order mark.
                File.AppendAllText(file, line, new UTF8Encoding(false));
            }

            // 每天首次触发时清理超过 30 天的旧日志
            if (_lastLogCleanup.Date != DateTime.Today)
            {
                // The date is updated before the scan, so cleanup runs at most once per calendar
                // day per process.
                _lastLogCleanup = DateTime.Today;
                DateTime cutoff = DateTime.Now.AddDays(-30);
                // Walks every subfolder of log and deletes any file, not only .log files, last
                // written more than 30 days ago.
                foreach (string f in Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories))
                {
                    try { if (File.GetLastWriteTime(f) < cutoff) { File.Delete(f); } }
                    catch { /* 忽略单个文件清理失败 */ }
                }
            }
        }
        catch
        {
            // 日志写入失败不影响主流程
        }
    }

    private static readonly object _logSyncRoot = new object();
    /// <summary>
    /// MinValue makes the first log call of a process trigger cleanup.
    /// </summary>
    private static DateTime _lastLogCleanup = DateTime.MinValue;




    public void SetSignRemark(string userID, string signremark)
    {
        // Writes the profile field that the read-receipt lists show as Remark.
        _redis.HSet(_redisPrefix + "MemberList" + userID, "signremark", signremark);
    }
    public string DeleteRedisBykay(string userid)
    {
        try
        {
            for (var i = 0; i < viewdevice.Length; i++)
            {
                // Drops the queues of both device types. Errors are swallowed, and the result is
                // always "".
                _redis.Del(_redisPrefix + "Offlinemsg" + userid + "-" + viewdevice[i]);
            }
        }
        catch (Exception e)
        {
            var ss = e.Message.ToString();
        }
        return "";
    }

    public string DeleteRedisExpireData(string userid, string fromdevice, int Days, int num)
    {
        int count = 0;
        string resultmsg = "";
        try
        {
            if (!string.IsNullOrEmpty(userid))
            {
                var arrmsg = (_redis.HGetAll<string>(_redisPrefix + "Offlinemsg" + userid + "-" + fromdevice)).Select(a => (a.Key, a.Value)).OrderBy(a => a.Key).ToArray().ToArray();

                foreach (var thismsg in arrmsg)
                {
                    var strmsg = thismsg.Value.ToString();
                    var timestamp = thismsg.Key.ToString();
                    if (!string.IsNullOrEmpty(timestamp))
                    {
                        // Today's date at midnight.
                        DateTime today = DateTime.ParseExact(DateTime.Now.ToString("yyyy-MM-dd"), "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture);
                        // Keys must parse as millisecond integers. A non-numeric key throws, the
                        // error message is returned, and later entries are left unchecked.
                        DateTime msgTime = ToLocalTimeDateByMilliseconds(Int64.Parse(timestamp));

                        // The message's local date at midnight.
                        DateTime msgDate = DateTime.ParseExact(msgTime.ToString("yyyy-MM-dd"), "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture);
                        TimeSpan age = today - msgDate;
                        // Compares whole calendar days. With Days 7, an entry 8 days old is
                        // deleted and one 7 days old is kept. Today's entries are never deleted,
                        // even for a negative Days.
                        if (age.Days > 0 && age.Days > Days)
                        {
                            count++;
                            _redis.HDel(_redisPrefix + "Offlinemsg" + userid + "-" + fromdevice, timestamp);
                        }
                    }
                }
                // Reported whether or not anything was deleted.
                resultmsg = "删除redis数据成功";
            }
            else
            {
                resultmsg = "userid 为空！";
            }
        }
        catch (Exception e)
        {
            resultmsg = e.Message.ToString();
        }
        return resultmsg;
    }

    /// <summary>
    /// 将Unix时间戳(秒)转换成本地时间
    /// </summary>
    public static DateTime ToLocalTimeDateBySeconds(long unix)
    {
        DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(unix);
        return dateTimeOffset.ToLocalTime().DateTime;
    }
    /// <summary>
    /// 将System.DateTime时间转换成Unix时间戳(秒)
    /// </summary>
    public static long ToUnixTimestampBySeconds(DateTime dt)
    {
        DateTimeOffset dateTimeOffset = new DateTimeOffset(dt);
        return dateTimeOffset.ToUnixTimeSeconds();
    }
    /// <summary>
    /// 时间转换成时间戳(秒)
    /// </summary>
    public long DateTimeToTimeStamp(DateTime dateTime)
    {
        // Seconds since the Unix epoch. ToUniversalTime treats Unspecified values as local.
        return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }
    /// <summary>
    /// 时间转换成时间戳(毫秒)
    /// </summary>
    public long DateTimeToLongTimeStamp(DateTime dateTime)
    {
        // Milliseconds since the Unix epoch. Current values have 13 digits, which keeps the string
        // order of timestamp keys chronological.
        return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
    }


}
