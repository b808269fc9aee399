/*
 * Page code whose Page_Load is empty, so it does nothing on load.
 */
#region
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
#endregion
namespace BRAVONOR
{
    public partial class iframe_font : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
