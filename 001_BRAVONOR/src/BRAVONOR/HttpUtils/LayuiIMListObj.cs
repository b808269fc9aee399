/*
 * Pairs the friend-group and chat-group lists; both start empty rather than null.
 */
using System.Collections.Generic;
using System.Web;

namespace BRAVONOR.HttpUtils
{
    public class LayuiIMListObj
    {
        public List<LayuiIMFriend> friend = new List<LayuiIMFriend>();
        public List<LayuiIMGroup> group = new List<LayuiIMGroup>();
    }
}
