/*
 * Field-only classes matching the XML of incoming text, image, voice and short-video messages,
 * plus a helper that converts between such XML strings and objects with XmlSerializer. Each public
 * field maps to a child element of the same name, and the root element name defaults to the class
 * name.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace BRAVONOR
{
    /// <summary>
    /// Text message shape. The other classes repeat its header fields and differ only in their
    /// content fields.
    /// </summary>
    [Serializable]
    public class root
    {
        /// 发送方微信
        public string ToUserName;

        /// 开发者微信
        public string FromUserName;

        /// 消息创建时间
        public long CreateTime;

        /// 消息类型
        public string MsgType;

        /// 文本消息内容
        public string Content;

        /// 消息Id
        public string MsgId;
    }

    /// 图片消息
    [Serializable]
    public class rootpic
    {
        /// 发送方微信
        public string ToUserName;

        /// 开发者微信
        public string FromUserName;

        /// 消息创建时间
        public long CreateTime;

        /// 消息类型 取值：image
        public string MsgType;

        /// 图片链接
        public string PicUrl;

        /// 消息Id
        public string MsgId;

        /// 图片消息媒体id，可以调用多媒体文件下载接口拉取数据。这里微信提供的接口只能获取三天之内上传的图片，之后无法获取到上传的图片。
        public string MediaId;
    }
    [Serializable]
    public class rootvoc
    {
        /// 发送方微信
        public string ToUserName;

        /// 开发者微信
        public string FromUserName;

        /// 消息创建时间
        public long CreateTime;

        /// 消息类型  取值：voice
        public string MsgType;

        /// 图片消息媒体id，可以调用多媒体文件下载接口拉取数据。这里微信提供的接口只能获取三天之内上传的图片，之后无法获取到上传的图片。
        public string MediaId;

        /// 语音格式
        public string Format;

        /// 消息id
        public string MsgId;

        /// 开通语音识别后，用户每次发送语音给公众号时，微信会在推送的语音消息XML数据包中，增加一个Recognition字段
        public string Recognition;
    }
    /// <summary>
    /// Short-video message shape, with a thumbnail media ID alongside the media ID.
    /// </summary>
    [Serializable]
    public class rootshortvideo
    {
        /// 发送方微信
        public string ToUserName;

        /// 开发者微信
        public string FromUserName;

        /// 消息创建时间
        public long CreateTime;

        /// 消息类型  取值：shortvideo
        public string MsgType;

        /// 图片消息媒体id，可以调用多媒体文件下载接口拉取数据。这里微信提供的接口只能获取三天之内上传的图片，之后无法获取到上传的图片。
        public string MediaId;

        /// 视频消息缩略图的媒体ID
        public string ThumbMediaId;

        /// 消息id
        public string MsgId;
    }
    public class XmlSerialize
    {
        /// 把xml转成特定的实体
        public static T DeserializeXML<T>(string xmlObj)
        {
            // A new serializer is built for T on every call. The XML root must match T's element
            // name, or Deserialize throws InvalidOperationException.
            XmlSerializer xmldes = new XmlSerializer(typeof(T));
            using (StringReader sr = new StringReader(xmlObj))
            {
                return (T)xmldes.Deserialize(sr);
            }
        }

        /// 序列化 生成XML
        /// 要序列化的对象
        /// XML字符串
        public static string SerializeXML<T>(T obj)
        {
            using (StringWriter sw = new StringWriter())
            {
                // Uses the runtime type of obj rather than T, so a subclass instance writes its
                // own fields as well. A null obj throws at GetType.
                XmlSerializer xz = new XmlSerializer(obj.GetType());
                xz.Serialize(sw, obj);
                // XML written through a StringWriter declares utf-16 as its encoding in the
                // header.
                return sw.ToString();
            }
        }
    }
}
