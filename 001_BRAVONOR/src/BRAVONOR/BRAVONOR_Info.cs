/*
 * Defines flat data classes for incoming message payloads of several kinds (text, picture, short
 * video, voice, location), a chat-style SenderMess record with string properties, and an
 * XmlSerialize helper that converts XML text to any of these types and back with XmlSerializer.
 * XmlSerializer maps the public fields to child elements by name, so element names in the XML must
 * match the field names exactly. The expected root element is the class name, for example root for
 * a text message.
 */
using System;
using System.Web;
using System.Xml.Serialization;

namespace BRAVONOR
{
    /// <summary>
    /// 文本消息
    /// </summary>
    [Serializable]
    public class root
    {
        public string ToUserName;
        public string FromUserName;
        /// <summary>
        /// Read as a 64-bit integer, so the CreateTime element must hold digits; any other text
        /// makes Deserialize throw.
        /// </summary>
        public long CreateTime;
        public string MsgType;
        public string Content;
        public string MsgId;
    }
    /// <summary>
    /// 图片消息
    /// </summary>
    [Serializable]
    public class rootpic
    {
        public string ToUserName;
        public string FromUserName;
        public long CreateTime;
        public string MsgType;
        public string PicUrl;
        public string MsgId;
        public string MediaId;
    }
    public class XmlSerialize
    {
        /// <summary>
        /// A new XmlSerializer is built for T on each call. Malformed XML, or a root element that
        /// does not match T, throws, and nothing here catches it.
        /// </summary>
        public static T DeserializeXML<T>(string xmlObj)
        {
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
            using (System.IO.StringReader read = new System.IO.StringReader(xmlObj))
            {
                return (T)xs.Deserialize(read);
            }
        }
        public static string SerializeXML<T>(T obj)
        {
            using (System.IO.StringWriter write = new System.IO.StringWriter())
            {
                // Uses the runtime type of obj rather than T, so a subclass passed as its base
                // type is written with its own fields. A null obj throws at GetType.
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(obj.GetType());
                xs.Serialize(write, obj);
                // StringWriter reports UTF-16, so the XML declaration in the returned text says
                // utf-16 even though the result is an ordinary .NET string.
                return write.ToString();
            }
        }
    }
    public class SenderMess
    {
        public string type { set; get; }
        public string sender { set; get; }
        public string SenderUserID { set; get; }
        public string senderNick { set; get; }
        public string ToUserID { set; get; }
        public string chan { set; get; }
        public string timestamp { set; get; }
        public string fromdevice { set; get; }
        public string content { set; get; }
        public string cid { set; get; }
        public string opetype { set; get; }
    }
    /// <summary>
    /// 视频消息
    /// </summary>
    [Serializable]
    public class rootshortvideo
    {
        public string ToUserName;
        public string FromUserName;
        public long CreateTime;
        public string MsgType;
        public string MediaId;
        public string ThumbMediaId;
        public string MsgId;
    }
    /// <summary>
    /// 语音消息
    /// </summary>
    [Serializable]
    public class rootvoc
    {
        public string ToUserName;
        public string FromUserName;
        public long CreateTime;
        public string MsgType;
        public string MediaId;
        public string Format;
        public string MsgId;
        public string Recognition;
    }
    /// <summary>
    /// 地理位置消息
    /// </summary>
    [Serializable]
    public class rootlocation
    {
        public string ToUserName;
        public string FromUserName;
        public long CreateTime;
        public string MsgType;
        /// <summary>
        /// Coordinates and Scale are kept as strings, so they are not checked as numbers when read.
        /// </summary>
        public string Location_X;
        public string Location_Y;
        public string Scale;
        public string Label;
        public string MsgId;
    }
}
