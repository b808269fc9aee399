using System;
using System.Web.UI;

public class iframe_server_ad : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
