/*
 * Shapes a push-send response with a message, a nullable numeric code and a data object, plus a
 * separate detail type with three string fields named for offline, online and ignored success.
 */
using System.Web;

/// <summary>
/// GeTuisinglepushModel 的摘要说明
/// </summary>
namespace BRAVONOR.entity
{
    public class GeTuisinglepushModel
    {

        public string msg { get; set; }
        public int? code { get; set; }
        public AppResultModelDetail data { get; set; }
    }
    public class GeTuisinglepushModelDetail
    {

        public string successed_offline { get; set; }
        public string successed_online { get; set; }
        public string successed_ignore { get; set; }
    }
}
