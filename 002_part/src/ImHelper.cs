using System;
using System.Configuration;
using FreeRedis;

/// <summary>
/// The program's one ImClient, made from Web.config (Redis setting, Im_ServersUrl,
/// Adminbackstage:Adminport as the archive server), and static forwarders to it.
/// </summary>
public static class ImHelper
{
    public const string PathMatch = "/ws";
    /// <summary>Key prefix of the client's Redis keys ("wsim_ws"), as ImClient builds it from PathMatch.</summary>
    public static readonly string RedisPrefix = "wsim" + PathMatch.Replace('/', '_');

    private static readonly object _sync = new object();
    private static RedisClient _redis;
    private static ImClient _client;

    public static ImClient Instance
    {
        get
        {
            if (_client == null)
                Initialization("");
            return _client;
        }
    }

    /// <summary>The Redis connection the client uses (one for the program).</summary>
    public static RedisClient Redis
    {
        get
        {
            if (_client == null)
                Initialization("");
            return _redis;
        }
    }

    /// <summary>servers: comma-separated host:port list; empty takes Im_ServersUrl.</summary>
    public static void Initialization(string servers)
    {
        if (string.IsNullOrEmpty(servers))
            servers = ConfigurationManager.AppSettings["Im_ServersUrl"];
        lock (_sync)
        {
            if (_redis == null)
                _redis = new RedisClient(ConfigurationManager.AppSettings["Redis"]);
            _client = new ImClient(new ImClientOptions
            {
                Redis = _redis,
                Servers = servers.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries),
                PathMatch = PathMatch,
                AuthServer = ConfigurationManager.AppSettings["Adminbackstage"] + ":" + ConfigurationManager.AppSettings["Adminport"]
            });
        }
    }

    public static string SendMemberMessage(string SenderUserID, string toUserID, object message, bool isReceipt, string fromdevice, string opetype)
    {
        return Instance.SendMemberMessage(SenderUserID, toUserID, message, isReceipt, fromdevice, opetype);
    }

    public static string DeleteRedisBykay(string userid)
    {
        return Instance.DeleteRedisBykay(userid);
    }

    public static string DeleteRedisExpireData(string userid, string fromdevice, int Days, int num)
    {
        return Instance.DeleteRedisExpireData(userid, fromdevice, Days, num);
    }

    public static int Resetunreadmarkprivate(string MyUserID, string FriendUserID, string fromdevice)
    {
        return Instance.Resetunreadmarkprivate(MyUserID, FriendUserID, fromdevice);
    }

    public static int Resetunreadmarkchan(string MyUserID, string ChanID, string fromdevice)
    {
        return Instance.Resetunreadmarkchan(MyUserID, ChanID, fromdevice);
    }
}
