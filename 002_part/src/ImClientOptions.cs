using FreeRedis;

/// <summary>
/// Settings of an ImClient: the Redis connection, the IM servers (host:port), the WebSocket path
/// and the archive server (host:port).
/// </summary>
public class ImClientOptions
{
    public RedisClient Redis { get; set; }
    public string[] Servers { get; set; }
    public string PathMatch { get; set; }
    public string AuthServer { get; set; }
}
