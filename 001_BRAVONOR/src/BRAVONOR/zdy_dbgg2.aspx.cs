/*
 * Builds bottom-advert HTML for one company. With a comid, it loads that company's adtype-0 rows
 * from tbl_vistorbottomad. Based on the first row's dbgtype, it fills adlist either with table
 * rows, plus a script line in adlist1, or with one scrolling marquee element. When there are no
 * rows, three fixed default rows are used instead. Without a comid, nothing is loaded and both
 * strings stay empty.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace BRAVONOR
{
    public class zdy_dbgg2 : System.Web.UI.Page
    {
        public string sql = "";
        DataSet Ds = null;
        public int enterid = 0;
        public string adlist = "";
        public string adlist1 = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["comid"] != null)
            {
                // A non-numeric comid throws here, and nothing in this page catches it.
                enterid = Convert.ToInt32(Request["comid"]);
                BindData();
            }
        }
        public void BindData()
        {
            // Rows are ordered by sequence, and by Id descending where sequences are equal.
            sql = "select id,content,adlinkurl,dbgtype from tbl_vistorbottomad where enterid=" + enterid + " and adtype=0 order by sequence,Id desc";
            // A non-null scalar result is taken to mean that rows exist, and the same query then
            // runs again to fetch all of them.
            if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, sql, new OdbcParameter[0]) != null)
            {
                Ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, new OdbcParameter[0]);
                // The first row's dbgtype alone picks the layout for all rows. A value other than
                // 0 or 1 leaves both strings empty.
                int stype = Convert.ToInt32(Ds.Tables[0].Rows[0]["dbgtype"]);
                if (stype == 0)
                {
                    foreach (DataRow dr in Ds.Tables[0].Rows)
                    {
                        // Each ad becomes one table row, with the link URL attribute-encoded and
                        // the text HTML-encoded so that neither breaks the markup.
                        adlist += "<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(dr["adlinkurl"])) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(Convert.ToString(dr["content"])) + "</a></div></td></tr>";
                    }
                    // The table layout also gets a script line that creates a Marquee for the
                    // element with id scroll; its numeric arguments are passed as written.
                    adlist1 = "<script type=\"text/javascript\">new Marquee(\"scroll\", 1, 1, 5000, 25, 80, 5000, 5000, 25);</script>";
                }
                else if (stype == 1)
                {
                    // The marquee layout places every ad inline in a single element and clears
                    // adlist1, so no script line is emitted.
                    adlist += "<marquee onmouseover=\"this.stop()\" onmouseout=\"this.start()\" id=\"adv_list\" direction=\"left\" scrolldelay=\"80\" scrollamount=\"2\">";
                    foreach (DataRow dr in Ds.Tables[0].Rows)
                    {
                        adlist += "<a href=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(dr["adlinkurl"])) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(Convert.ToString(dr["content"])) + "</a><span style='padding-right:470px;'></span>";
                    }
                    adlist += "</marquee>";
                    adlist1 = "";
                }
            }
            else
            {
                // With no rows, three fixed link rows are used in the table layout, together with
                // the same script line as layout 0.
                adlist = "<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"http://www.vendor-fax.example/chanpin/chanpin.asp\" target=\"_blank\">示例科技最新推出A8电话秘书，A51公安版、A52营运版、A55客服版传真系统，敬请关注。</a></div></td></tr>" +
                    "<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"http://www.vendor-fax.example/chanpin/chanpin.asp\" target=\"_blank\">顶级的品牌，齐全的品种，强势的功能，绝对领先的销量，这就是AOFAX！</a></div></td></tr>" +
                    "<tr><td><div style=\"overflow: hidden; margin-left: 10px; white-space: nowrap\"><a href=\"http://www.vendor-fax.example/chanpin/serverys.asp\" target=\"_blank\">销售冠军，示例科技3G-FAX系列传真服务器（2-256线），性能稳定、功能强大、品种齐全！</a></div></td></tr>";
                adlist1 = "<script type=\"text/javascript\">new Marquee(\"scroll\", 1, 1, 5000, 25, 80, 5000, 5000, 25);</script>";
            }
        }
    }
}
