/*
 * Returns, as XML, the pending typing preview for the visitor given by khid under company comid,
 * read from the shared in-memory visitor list AdminPage.wbvi. Under a lock on that list it writes
 * one row element per matching entry, each with a tempmsg1 attribute. Each non-empty preview is
 * emptied after it is written, so the next poll gets an empty attribute until new text arrives.
 * Errors are only logged.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Text;
using BRAVONOR.CN.Renrovel.Transfor;

namespace BRAVONOR.im
{
    public partial class GetTempChat : System.Web.UI.Page
    {
        public int enterid = 0;
        public string MyUserName = "";//客户ID
        private DataSet ds = null;
        public string Condition = "";
        StringBuilder strXml = new StringBuilder();
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Request["comid"] != null)
                {
                    enterid = Convert.ToInt32(Request["comid"]);
                }
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();
                }
                // The list is shared by all requests, so the search and the remove/re-add below
                // must run as one step while no other request changes it.
                lock (AdminPage.wbvi)
                {
                    // FindAll returns a new list holding the same entry objects, so changing
                    // webvis[i] changes the entry in the shared list.
                    List<web_vistor> webvis = AdminPage.wbvi.FindAll(delegate(web_vistor a) { return a.Vistorid2 == MyUserName && a.EnterID == enterid; });
                    //创建xml文档结构
                    strXml.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    strXml.AppendLine("<Data>");
                    if (webvis.Count > 0)
                    {
                        for (int i = 0; i <= webvis.Count - 1; i++)
                        {
                            strXml.Append("    <row ");
                            // An entry with no preview still gets a row, with an empty tempmsg1
                            // attribute.
                            if (webvis[i].TempMsg1 == null || webvis[i].TempMsg1 == "")
                            {
                                strXml.Append("tempmsg1=''");
                            }
                            else
                            {
                                // Escape turns quotes and angle brackets in the typed text into
                                // entities so it cannot break the single-quoted attribute; a fixed
                                // Chinese suffix meaning "is typing a message" is appended.
                                strXml.Append("tempmsg1='" + System.Security.SecurityElement.Escape(webvis[i].TempMsg1.ToString()) + "正在输入消息'");
                                // Removing and re-adding moves the entry to the end of the shared
                                // list; the loop is safe because it walks webvis, not the shared
                                // list.
                                AdminPage.wbvi.Remove(webvis[i]);
                                webvis[i].TempMsg1 = "";
                                AdminPage.wbvi.Add(webvis[i]);
                            }
                            strXml.AppendLine("></row>");
                        }
                    }
                }
                strXml.AppendLine("</Data>");
                // The XML is built in memory and only written here, so if anything throws earlier
                // the response body stays empty.
                Response.Write(strXml.ToString());
            }
            catch (Exception er)
            {
                 MyAccess.writeLogo("GetTempChat：" , er.Message);
            }
            finally
            {
                if (ds != null)
                    ds.Dispose();
            }
        }
    }
}
