/*
 * Reports and clears a visitor's pending typing notice. Under a lock on the shared visitor list,
 * it finds the records that match khid and comid. For each one it writes an XML row whose tempmsg1
 * attribute holds the escaped TempMsg followed by the 正在输入消息 suffix, and then resets TempMsg to
 * empty, so each notice is reported only once. When no record matches, the result is an empty Data
 * element.
 */
using BRAVONOR;
using DBUtility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace BRAVONOR.im
{
    /// <summary>
    /// GetTempChat 的摘要说明
    /// </summary>
    public class GetTempChat : System.Web.UI.Page
    {
        public int enterid = 0;

        public string MyUserName = "";
        public string Condition = "";
        System.Text.StringBuilder strXml = new System.Text.StringBuilder();

        private DataSet ds;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                if (Request["comid"] != null)
                {
                    // A non-numeric comid throws here; the catch logs the error and the response
                    // stays empty.
                    enterid = Convert.ToInt32(Request["comid"]);
                }
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();
                }
                lock (AdminPage.wbvi)
                {
                    List<web_vistor> visitRecord = AdminPage.wbvi.FindAll(p => p.Vistorid2 == MyUserName && p.EnterID == enterid);
                    strXml.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    strXml.AppendLine("<Data>");
                    if (visitRecord.Count > 0)
                    {
                        for (int i = 0; i <= visitRecord.Count - 1; i++)
                        {
                            strXml.Append("    <row ");

                            // A null or empty TempMsg gives an empty attribute and leaves the
                            // record unchanged.
                            if (visitRecord[i].TempMsg == null || visitRecord[i].TempMsg == "")
                            {
                                strXml.Append("tempmsg1=''");
                            }
                            else
                            {
                                strXml.Append("tempmsg1='" + System.Security.SecurityElement.Escape(visitRecord[i].TempMsg.ToString()) + "正在输入消息'");
                                // Remove then Add moves the record to the end of wbvi. FindAll
                                // returned a separate list, so the loop over visitRecord is not
                                // affected.
                                AdminPage.wbvi.Remove(visitRecord[i]);
                                visitRecord[i].TempMsg = "";
                                AdminPage.wbvi.Add(visitRecord[i]);
                            }

                            strXml.AppendLine("></row>");

                        }

                    }
                }
                strXml.AppendLine("</Data>");


                Response.Write(strXml.ToString());
            }
            catch (Exception Ex)
            {
                MyAccess.WriteLog("GetTempChat：", Ex.Message, "Server", null);
            }
            finally
            {
                if (ds != null)
                { ds.Dispose(); }
            }
        }
    }
}
