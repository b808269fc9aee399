/*
 * Streams a file from the upfiles folder to the browser as an attachment, chosen by the "file"
 * query value of the form prefix*encodedName. The page decodes that value to rebuild the stored
 * file name and the name shown to the user, reads the whole file into memory, then writes it with
 * download headers.
 */
using System;
using System.Web;
using System.Web.Services.Protocols;
using System.Web.Security;
using System.IO;

namespace BRAVONOR
{
    public class Download : System.Web.UI.Page
    {
        public string lujin = "", filename = "",downloadfile="",filename2="";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["file"] != null&&Request.QueryString["file"]!="")
            { 
               filename = Server.UrlDecode(Request.QueryString["file"]);//解码用户请求的文件名称
               // Stored name is the part before '*', an underscore, then the Base64.base64decode
               // result of the part after it; a value with no '*' makes Split('*')[1] throw.
               filename2 = filename.Split('*')[0] + "_" + Base64.base64decode(filename.Split('*')[1]); ;
               // Path.GetFileName keeps only the last path segment, so the lookup stays a plain
               // name inside upfiles.
               lujin = Server.MapPath("upfiles") + "\\" + Path.GetFileName(filename2);//获取服务器上该文件的路径
               // The browser is offered only the decoded name, without the prefix and underscore,
               // URL-encoded for the header.
               downloadfile = Server.UrlEncode(Base64.base64decode(filename.Split('*')[1]));

                // OpenRead throws if the rebuilt name does not exist, before any headers are
                // written.
                using (FileStream files = System.IO.File.OpenRead(lujin))//读取该文件
                {
                    byte[] bytes = new byte[files.Length];
                    files.Read(bytes, 0, bytes.Length);
                    Response.Buffer = false;
                    Response.AddHeader("Connection", "Keep-Alive");//设定与客户端的连接方式
                    Response.ContentType = "application/octet-stream";//定义输出类型
                    Response.AddHeader("Content-Disposition", "attachment;filename=" + downloadfile);//添加头信息
                    Response.AddHeader("Content-Length", files.Length.ToString());
                    Response.BinaryWrite(bytes);//把文件流发给浏览器
                }
            }
        }
        
    }
}
