/*
 * Two HTTP handlers. voice answers requests with an empty response, but its AmrToMp3 method POSTs
 * a form-encoded string to a given URL and returns the response body, or an empty string after
 * logging any failure. uploadfile decodes base64 image data from the picdata field, writes it as a
 * .jpg inside a per-day folder under /upfiles and replies with the file's virtual path.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Services;
using static MISTravelApi.Util.MyEnum;

namespace BRAVONOR.handle
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class voice : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
          

        }
      
        /// <summary>
        /// Builds the request from url and para only, where para must already be URL-encoded form
        /// data such as "a=1&amp;b=2".
        /// </summary>
        public string AmrToMp3(string foldername, string filename, string url, string para)
        {
            string result = "";

            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;//实例化URL 根据URL地址爬取信息
                request.Method = "POST";//采用POST方式
                request.ContentType = "application/x-www-form-urlencoded";
                // The length counts UTF-8 bytes, matching StreamWriter's default UTF-8 encoding,
                // so a body with multi-byte text gets a correct header.
                request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(para);
                // Disposing the writer closes the request stream, which has to happen before
                // GetResponse sends the request.
                using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(para);
                }
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;//打开URI指向的资源  请求的结果由此得到
                string returnStr = "";
                using (System.IO.Stream stream = response.GetResponseStream())
                {
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream))
                    {
                        returnStr = streamReader.ReadToEnd();
                    }

                }

                result = returnStr;
            }
            catch (Exception exp)
            {
                // Any failure, including a network error or the WebException GetResponse throws
                // for an error status, is logged and leaves result as an empty string.
                MyAccess.WriteLog("——AmrToMp3()异常——", "————异常原因：" + exp.ToString() + "————", "Server");
            }
            return result;
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }


    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class uploadfile : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string result = SavePictureAndReturn(context);
            context.Response.Write(result);
        }


        private string SavePictureAndReturn(HttpContext context)
        {
            string iData = context.Request["picdata"];
            byte[] photo = null;
            // Decoding runs outside the try block, so a missing or malformed picdata ends the
            // request with an exception before any file is written.
            photo = Convert.FromBase64String(iData);
            try
            {
                string extendName = context.Request["extendName"];
            }
            catch (Exception e)
            {
                MyAccess.WriteLog("——SavePictureAndReturn()异常——", "————异常原因：" + e.ToString() + "————", "Server");
            }
            // The folder is named from the server's local date in yyyyMMdd form and created on
            // first use each day.
            string dirname = DateTime.Now.ToString("yyyyMMdd");
            string dir = "/upfiles/" + dirname + "/";
            // MapPath turns the virtual folder into a physical path under the site root.
            string targetDir = HttpContext.Current.Server.MapPath(dir);
            if (!System.IO.Directory.Exists(targetDir))
            {
                System.IO.Directory.CreateDirectory(targetDir);
            }
            // The HHmmssffff name has ten-thousandth-of-a-second resolution, and WriteAllBytes
            // overwrites an existing file, so two uploads in the same tick share one file; every
            // file gets .jpg whatever its real format.
            string fileName = DateTime.Now.ToString("HHmmssffff") + ".jpg";
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(targetDir, fileName), photo);
            // The virtual path, not the physical one, is returned so the caller can use it as a
            // URL on the same site.
            return dir + fileName;


        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

    }


}
