/*
 * Takes a Base64-encoded picture from the pic_data request field, decodes it into a bitmap and
 * saves it as a JPEG in a per-day folder under /upfiles. It then writes back the site-relative URL
 * of the saved file. Decoding or saving errors are logged through MyAccess.WriteLog and give a
 * null result. A helper does the reverse: it reads an image file and returns its JPEG bytes as
 * Base64.
 */
using System;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Drawing.Imaging;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.Drawing;
using System.Collections.Concurrent;

namespace BRAVONOR
{
    public partial class uploadw : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Request[] looks through the query string, form, cookies and server variables in
            // turn. Surrounding whitespace is trimmed before the length test.
            string picData = Request["pic_data"].Trim();

            if (picData.Length > 0)
            {
                string imgUrl = Base64StringToImage(picData);
                //下载图片，存到目录，返回图片存储地址
                Response.Write(imgUrl); //图片上传成功，结果
                Response.Flush();
                HttpContext.Current.ApplicationInstance.CompleteRequest();

            }
            else
            {
                Response.Write("error1");
            }
        }
        /// <summary>    
        /// 图片转换为Base64字符串    
        /// </summary>    
        /// <param name="filename">文件名，可用绝对路径</param>    
        /// <returns></returns>    
        protected string ImgToBase64String(string Imagefilename)
        {
            try
            {
                Bitmap bmp = new Bitmap(Imagefilename);

                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Jpeg);
                byte[] arr = new byte[ms.Length];
                // Save leaves the stream at its end, so the position is reset before the bytes are
                // read back into an array the size of the stream.
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——ImgToBase64String()异常——", "————异常原因：" + ex.ToString() + "————", "Server");
                return null;
            }
        }
        /// <summary>    
        /// Base64字符串转换为图片    
        /// </summary>    
        /// <param name="strbase64">base64字符串</param>    
        /// <returns></returns>    
        protected string Base64StringToImage(string strbase64)
        {
            try
            {
                byte[] arr = Convert.FromBase64String(strbase64);
                MemoryStream ms = new MemoryStream(arr);
                Bitmap bmp = new Bitmap(ms);

                // The folder name is year, month and day with no separators, so all pictures saved
                // on one day share a folder.
                string filePath = DateTime.Now.ToString("yyyyMMdd");
                string url = "/upfiles/" + filePath + "/";
                string path = Server.MapPath(url);

                //判断路径不存在时就进行创建

                if (!Directory.Exists(path))
                {

                    Directory.CreateDirectory(path);

                }
                // The name is hours, minutes, seconds and ten-thousandths of a second; for example
                // 14:05:09.1234 gives 1405091234.jpg. Two saves in the same folder within one such
                // tick get the same name, and the later file replaces the earlier.
                string fileName = DateTime.Now.ToString("HHmmssffff") + ".jpg";

                string fullFileName = Path.Combine(path, fileName);

                // Whatever format was decoded, the file is written as JPEG.
                bmp.Save(fullFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                ms.Close();

                return url + fileName; 
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——Base64StringToImage 异常——", "————异常原因：" + ex.ToString() + "————", "Server");
                return null;
            }
        }
    }
}
