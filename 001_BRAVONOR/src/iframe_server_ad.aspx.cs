/*
 * ASP.NET page code-behind whose Page_Load does nothing on each request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public class iframe_server_ad : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
