/*
 * Holds one chat group for a Layui IM list. Its member list starts empty, so a new group has an
 * empty member array.
 */
using System.Collections.Generic;
using System.Web;

namespace BRAVONOR.HttpUtils
{
    public class LayuiIMGroup
    {
        public string id;//群id
        public string groupname;//群名
        public string avatar;//群头像
        public string unreadnum;//未读数
        public List<LayuiMember> list = new List<LayuiMember>();

    }
}
