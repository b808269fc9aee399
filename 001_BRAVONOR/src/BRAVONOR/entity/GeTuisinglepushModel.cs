namespace BRAVONOR.entity
{
    /// <summary>
    /// 个推单推返回结果类
    /// </summary>
    public class GeTuisinglepushModel
    {
        /// <summary>
        /// 	返回消息: success/sign error
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 	返回码
        /// </summary>
        public int? code { get; set; }
        /// <summary>
        /// 推送结果信息
        /// </summary>
        public AppResultModelDetail data { get; set; }

    }
    /// <summary>
    /// 个推单推返回data数据
    /// </summary>
    public class GeTuisinglepushModelDetail
    {
        /// <summary>
        /// 	不在线用户CID列表（仅在target_is_online为TRUE时有效，返回空表示无不在线用户）
        /// </summary>
        public string successed_offline { get; set; }
        /// <summary>
        /// 	在线用户CID列表
        /// </summary>
        public string successed_online { get; set; }
        /// <summary>
        /// 失败用户 alias列表
        /// </summary>
        public string successed_ignore { get; set; }
    }
}
