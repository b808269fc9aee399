/*
 * Page class with an empty load handler; it adds no server-side behaviour when the page loads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using BRAVONOR;

namespace BRAVONOR.im
{
    public class Chatapp : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
           
        }
    }
}
