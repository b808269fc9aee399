namespace BRAVONOR.entity
{
    /// <summary>
    /// 查询用户在线状态实体类
    /// </summary>
    public class GeTuiUserStatusModel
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
        ///状态结果
        /// </summary>
        public GeTuiUserStatusModelDetail data { get; set; }

    }
    /// <summary>
    /// 查询用户在线状态data的实体类
    /// </summary>
    public class GeTuiUserStatusModelDetail
    {
        /// <summary>
        /// 最后上线时间
        /// </summary>
        public string last_login_time { get; set; }
        /// <summary>
        /// 	用户状态:在线online, 不在线offline,未知unknow
        /// </summary>
        public string status { get; set; }

    }
}
