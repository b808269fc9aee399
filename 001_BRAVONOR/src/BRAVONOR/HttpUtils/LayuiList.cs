/*
 * Wraps a status code and message around list data that starts non-null.
 */
using System.Web;

namespace BRAVONOR.HttpUtils
{
    public class LayuiList
    {
        public int code;//=1-0成功其它失败
        public string msg;//="Invalid token"-出错信息。
        public LayuiIMListObj data = new LayuiIMListObj();
    }
}
