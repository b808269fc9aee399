/*
 * Builds HTML for a bottom ad list from the rows of tbl_vistorbottomad that match enterid and have
 * adtype 0, leaving the result in the public adlist and adlist1 fields. Page_Load does nothing, so
 * a caller must set enterid first and then call BindData.
 */
using DBUtility;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.Odbc;

namespace BRAVONOR
{
     public class zdy_dbgg2 : System.Web.UI.Page
    {
         public   int enterid = 0;//公司编号

         private DataSet Ds;

         public string sql = "";
         public string adlist = "";
         public string adlist1 = "";


         protected void Page_Load(object sender, EventArgs e)
         {

 
         }
         /// <summary>
         /// Appends to adlist in both database branches, so a second call on the same instance adds
         /// duplicate entries.
         /// </summary>
         public void BindData()
         {
             sql = "select id,content,adlinkurl,dbgtype from tbl_vistorbottomad where enterid=" + enterid + " and adtype=0 order by sequence,Id desc";

             // A non-null scalar is taken to mean at least one row exists; the same query then
             // runs again to fetch the full set.
             if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, sql, new OdbcParameter[] { }) != null)
             {
                 Ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, new OdbcParameter[] { });
                 // The layout is chosen only from the first row's dbgtype, after sorting by
                 // sequence and then Id descending. If that value is neither 0 nor 1, both fields
                 // stay unchanged.
                 if (Convert.ToInt32(Ds.Tables[0].Rows[0]["dbgtype"]) == 0)
                 {
                     foreach (DataRow dr in Ds.Tables[0].Rows)
                     {
                         adlist = adlist + "<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"" + Convert.ToString(dr["adlinkurl"]) + "\" target=\"_blank\">" + Convert.ToString(dr["content"]) + "</a></div></td></tr>";

                     }
                     // The companion script starts a Marquee on the element "scroll" with these
                     // arguments, passed as they are.
                     adlist1 = "<script type=\"text/javascript\">new Marquee(\"scroll\", 1, 1, 5000, 25, 80, 5000, 5000, 25);</script>";
                 }

                 if (Convert.ToInt32(Ds.Tables[0].Rows[0]["dbgtype"]) == 1)
                 {
                     // Type 1 puts every link in one left-scrolling marquee that pauses while the
                     // mouse is over it. The padded span keeps the entries apart.
                     adlist = adlist + "<marquee onmouseover=\"this.stop()\" onmouseout=\"this.start()\" id=\"adv_list\" direction=\"left\" scrolldelay=\"80\" scrollamount=\"2\">";
                     foreach (DataRow dr in Ds.Tables[0].Rows)
                     {
                         adlist = adlist + "<a href=\"" + Convert.ToString(dr["adlinkurl"]) + "\" target=\"_blank\">" + Convert.ToString(dr["content"]) + "</a><span style='padding-right:470px;'></span>";
                     }
                     adlist = adlist + "</marquee>";
                     adlist1 = "";
                 }
             }
             else
             {
                 // With no rows, three fixed default links are used, in the same row form and with
                 // the same script as type 0.
                 adlist = "<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"http://www.faxvendor.example/chanpin/chanpin.asp\" target=\"_blank\">鑫传最新推出A8电话秘书，A51公安版、A52营运版、A55客服版传真系统，敬请关注。</a></div></td></tr>" +
                         "<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"http://www.faxvendor.example/chanpin/chanpin.asp\" target=\"_blank\">顶级的品牌，齐全的品种，强势的功能，绝对领先的销量，这就是AOFAX！</a></div></td></tr>" +
                         "<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"http://www.faxvendor.example/chanpin/serverys.asp\" target=\"_blank\">销售冠军，鑫传3G-FAX系列传真服务器（2-256线），性能稳定、功能强大、品种齐全！</a></div></td></tr>";
                 adlist1 = "<script type=\"text/javascript\">new Marquee(\"scroll\", 1, 1, 5000, 25, 80, 5000, 5000, 25);</script>";

             }
            
         }
    }
}
