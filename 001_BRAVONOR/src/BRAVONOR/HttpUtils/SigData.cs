using System.Web;

namespace BRAVONOR.HttpUtils
{
    /// <summary>
    /// Pairs a received signature with the raw data it is checked against.
    /// </summary>
    public class SigData
    {
        /// <summary>
        /// 传入签名
        /// </summary>
        public string signature { get; set; }
        /// <summary>
        /// 原始签名数据
        /// </summary>
        public string sig { get; set; }
    }
}
