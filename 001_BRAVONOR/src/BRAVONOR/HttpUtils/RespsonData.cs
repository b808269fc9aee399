using System.Web;

namespace BRAVONOR.HttpUtils
{
    /// <summary>
    /// rtncode is text, so a success check compares it with "0" as a string.
    /// </summary>
    public  class RespsonData
    {
        /// <summary>
        /// 错误码，0 表示成功，非 0 表示失败
        /// </summary>
        public string rtncode { get; set; }
        /// <summary>
        /// 返回错误消息。
        /// </summary>
        public string RtnInfo { get; set; }
    }
}
