/*
 * Saves uploaded image and video files under an upFiles folder and answers with a small JSON
 * object holding the saved file's full disk path. Files are handled in upload order. Each accepted
 * file clears the response buffer before writing, so only the answer for the last accepted file is
 * left to flush.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;

namespace BRAVONOR
{
    public partial class uploadimage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            //处理视频与图片的上传问题【必须的】
            HttpFileCollection files = HttpContext.Current.Request.Files;
            for (int i = 0; i < files.Count; i++)
            {
                // MapPath with a relative name resolves against the folder of the requested page,
                // not the site root.
                string savePath = Server.MapPath("upFiles").ToString();
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }
                //初始化文件名称
                string fileName = Path.GetFileName(files[i].FileName);
                // The MIME type comes only from the file name's extension, not from the bytes. An
                // unknown extension maps to a non-image type, so that file is skipped.
                string mimeType = MimeMapping.GetMimeMapping(fileName);
                if (!mimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
                    && !mimeType.StartsWith("video/", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                //获取文件大小
                int fileSize = files[i].ContentLength;
                //初始化文件名称
                string newFileName = MyRandom.GetRandom4(0, 9, 10)+"_" + fileName;
                //获取完成文件名称【存放文件的路径】
                string finallFile = savePath + "\\" + newFileName;
                //根据路径进行存储
                files[i].SaveAs(finallFile);
                // The src value is the physical disk path, JavaScript-escaped so its backslashes
                // and quotes stay valid inside the JSON string.
                string json = "{\"code\":0, \"msg\":\"successful\", \"data\":{\"src\":\"" + HttpUtility.JavaScriptStringEncode(finallFile) + "\"}}";
                
                Response.Clear();
                Response.ContentEncoding = Encoding.UTF8;
                Response.ContentType = "application/json";
                Response.Write(json);
                HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
            // Once, after the loop: a flush inside it sent each picture's answer, which the next Response.Clear cannot take back
            Response.Flush();
        }
    }
}
