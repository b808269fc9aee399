using System;
using System.Configuration;
using FreeRedis;

/// <summary>
/// The program's one ImClient, made from Web.config (Redis setting, Im_ServersUrl,
/// Adminbackstage:Adminport as the archive server), and static forwarders to it.
/// </summary>
public static class ImHelper
{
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

    /// <summary>servers: comma-separated host:port list; empty takes Im_ServersUrl.</summary>
    public static void Initialization(string servers)
    {
        if (string.IsNullOrEmpty(servers))
            servers = ConfigurationManager.AppSettings["Im_ServersUrl"];
        _client = new ImClient(new ImClientOptions
        {
            Redis = new RedisClient(ConfigurationManager.AppSettings["Redis"]),
            Servers = servers.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries),
            PathMatch = "/ws",
            AuthServer = ConfigurationManager.AppSettings["Adminbackstage"] + ":" + ConfigurationManager.AppSettings["Adminport"]
        });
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
