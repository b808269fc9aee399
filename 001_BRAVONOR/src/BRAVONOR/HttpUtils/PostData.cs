/*
 * Carries the fields of one request to the visitor-terminal API as string properties. Every value,
 * timestamp and pickup included, is text, so any numeric or true/false meaning depends on the code
 * that fills or reads it. Nothing is validated here, and any property left unset stays null.
 */
using System.Web;

namespace BRAVONOR.HttpUtils
{
    /// <summary>
    /// Plain property bag with no constructor logic, so a new instance has every property null
    /// until it is assigned.
    /// </summary>
    public  class PostData
    {
        /// <summary>
        /// API版本 
        /// </summary>
        public string version { get; set; }
        /// <summary>
        /// 字符集
        /// </summary>
        public string charset { get; set; }
        /// <summary>
        /// 请求时的时间，从1970年1月1日0时0分0秒开始到该时刻的总秒数（可选参数）
        /// </summary>
        public string timestamp { get; set; }
        /// <summary>
        /// enterid
        /// </summary>
        public string enterid { get; set; }
        /// <summary>
        /// 应用ID。
        /// </summary>
        public string appid { get; set; }
        /// <summary>
        /// SPM系统访客终端标识。
        /// </summary>
        public string listenertoch { get; set; }
        /// <summary>
        /// 访客接收消息的终端标识。
        /// </summary>
        public string listenerfromch { get; set; }
        /// <summary>
        /// 消息的类型名
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 值为true或false，表示是否拾取访问接口的此方发送的消息。
        /// </summary>
        public string pickup { get; set; }

        public string switchs { get; set; }

        public string open_ai_anwer_state { get; set; }

        public string sendlogname { get; set; }

        //加密对象
        public string sign { get; set; }
        //访客终端API名。
        public string methodname { get; set; }
        public string transferroam { get; set; }
        //访客编号
        public string vistorid { get; set; }
        //访客手机号
        public string phone { get; set; }
        public string eventid2 { get; set; }
        public string opertype { get; set; }

        public string open_ai_dialog_state { get; set; }

        /// <summary>
        /// 聊天记录信息
        /// </summary>
        public string chatcontent { get; set; }

        /// <summary>
        /// AI聊天内容播放状态
        /// </summary>
        public string aichatcontent_playstate { get; set; }

        public string expand1 { get; set; }
        public string expand2 { get; set; }
    }
}
