/*
 * Downloads a remote file into a per-day folder under /upfiles and looks up coordinates for a
 * mobile cell or a Wi‑Fi MAC address. Nothing runs when a request arrives, because ProcessRequest
 * is empty; callers invoke the public methods directly instead. downloadimage needs a live request
 * through HttpContext.Current to map the folder and build the returned URL. The two resolve
 * methods share one pattern: they query a remote lookup service, parse the XML reply and return
 * latitude, longitude and address in that order.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using BRAVONOR.WebReference;
using System.Xml;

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
        }
        /// <summary>
        /// 下载图片to指定目录
        /// </summary>
        public string[] downloadimage(string url)
        {
            // Both entries are set before the download starts. A failure while downloading still
            // returns the paths, but a failure earlier, such as in MapPath or directory creation,
            // returns two empty strings.
            string[] urlstr = new string[2] { "", "" };
            try
            {
                // Gives one folder per day, named with eight digits.
                string fileTimeDirectory = DateTime.Now.ToString("yyyyMMdd");
                string filepath = "/upfiles/" + fileTimeDirectory + "/";

                // Outside a request HttpContext.Current is null, so this throws, and the catch
                // below handles it.
                string dir = HttpContext.Current.Server.MapPath(filepath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // The name comes from the time of day down to ten-thousandths of a second, so
                // 14:05:09.1234 gives "1405091234.bmp". The extension is ".bmp" whatever the
                // downloaded content is.
                string filename = DateTime.Now.ToString("HHmmssffff") + ".bmp";
                string savePath = Path.Combine(dir, filename);

                // Element 0 is an absolute URL built from the current request's host and port;
                // element 1 is the same file as a site-relative path.
                string resulturl = "http://" + HttpContext.Current.Request.Url.Host + ":" + HttpContext.Current.Request.Url.Port.ToString() + "/upfiles/" + fileTimeDirectory + "/" + filename;
                urlstr[0] = resulturl;
                urlstr[1] = "/upfiles/" + fileTimeDirectory + "/" + filename;
                WebResponse response = WebRequest.Create(url).GetResponse();
                Stream stream = response.GetResponseStream();
                // 创建本地文件写入流  
                FileStream fs = new FileStream(savePath, FileMode.OpenOrCreate, FileAccess.Write);
                // Copies the response in 512-byte chunks until Read returns 0.
                byte[] bArr = new byte[512];
                int size = 0;
                while ((size = stream.Read(bArr, 0, bArr.Length)) > 0)
                {
                    fs.Write(bArr, 0, size);
                }
                fs.Close();
                fs.Dispose();
                stream.Close();
                stream.Dispose();
                response.Close();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller receives whatever urlstr held
                // when the failure happened.
                MyAccess.WriteLog("下载图片发生异常", ex.ToString(), "Server", null);
            }
            return urlstr;
        }
        
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns [lat, lon, address]. There is no try/catch, so network errors, malformed XML, or
        /// a reply missing any of the three elements (Item(0) is then null) all surface to the
        /// caller as exceptions.
        /// </summary>
        public string[] resolvebasiclocation(string Mcc,string Mnc,string Lac,string Ci)
        {
            string[] strarr = new string[3] { "", "", "" };
            

            string str = CommonMethod.httpgetjson($@"http://api.cellocation.com:81/cell/?mcc={Mcc}&mnc={Mnc}&lac={Lac}&ci={Ci}&output=xml"
                                                           
                                                  ,"utf-8");
            var doc = new System.Xml.XmlDocument();
            // With no resolver, DTDs or external entities referenced in the reply are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(str);
            // The absolute XPath requires the root element to be named "response".
            XmlNodeList lat = doc.SelectNodes("/response/lat");
            strarr[0] = lat.Item(0).InnerText;

            XmlNodeList lon = doc.SelectNodes("/response/lon");
            strarr[1] = lon.Item(0).InnerText;

            XmlNodeList addr = doc.SelectNodes("/response/address");
            strarr[2] = addr.Item(0).InnerText;

            return strarr;
        }


        /// <summary>
        /// Works like resolvebasiclocation, but looks up a single Wi‑Fi MAC address.
        /// </summary>
        public string[] resolvewifilocation(string mac)
        {
            string[] strarr = new string[3] { "", "", "" };


            string str = CommonMethod.httpgetjson($@"http://api.cellocation.com:81/wifi/?mac={mac}&output=xml"

                                                  , "utf-8");
            var doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(str);
            XmlNodeList lat = doc.SelectNodes("/response/lat");
            strarr[0] = lat.Item(0).InnerText;

            XmlNodeList lon = doc.SelectNodes("/response/lon");
            strarr[1] = lon.Item(0).InnerText;

            XmlNodeList addr = doc.SelectNodes("/response/address");
            strarr[2] = addr.Item(0).InnerText;

            return strarr;
        }
    }
}
