using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebSocket4Net;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Windows.Forms;

using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Management;
using System.Windows.Forms;
using System.Web;
using System.Web.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using System.Net.Http.Headers;

namespace BRAVONOR
{
    public partial class imcontrol : System.Web.UI.Page
    {
        private const int ChatRecordApiTimeoutMs = 20000;

        //获取表情图片对象
        public System.Drawing.Image ResourceImage;
        //图片显示宽度
        private int ImageWidth;
        //图片显示高度
        private int ImageHeight;

        // 发送端 cid 去重（30 分钟内同一 sender+cid 只发一次，防止误触重发）
        private static bool QfIsRecentCid(string key)
        {
            // A null or empty key is never treated as a duplicate.
            if (string.IsNullOrEmpty(key)) return false;
            lock (_qfCidSync)
            {
                // Only entries older than 30 minutes are purged, on every check; one exactly 30
                // minutes old still counts as recent.
                var now = DateTime.Now;
                // Expired keys are collected first and removed after the loop, because removing
                // from the dictionary while enumerating it throws.
                var stale = new List<string>();
                foreach (var kv in _qfSentCids)
                    if ((now - kv.Value).TotalMinutes > 30) stale.Add(kv.Key);
                foreach (var k in stale) _qfSentCids.Remove(k);
                // This only checks; a key counts as sent only after QfRememberCid stores it.
                return _qfSentCids.ContainsKey(key);
            }
        }
        private static void QfRememberCid(string key)
        {
            if (string.IsNullOrEmpty(key)) return;
            // Storing a key again resets its time and restarts the 30-minute window.
            lock (_qfCidSync) { _qfSentCids[key] = DateTime.Now; }
        }
    }
}
