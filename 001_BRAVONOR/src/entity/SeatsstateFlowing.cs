using System;

namespace entity
{
    /// <summary>
    ///座席状态变更流水表：记录座席状态改变情况,记录跟踪座席业务情况
    /// </summary>
    public class SeatsstateFlowing
    {
        /// <summary>
        /// id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 企业ID
        /// </summary>
        public int Enterid { get; set; }
        /// <summary>
        /// 工号
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// 座席姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 分机号
        /// </summary>
        public int Extension { get; set; }
        /// <summary>
        /// 登录状态
        /// </summary>
        public int LoginState { get; set; }
        /// <summary>
        /// 全自动 半自动 手动 区分
        /// </summary>
        public int AutomaticManualType { get; set; }
        /// <summary>
        /// 置忙 置闲 登录 注销 区分
        /// </summary>
        public int LoginStateType { get; set; }
        /// <summary>
        /// 座席模式
        /// </summary>
        public int SeatsModel { get; set; }
        /// <summary>
        /// 座席状态
        /// </summary>
        public int SeatsState { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime? AddTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
