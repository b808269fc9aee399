namespace BRAVONOR.entity
{
    /// <summary>
    /// 个推获取token返回结果类
    /// </summary>
    public class GeTuiTokenModel
    {
        /// <summary>
        /// 返回消息: success/sign error
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 返回码
        /// </summary>
        public int? code { get; set; }
        /// <summary>
        /// token信息
        /// </summary>
        public AppResultModelDetail data { get; set; }

    }
    /// <summary>
    /// 个推获取token的返回data结果类
    /// </summary>
    public class AppResultModelDetail
    {
        /// <summary>
        ///结果中 token过期时间，13位时间戳
        /// </summary>
        public string expire_time { get; set; }
        /// <summary>
        /// 	鉴权结果token，返回不为空值则代表鉴权成功。
        /// </summary>
        public string token { get; set; }

    }
}
