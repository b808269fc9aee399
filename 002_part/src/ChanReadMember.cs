using System.Collections.Generic;

/// <summary>
/// Read state of one message (cid) in a channel or private chat; serialized as JSON.
/// </summary>
public class ChanReadMember
{
    public string chanid { get; set; }
    public string cid { get; set; }
    public string msgtype { get; set; }
    public int readcounts { get; set; }
    public int unreadcounts { get; set; }
    public List<object> readlist { get; set; }
    public List<object> unreadlist { get; set; }
}
