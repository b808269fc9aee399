/*
 * Sends a file from the site's upfiles folder as an attachment. The URL-decoded file value is
 * split on '*'. The first part, an underscore and the Base64.base64decode result of the second
 * part form the stored file name. The decoded second part alone, URL-encoded, becomes the name in
 * the Content-Disposition header.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

namespace BRAVONOR
{
    public partial class Download : System.Web.UI.Page
    {
        public string lujin = "";
        public string filename = "";
        public string downloadfile = "";
        public string filename2 = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["file"] != null && Request.QueryString["file"] != "")
            {
                filename = Server.UrlDecode(Request.QueryString["file"]);
                // A value with no '*' gives Split a single element, so index 1 throws here.
                filename2 = filename.Split('*')[0] + "_" +Base64.base64decode(filename.Split('*')[1]);
                string basedir = Path.GetFullPath(Server.MapPath("upfiles")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                lujin = Server.MapPath("upfiles")+ "\\" + filename2;
                // GetFullPath resolves any .. segments first, and basedir's trailing separator
                // stops a sibling folder such as upfiles2 from passing the prefix test. A name
                // outside the folder ends the request with an empty response.
                if (!Path.GetFullPath(lujin).StartsWith(basedir, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                downloadfile = Server.UrlEncode(Base64.base64decode(filename.Split('*')[1]));
                
                FileStream fs = System.IO.File.OpenRead(lujin);
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();
                Response.Buffer = false;
                Response.AddHeader("Connection", "Keep-Alive");
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("Content-Disposition", "attachment;filename=" + downloadfile);
                Response.AddHeader("Content-Length", bytes.Length.ToString());
                Response.BinaryWrite(bytes);
            }
        }
    }

}
