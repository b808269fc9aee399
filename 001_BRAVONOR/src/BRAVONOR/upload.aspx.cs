/*
 * Saves a file posted from the page's uploadFile control into ~/upfiles under a random prefix,
 * then writes a script that tells the parent window the stored name. Page_Load does nothing; all
 * the work happens in btnUpload_Click.
 */
#region
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
#endregion
namespace BRAVONOR
{
    public partial class upload : System.Web.UI.Page
    {
        public string filename = "";
        public string txtrealname = "";
        public string fileName1 = "";
        public string fileName2 = "";

        protected void Page_Load(object sender, EventArgs e)
        {
 
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            filename = uploadFile.PostedFile.FileName;//获取客户端的文件名
            // GetFileName drops any client folder path, so only the bare name goes into the stored
            // path.
            filename = System.IO.Path.GetFileName(filename);//得到文件名
            // upfiles is served by the site: a file that ASP.NET would compile and run on request is not stored
            if (Array.IndexOf(new[] { ".aspx", ".ashx", ".asmx", ".rem", ".soap", ".svc", ".xoml", ".xamlx" }, System.IO.Path.GetExtension(filename).ToLowerInvariant()) >= 0)
            {
                // Only the last extension is compared, case-insensitively: Report.ASPX is refused,
                // while report.aspx.txt is stored.
                throw new HttpException("不允许上传此类型的文件");
            }
            
            //随机文件名
            txtrealname = MyRandom.GetRandom4(0, 9, 10);
            // The stored name is the random prefix, an underscore, then the original name, so
            // a.txt becomes {prefix}_a.txt.
            fileName1 = txtrealname + "_" + filename;
            //保存文件
            uploadFile.PostedFile.SaveAs(Server.MapPath("~/upfiles/" + fileName1));  //fileName1存为服务器上保存的文件名
            //传输给客户端的文件名----加了随机数1234567890_和*
            fileName2 = txtrealname + "*" + Base64.base64code(filename) + "#" + filename;

            // parent refers to the window that contains this page, so the upload form is expected
            // to sit inside a frame; JavaScriptStringEncode keeps the name inside the quoted
            // argument.
            Response.Write("<script>parent.UploadComplete('" + HttpUtility.JavaScriptStringEncode(fileName2) + "')</script>");
        }
    }
}
