/*
 * Receives an image as base64 text in "picdata" and writes the decoded bytes under /upfiles/ in a
 * folder named for the current date. It returns the saved file's virtual path as plain text.
 */
using System;
using System.Web;
using System.Web.Services;
using System.IO;

namespace BRAVONOR.handle
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class uploadfile : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string resultMessage = SavePictureAndReturn(context);
            context.Response.Write(resultMessage);
        }

        private string SavePictureAndReturn(HttpContext context)
        {
            string picStr = context.Request["picdata"];
            byte[] buffer = null;

            // A missing or malformed picdata makes FromBase64String throw before anything is
            // written.
            buffer = Convert.FromBase64String(picStr);

            string extendName = "jpg"; //文件扩展名
            try
            {
                extendName = context.Request["extendName"];
            }
            catch (Exception)
            {

            }

            // The dated folder, for example /upfiles/20240105/, is created the first time it is
            // needed.
            string dateStr = DateTime.Now.ToString("yyyyMMdd");
            string rootPath = "/upfiles/" + dateStr + "/";
            string path = HttpContext.Current.Server.MapPath(rootPath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Example: at 14:03:27.1234 the file name is "1403271234.jpg"; the extension is always
            // jpg.
            string fileName = DateTime.Now.ToString("HHmmssffff") + ".jpg";
            string fileSaveFullPath = Path.Combine(path, fileName);

            File.WriteAllBytes(fileSaveFullPath, buffer);
            return rootPath + fileName;
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }


    }
}
