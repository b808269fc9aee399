/*
 * Stores a temporary message on a visitor entry held in AdminPage.wbvi. The entry whose Vistorid2
 * equals fromuser is taken out, given the decoded Content as TempMsg and appended again, all under
 * a lock on that list. A request missing either value does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Security.Cryptography.X509Certificates;

namespace BRAVONOR
{
    /// <summary>
    /// IM_TempChat 的摘要说明
    /// </summary>
    public partial class IM_TempChat : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            object MyUser = Request["fromuser"];//访客会话号  
            object strMessage = Request["Content"];//内容  
            string MyUserStr = "";
            string strMessageStr = "";
            if (MyUser != null && strMessage != null)
            {
                MyUserStr = MyUser.ToString();
                // The extra UrlDecode turns any escapes still left after ASP.NET's own decoding
                // into characters, and a '+' into a space.
                strMessageStr = Server.UrlDecode(strMessage.ToString());

                try
                {
                    // Locking the shared list keeps other requests from changing it between the
                    // search, the removal and the re-add.
                    lock (AdminPage.wbvi)
                    {
                        List<web_vistor> listvi1 = AdminPage.wbvi.FindAll(delegate(web_vistor a) { return a.Vistorid2 == MyUserStr; });
                        if (listvi1.Count > 0)
                        {
                            // Only the first match is updated, and re-adding it moves it to the
                            // end of the list.
                            AdminPage.wbvi.Remove(listvi1[0]);
                            listvi1[0].TempMsg = strMessageStr;
                            AdminPage.wbvi.Add(listvi1[0]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MyAccess.writeLogo("TempChat：", ex.Message);
                }

            }
            
        }
    }
}
