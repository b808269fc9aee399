/*
 * Turns a location into a map image that is posted as a chat record. The type value picks the
 * source. "0" uses the jw coordinate directly with the AMap static map service. "1" resolves a
 * cell tower from Mcc, Mnc, Lac and Ci, and any other value resolves a WiFi MAC; both of these
 * look the position up through cellocation and then draw it with the Baidu static map service.
 * downloadimage saves the image under upfiles, an [IMG] tag holding its absolute URL is inserted
 * into tbl_enterchatlist for logname and logname1, and the image's site-relative path is written
 * back. Service addresses come from appSettings through Setting, with built-in defaults.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net;
using System.IO;
using System.Web.Services;
using System.Xml;
using System.Data.Odbc;
using System.Data.Common;

namespace BRAVONOR.handle 
{
    /// <summary>
    /// getlocationpic 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
   
    public class getlocationpic : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {

            context.Response.ContentType = "text/plain";
            // Both names default to "0", which the type "0" branch treats as missing.
            string logname = "0";
            string logname1 = "0";
            string jwdstr = "";
            string type = "";
            string mcc = "";
            string mnc = "";
            string lac = "";
            string ci = "";
            string mac = "";
            string strresult;
            string mapUrl;

            DbParameter[] parms;
            // Each request value is copied only when it is present and non-empty, so an absent or
            // empty value keeps the default above.
            if (context.Request["logname"] != "" && context.Request["logname"] != null)
            {
                logname = context.Request["logname"].ToString();
            }
            if (context.Request["logname1"] != "" && context.Request["logname1"] != null)
            {
                logname1 = context.Request["logname1"].ToString();
            }
            if (context.Request["jw"] != "" && context.Request["jw"] != null)
            {
                jwdstr = context.Request["jw"].ToString();
            }
            if (context.Request["type"] != "" && context.Request["type"] != null)
            {
                type = context.Request["type"].ToString();
            }


            // Type is compared as a string, so an absent type stays empty and falls through to the
            // WiFi branch.
            if (type == "0") // pc照片
            {
                // jwdstr fills both {0} slots, so the map center and marker A share one
                // coordinate, passed exactly as sent.
                mapUrl = string.Format(Setting("AmapStaticMapUrl", "http://restapi.amap.com/v3/staticmap") + "?location={0}&zoom=17&size=750*300&markers=mid,,A:{0}&key=YOUR_AMAP_KEY", jwdstr);
                // The image is downloaded before the name check, so a request without both names
                // still saves a file but writes nothing back.
                string[] strarry=downloadimage(mapUrl);
                if (logname != "0" && logname1 != "0")
                {

                    strresult = "[IMG]" + strarry[0] + "[/IMG]";
                    // The ? markers are bound by position, because ODBC text commands ignore
                    // parameter names. The array below must therefore list logname, userid,
                    // userid1, content, fontcss, chattime and logdate in this order. EnterID comes
                    // from the first tbl_user row whose logname matches, and with no such row the
                    // subquery yields NULL. Type 0 and MsgType 2 are fixed in all three branches.
                    string insertSql = @"insert into tbl_enterchatlist(EnterID
                                              ,Type
                                              ,MsgType
                                              ,Userid
                                              ,Userid1
                                              ,Content
                                              ,Fontcss
                                              ,Chattime
                                              ,LogDate
                                              )values
                                              (
                                              (select convert(enterid,char(50)) enterid from tbl_user where logname=? limit 0,1)
                                              ,0
                                              ,2
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              )";
                    // logname is bound twice, once for the EnterID lookup and once as Userid.
                    // Chattime is formatted by DateTime.ToString in the server's current culture,
                    // and LogDate keeps only the short date.
                    parms = new OdbcParameter[] { new OdbcParameter("logname", logname), new OdbcParameter("userid", logname), new OdbcParameter("userid1", logname1), new OdbcParameter("content", strresult), new OdbcParameter("fontcss", "宋体|14|#0000FF"), new OdbcParameter("chattime", DateTime.Now.ToString()), new OdbcParameter("logdate", DateTime.Now.ToShortDateString()) };
                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, insertSql, parms);


                    // Writes element 1 of downloadimage's result, the site-relative path, which is
                    // filled even when the download itself failed.
                    context.Response.Write(strarry[1]);
                }
            }
            else if (type == "1") // 移动设备基站
            {
                if (context.Request["Mcc"] != "" && context.Request["Mcc"] != null)
                {
                    mcc = context.Request["Mcc"].ToString();
                }
                if (context.Request["Mnc"] != "" && context.Request["Mnc"] != null)
                {
                    mnc = context.Request["Mnc"].ToString();
                }
                if (context.Request["Lac"] != "" && context.Request["Lac"] != null)
                {
                    lac = context.Request["Lac"].ToString();
                }
                if (context.Request["Ci"] != "" && context.Request["Ci"] != null)
                {
                    ci = context.Request["Ci"].ToString();
                }
                // Returns latitude, longitude and address. A reply that is not XML, or one that
                // lacks the lat, lon or address node, throws out of this handler rather than
                // returning empty strings.
                string[] strarray = resolvebasiclocation(mcc, mnc, lac, ci);
                // Only an empty lat element leads to the "no" reply. Unlike type "0", logname and
                // logname1 are not checked here, so the insert can run with their "0" defaults.
                if (strarray[0].Length > 0)
                {
                    // Baidu's center takes longitude first, so latitude 31.2 with longitude 121.4
                    // becomes center=121.4,31.2.
                    strresult = string.Format(Setting("BaiduStaticMapUrl", "http://api.map.baidu.com/staticimage/v2") + "?ak=YOUR_BAIDU_AK&mcode=666666&center={0}&width=300&height=200&zoom=14", strarray[1] + "," + strarray[0]);
                    string[] strarry = downloadimage(strresult);
                    string str1 = "[IMG]" + strarry[0] + "[/IMG]";

                    string insertSql = @"insert into tbl_enterchatlist(EnterID
                                              ,Type
                                              ,MsgType
                                              ,Userid
                                              ,Userid1
                                              ,Content
                                              ,Fontcss
                                              ,Chattime
                                              ,LogDate
                                              )values
                                              (
                                              (select convert(enterid,char(50)) enterid from tbl_user where logname=? limit 0,1)
                                              ,0
                                              ,2
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              )";
                    parms = new OdbcParameter[] { new OdbcParameter("logname", logname), new OdbcParameter("userid", logname), new OdbcParameter("userid1", logname1), new OdbcParameter("content", str1), new OdbcParameter("fontcss", "宋体|14|#0000FF"), new OdbcParameter("chattime", DateTime.Now.ToString()), new OdbcParameter("logdate", DateTime.Now.ToShortDateString()) };
                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, insertSql, parms);

                    context.Response.Write(strarry[1]);
                }
                else
                {
                    context.Response.Write("no");
                }
            }
            else // 无线
            {
                if (context.Request["mac"] != "" && context.Request["mac"] != null)
                {
                    mac = context.Request["mac"].ToString();
                }
                // The parsing is the same as in the cell tower lookup, with the MAC appended to
                // the request as given.
                string[] strarray = resolvewifilocation(mac);
                if (strarray[0].Length > 0)
                {
                    // Uses the same longitude-first center as the cell tower branch.
                    strresult = string.Format(Setting("BaiduStaticMapUrl", "http://api.map.baidu.com/staticimage/v2") + "?ak=YOUR_BAIDU_AK&mcode=666666&center={0}&width=300&height=200&zoom=14", strarray[1] + "," + strarray[0]);
                    string[] strarry = downloadimage(strresult);
                    strresult = "[IMG]" + strarry[0] + "[/IMG]";

                    string insertSql = @"insert into tbl_enterchatlist(EnterID
                                              ,Type
                                              ,MsgType
                                              ,Userid
                                              ,Userid1
                                              ,Content
                                              ,Fontcss
                                              ,Chattime
                                              ,LogDate
                                              )values
                                              (
                                              (select convert(enterid,char(50)) enterid from tbl_user where logname=? limit 0,1)
                                              ,0
                                              ,2
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              ,?
                                              )";
                    parms = new OdbcParameter[] { new OdbcParameter("logname", logname), new OdbcParameter("userid", logname), new OdbcParameter("userid1", logname1), new OdbcParameter("content", strresult), new OdbcParameter("fontcss", "宋体|14|#0000FF"), new OdbcParameter("chattime", DateTime.Now.ToString()), new OdbcParameter("logdate", DateTime.Now.ToShortDateString()) };
                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, insertSql, parms);
                    context.Response.Write(strarry[1]);
                }
                else
                {
                    context.Response.Write("no");
                }
            }
        
        }


        /// <summary>
        /// 截取下载图片地址
        /// </summary>
        /// <param name="url">地图静态图片下载地址</param>
        /// <returns></returns>
        public string[] downloadimage(string url)
        {
            // Both elements are filled before the download starts and are returned even when it
            // throws, so a caller cannot tell a saved image from a missing one.
            string[] strback = new string[] { "", "" };
            try
            {
                // Images are grouped into one folder per day, and the folder is created on first
                // use.
                string fileTimeDirectory = DateTime.Now.ToString("yyyyMMdd");//upfiles文件夹下子文件夹年月日
                string fileVirDirectory = "/upfiles/" + fileTimeDirectory + "/";//文件夹虚拟路径 绝对路径
                string fileDirectory = System.Web.HttpContext.Current.Server.MapPath(fileVirDirectory);//文件夹真实路径 /upfiles/20150320/
                if (!Directory.Exists(fileDirectory))//如果文件夹不存在则创建文件夹
                {
                    Directory.CreateDirectory(fileDirectory);
                }
                // Names carry the time down to ten-thousandths of a second, so 14:03:07.1234 gives
                // 1403071234.bmp, and two saves in the same tick share a name.
                string filename = DateTime.Now.ToString("HHmmssffff") + ".bmp";
                string savePath = Path.Combine(fileDirectory, filename);
                // The URL always uses http and always spells out the port; a request on port 8080
                // puts :8080 right after the host.
                string fileurl = "http://" + System.Web.HttpContext.Current.Request.Url.Host + ":" + System.Web.HttpContext.Current.Request.Url.Port + "/upfiles/" + fileTimeDirectory +"/"+filename;

                strback[0] = fileurl;
                strback[1] = "/upfiles/" + fileTimeDirectory + "/" + filename;

                WebRequest wr = WebRequest.Create(url);
                WebResponse ws = wr.GetResponse();
                Stream ss = ws.GetResponseStream();
                // OpenOrCreate reuses an existing file of the same name and writes from its start
                // without truncating it.
                FileStream fs = new FileStream(savePath, FileMode.OpenOrCreate, FileAccess.Write);
                Byte[] buffer = new Byte[512];
                int size = 0;
                // Copies the response in 512-byte chunks until Read returns 0 at the end of the
                // stream.
                while ((size = ss.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fs.Write(buffer, 0, size);
                }

                fs.Close();
                fs.Dispose();
                ss.Close();
                ss.Dispose();

                ws.Close();

            }
            catch (Exception ex)
            {
                // Any failure, whether creating the folder, making the request or copying, is
                // logged with its full exception text and not rethrown.
                MyAccess.writeLogo("下载图片发生异常", ex.ToString());
            }
            return strback;
        }

        /// <summary>
        ///  采用基站定位的方式获取经纬度及地址
        /// </summary>
        /// <param name="Mcc">移动国家代码（中国的为460）</param>
        /// <param name="Mnc">移动网络号码(中国移动:00,02,07 中国联通:01,06 中国电信:03,05)</param>
        /// <param name="Lac">基站区域码(10进制数)</param>
        /// <param name="Ci">小区识别码(10进制数)</param>
        /// <returns></returns>
        public string[] resolvebasiclocation(string Mcc, string Mnc, string Lac, string Ci)
        {
            string[] strarray = new string[] { "", "", "" };
            // Query values are appended as given, and output=xml asks for the XML reply that is
            // parsed below.
            string url = Setting("CellocationCellUrl", "http://api.cellocation.com:81/cell/") + "?mcc=" + Mcc + "&mnc=" + Mnc + "&lac=" + Lac + "&ci=" + Ci + "&output=xml";
            string result = CommonMethod.httpgetjson(url,"utf-8");
            XmlDocument xmldoc = new XmlDocument();
            // A null XmlResolver stops LoadXml from fetching any external DTD or entity named in
            // the reply.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(result);
            // Only the first node of each path is read. The paths are absolute, so the root
            // element must be response.
            XmlNodeList nodelat = xmldoc.SelectNodes("/response/lat");
            strarray[0] = nodelat.Item(0).InnerText;
            XmlNodeList nodelon = xmldoc.SelectNodes("/response/lon");
            strarray[1] = nodelon.Item(0).InnerText;
            XmlNodeList nodeaddress = xmldoc.SelectNodes("/response/address");
            strarray[2] = nodeaddress.Item(0).InnerText;
            return strarray;

        }

        /// <summary>
        ///  采用无线定位的方式获取经纬度及地址
        /// </summary>
        /// <param name="mac">AP的Mac地址</param>
        /// <returns></returns>
        public string[] resolvewifilocation(string mac)
        {
            string[] strarray = new string[] { "", "", "" };
            // The request has the same shape as the cell tower lookup, keyed by the AP's MAC
            // instead.
            string url = Setting("CellocationWifiUrl", "http://api.cellocation.com:81/wifi/") + "?mac=" + mac + "&output=xml";
            string result = CommonMethod.httpgetjson(url, "utf-8");
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(result);
            XmlNodeList nodelat = xmldoc.SelectNodes("/response/lat");
            strarray[0] = nodelat.Item(0).InnerText;
            XmlNodeList nodelon = xmldoc.SelectNodes("/response/lon");
            strarray[1] = nodelon.Item(0).InnerText;
            XmlNodeList nodeaddress = xmldoc.SelectNodes("/response/address");
            strarray[2] = nodeaddress.Item(0).InnerText;
            return strarray;

        }


        /// <summary>The appSettings value of key, or def (the service's own address) when the key is missing.</summary>
        private static string Setting(string key, string def)
        {
            // Only a missing key falls back to def; a key that is present with an empty value
            // returns the empty string.
            return System.Configuration.ConfigurationManager.AppSettings[key] ?? def;
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
