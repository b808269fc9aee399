/*
 * Page class that declares its form control and leaves Page_Load empty, so it does nothing on
 * load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;

namespace BRAVONOR
{
    public partial class weibomsg : System.Web.UI.Page
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
