/*
 * Page class with four file-name strings that start empty; its empty Page_Load never sets them.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRAVONOR
{
    public partial class upload : System.Web.UI.Page
    {
        public string filename = "", txtrealname = "", fileName1 = "", fileName2 = "";
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
