using System.Web;

namespace BRAVONOR.HttpUtils
{
    public class LayuiMember
    {
        public string id;//客服id
        public string username;//客服登录名即log_name
        /// <summary>
        /// 状态有3种：1：ON,0:OFF,2:BUSY
        /// </summary>
        public string status;//="offline"-忙碌， ="online"-在线
        public string sign;//=""-签名
        public string avatar;//=""-头像
        public string belonguserid;//=""-客户的主账号
        /// <summary>
        /// usertype and state default to "EP" and "1" when the caller leaves them unset.
        /// </summary>
        public string usertype = "EP";//=""-客户标识
        public string state = "1";//=""-客户状态，计划扩展用于群等
    }
}
