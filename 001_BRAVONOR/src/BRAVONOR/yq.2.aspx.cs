/*
 * A page whose Page_Load does nothing; its four public string fields start as empty strings, and
 * the page's own code never assigns them.
 */
using DBUtility;
using System;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

namespace BRAVONOR
{
    public class yq : System.Web.UI.Page
    {
        public string khid = "";
        public string Condition = "";
        public string stype = "";
        public string yqcontent = "";

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
