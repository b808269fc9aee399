using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRAVONOR
{
    public partial class Sendacc : System.Web.UI.Page
    {
        public string Vistorid2 = "", Name = "", from_page = "", Srcurl = "", Keyword = "", Webpage = "", IP = "", VistorCity = "", sqladdoredit = "", lastkfname = "", kfname = "",ie="",os="",sql="";

        public int EnterID = 0;
        public int webnum = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
           
        }
    }
}
