/*
 * Keeps one process-wide WebSocket4Net connection that callers reuse while its URL is unchanged
 * and it is open. EnsureConnected replaces the socket under a lock when the URL differs or the
 * connection is not open, then waits up to about three seconds for it to open. Send writes text
 * only through an open socket. The event handlers are empty and are attached so they can be
 * detached from a discarded socket.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using WebSocket4Net;
using Newtonsoft.Json;

public static class WebSocketManager
{
    /// <summary>
    /// Replaced together with _currentServerUrl inside the lock. CurrentWebSocketId only records
    /// the id from the latest EnsureConnected call.
    /// </summary>
    private static WebSocket _webSocket;
    private static readonly object _lockObj = new object();
    private static string _currentServerUrl = "";

    public static string CurrentWebSocketId { get; private set; } = "";

    /// <summary>
    /// 建立新的 WebSocket，或在原 URL 改變時關掉重建
    /// </summary>
    public static WebSocket EnsureConnected(string serverUrl, string webSocketId)
    {
        // A blank URL returns null and leaves the current socket untouched.
        if (string.IsNullOrWhiteSpace(serverUrl))
            return null;

        // 若連線已開啟且 URL 未改變，直接使用
        if (_webSocket != null && _currentServerUrl == serverUrl &&
            _webSocket.State == WebSocketState.Open)
        {
            CurrentWebSocketId = webSocketId;
            return _webSocket;
        }

        lock (_lockObj)
        {
            // 雙重檢查，可能在等待鎖時其他執行緒已完成
            if (_webSocket != null && _currentServerUrl == serverUrl &&
                _webSocket.State == WebSocketState.Open)
            {
                CurrentWebSocketId = webSocketId;
                return _webSocket;
            }

            // 關閉舊連線
            if (_webSocket != null)
            {
                try
                {
                    if (_webSocket.State == WebSocketState.Open || _webSocket.State == WebSocketState.Connecting)
                        _webSocket.Close();
                }
                catch { }
                // Detaches the handlers from the old socket so its late events no longer reach
                // this class.
                _webSocket.Opened -= OnOpened;
                _webSocket.Error -= OnError;
                _webSocket.Closed -= OnClosed;
                _webSocket.MessageReceived -= OnMessageReceived;
                _webSocket = null;
            }

            try
            {
                _webSocket = new WebSocket(serverUrl);
                _currentServerUrl = serverUrl;
                CurrentWebSocketId = webSocketId;

                _webSocket.Opened += OnOpened;
                _webSocket.Error += OnError;
                _webSocket.Closed += OnClosed;
                _webSocket.MessageReceived += OnMessageReceived;

                // Open returns before the handshake finishes. The loop then checks State every 100
                // ms, up to 30 times, and the socket is returned even if it is still not open.
                _webSocket.Open();

                // 等待連線成功（最多 3 秒）
                for (int i = 0; i < 30 && _webSocket.State != WebSocketState.Open; i++)
                    Thread.Sleep(100);
            }
            catch (Exception)
            {
                // 連線失敗，但不中斷程式
            }

            // This is null if the constructor threw, or it may be a socket that has not opened
            // yet.
            return _webSocket;
        }
    }

    /// <summary>
    /// 發送訊息（若已連線）
    /// </summary>
    public static bool Send(string message)
    {
        // A local copy keeps the state check and Send on the same instance, even if
        // EnsureConnected replaces the field in between.
        var ws = _webSocket;
        if (ws == null || ws.State != WebSocketState.Open)
            return false;
        try
        {
            ws.Send(message);
            return true;
        }
        catch
        {
            return false;
        }
    }

    private static void OnOpened(object sender, EventArgs e) { }
    private static void OnError(object sender, SuperSocket.ClientEngine.ErrorEventArgs e) { }
    private static void OnClosed(object sender, EventArgs e) { }
    private static void OnMessageReceived(object sender, MessageReceivedEventArgs e) { }
}
