/*
 * Part of the InviteBox ASP.NET page class: it declares public fields with starting values, which
 * the page's markup and other members can read, and a Page_Load handler that does no work.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DBUtility;//Please add references

namespace BRAVONOR
{
    public partial class InviteBox : System.Web.UI.Page
    {
        /// <summary>
        /// Starts as the text "0", unlike the string fields below, which start empty.
        /// </summary>
        public string imgaddr = "0";
        public string stylesrc = "";
        public string sqlstr = "";
        public string ivtstr = "";
        public string arg = "";
        public string hostaddr = "";
        /// <summary>
        /// These int fields have no initializer, so they hold 0 until code assigns them.
        /// </summary>
        public int enterid;
        public int allline;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
