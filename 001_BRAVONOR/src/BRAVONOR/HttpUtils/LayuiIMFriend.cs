/*
 * Holds one friend group for a Layui IM list: group id, name, online count and member list.
 */
using System.Collections.Generic;
using System.Web;

namespace BRAVONOR.HttpUtils
{
    public class LayuiIMFriend
    {
        public int id;//=-1-分组id
        public string groupname;//-"超级管理员"-分组名
        public int online;//=2-在线人数
        public List<LayuiMember> list = new List<LayuiMember>();
    }
}
