/*
 * Stores pending text sent by a visitor as the TempMsg of that visitor's entry in the shared
 * AdminPage.wbvi list. The request must carry both fromuser and Content, and Content is
 * URL-decoded before use. The first entry matching the visitor id under any enterprise is updated
 * and moved to the end of the list. ChatResponse clears TempMsg again once a MsgType 1 message is
 * sent.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

namespace BRAVONOR
{
    public partial class IM_TempChat : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            object fromUser = Request["fromuser"];
            object tempContent = Request["Content"];
            string MyUserStr = ""; string TempContentStr = "";

            if (fromUser != null && tempContent != null)
            {
                MyUserStr = fromUser.ToString();
                TempContentStr = Server.UrlDecode(tempContent.ToString());
                try
                {
                    lock (AdminPage.wbvi)
                    {
                        List<web_vistor> temp = AdminPage.wbvi.FindAll(a => a.Vistorid2 == MyUserStr);
                        if (temp.Count > 0)
                        {
                            AdminPage.wbvi.Remove(temp[0]);
                            temp[0].TempMsg = TempContentStr;
                            AdminPage.wbvi.Add(temp[0]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, and the page writes no reply in either case.
                    MyAccess.WriteLog("TempChat：", ex.Message, "Server",null);
                }
            }
        }
    }
}
