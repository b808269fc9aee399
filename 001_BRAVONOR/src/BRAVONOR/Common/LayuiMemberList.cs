/*
 * Shapes a group member list reply: a code and message, plus data holding an owner and further
 * members. Each member carries an id, a name, a presence status, a signature, an avatar and the id
 * of who added it. The user type defaults to EP and the message state defaults to 1.
 */
using System.Collections.Generic;

namespace BRAVONOR.Common
{
    /// <summary>
    ///  layuiimgroup 群组成员列表
    /// </summary>
    public class LayuiMemberList
    {
        public int code;

        public string msg;

        public LayuiMemberArray data = new LayuiMemberArray();
    }

    public class LayuiMemberArray
    {
        public LayuiMember owner = new LayuiMember();

        /// <summary>
        /// Typed as object, so the entries need not be LayuiMember.
        /// </summary>
        public List<object> list = new List<object>();
    }

    public class LayuiMember
    {
        public string id;

        public string username;

        // 在线状态 online：在线、hide：隐身
        public string status;

        // 个性签名
        public string sign;

        // 头像
        public string avatar;

        // 操作加入成员（比如 移交重复群 时 保留操作的成员 不被清理）
        public string belonguserid;

        /* 自定义属性 */

        // 单聊：U（企业平台用户）、EL（企业系统登录账户）、EP（企业平台客服登录账户）、SP（系统平台客服登录账户）

        // 群聊：G

        public string usertype = "EP";

        // 群聊消息状态值 4：屏蔽群消息，仅接收我被@的消息，1：正常，0：屏蔽消息，2：暂不加入群（操作加入成员，已邀请未加入操作），3：未受邀加入（未进行操作加入成员，自定义状态，因为又不想为了状态而加入群组）
        public string state = "1";
    }
}
