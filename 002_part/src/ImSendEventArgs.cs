using System;
using System.Collections.Generic;

/// <summary>
/// One message on its way to the clients of one IM server.
/// </summary>
public class ImSendEventArgs : EventArgs
{
    public ImSendEventArgs(string server, Guid senderClientId, object message, bool receipt)
    {
        Server = server;
        SenderClientId = senderClientId;
        Message = message;
        Receipt = receipt;
    }

    public string Server { get; }
    public Guid SenderClientId { get; }
    public List<Guid> ReceiveClientId { get; } = new List<Guid>();
    public object Message { get; }
    public bool Receipt { get; }
}
