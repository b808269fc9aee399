/*
 * Accepts a base64-encoded image in the pic_data request value, saves it as a JPEG under a per-day
 * /upfiles folder, and writes back its site-relative path. Blank or missing input gets "error1".
 * Any decode or save failure makes Base64StringToImage return null instead of a path.
 * ImgToBase64String goes the other way, turning an image file into base64 JPEG text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;
using System.IO;

namespace BRAVONOR
{
    public class uploadw : System.Web.UI.Page
    {


        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing value is treated like an empty one, and surrounding whitespace is trimmed
            // before the length check.
            string str = (Request["pic_data"] ?? "").Trim();
            if (str.Length > 0)
            {
                Response.Write(Base64StringToImage(str));
                // Response.End stops the page right after the path is written. The "error1" branch
                // does not call it.
                Response.End();
            }
            else
            {
                Response.Write("error1");
            }
        }


        /// Image文件转化成Base64编码的文本
        protected string ImgToBase64String(string Imagefilename)
        {
            try
            {
                // The file is re-encoded as JPEG whatever its format. Any failure, such as a
                // missing or unreadable file, returns null.
                Bitmap bmp = new Bitmap(Imagefilename);
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception)
            {
                return null;
            }
        }
        //Base64编码的文本转化成Image文件
        protected string Base64StringToImage(string strbase64)
        {
            try
            {
                // Text that is not valid base64, or bytes that are not a readable image, throw
                // here and make the method return null.
                byte[] arr = Convert.FromBase64String(strbase64);
                MemoryStream ms = new MemoryStream(arr);
                Bitmap bmp = new Bitmap(ms);
                string filedate = DateTime.Now.ToString("yyyyMMdd");
                string saveurl = "/upfiles/" + filedate + "/";
                string filepath = Server.MapPath(saveurl);
                // Creates one folder per day, the first time an image is saved that day.
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                // The name is the time of day to ten-thousandths of a second: 14:30:05.1234 gives
                // 1430051234.jpg.
                string filename = DateTime.Now.ToString("HHmmssffff") + ".jpg";
                string imagefilename = System.IO.Path.Combine(filepath, filename);
                bmp.Save(imagefilename, System.Drawing.Imaging.ImageFormat.Jpeg);
                ms.Close();
              // Returns the site-relative URL, not the mapped physical path.
              return saveurl+filename;
            }
            catch (Exception)
            {
            return null;
            }
        }
        
      
    }
}
