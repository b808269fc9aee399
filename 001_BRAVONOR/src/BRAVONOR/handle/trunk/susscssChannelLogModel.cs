/*
 * Success envelope for the channel handler: errno "0" with a one-item ChannelModel list.
 * ChannelModel holds the channel number, type, binding mode, bound seat, trunk number, pick user
 * ID and extension, all as strings.
 */
using System.Collections.Generic;
using System.Web;

namespace BRAVONOR.handle.trunk
{
    public class susscssChannelLogModel
    {
        public string errno { get; set; }
        public List<ChannelModel> data { get; set; }
    }

    public class ChannelModel
    {
        public string no { get; set; }
        public string type { get; set; }
        public string channelmode { get; set; }
        public string bindseatlist { get; set; }
        public string trunknumber { get; set; }
        public string logname { get; set; }
        public string Extension { get; set; }

    }

}
