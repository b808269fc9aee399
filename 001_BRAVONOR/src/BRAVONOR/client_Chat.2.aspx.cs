/*
 * Prepares a visitor chat page. Page_Load reads the visitor ID, company ID and theme choice from
 * the request, then loads the company title and a randomly chosen agent ID. When an agent ID is
 * passed, showseat fills the agent's contact fields and tags the visitor's entry in the shared
 * AdminPage.wbvi list with the agent's name. The public fields hold values for the page to render.
 * Any exception in Page_Load is logged and skips the remaining steps, leaving later fields at
 * their defaults.
 */
using BLL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BRAVONOR.Model;

namespace BRAVONOR
{
    /// client_Chat 的摘要说明
    public partial class client_Chat : Page
    {
        /// <summary>
        /// These defaults remain when the request leaves a value out. coloraddr starts as the color
        /// of theme "0".
        /// </summary>
        public string MyUserName = "";
        public int enterid = 0;
        public string imgaddr = "";
        public string coloraddr = "6f90ca";
        public string urlreffer = "";
        public string Viewname = "";
        public string Telephone = "";
        public string Mobilephone = "";
        public string mEmail = "";
        public string emsn = "";
        public string qq = "";
        public int isad = 0;
        public string companytitle = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            urlreffer = Request.Url.Host + ":" + Request.Url.Port;

            try
            {
                //访客ID
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();

                    kh_gid.InnerText = MyUserName;
                }
                //企业ID
                if (Request["comid"] != null)
                {
                    enterid = Convert.ToInt32(Request["comid"]);
                }
                //css样式文件地址
                if (Request["imgaddr"] != null)
                {
                    imgaddr = Request["imgaddr"].ToString();
                }
                // Theme codes "0" to "3" each set a color and an image path. Any other value is
                // kept as given, with the default color.
                if (imgaddr == "0")
                {
                    coloraddr = "6f90ca";
                    imgaddr = "kf.vendor.example/im/img/blue";
                }
                else if (imgaddr == "1")
                {
                    coloraddr = "5085C0";
                    imgaddr = "kf.vendor.example/im/img/lightblue";
                }
                else if (imgaddr == "2")
                {
                    coloraddr = "F7752F";
                    imgaddr = "kf.vendor.example/im/img/autumn";
                }
                else if (imgaddr == "3")
                {
                    coloraddr = "40A2A3";
                    imgaddr = "kf.vendor.example/im/img/green";
                }

                // isad is both the out argument and the assignment target. The returned value is
                // assigned last, so it is the one that remains.
                isad = ReadRegistryKey.GetAD(enterid, out isad);

                if (Request.QueryString["kfid"] != null)
                {
                    // khid is read from the query string here. If only kfid is present, ToString
                    // on the missing value throws and the rest of the load is skipped.
                    showseat(Request.QueryString["kfid"].ToString(), Request.QueryString["khid"].ToString());
                }

                string str = string.Format("select company,companyintro from tbl_vistorad where EnterID={0} ", enterid.ToString());
                DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, str, new OdbcParameter[] { });
                // If the company has no row, a fixed default title is used.
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                    companytitle = MyCode.iso8859_gb2312(ds.Tables[0].Rows[0]["company"].ToString());
                else
                    companytitle = "示例科技-RENROVEL";

                if (ds != null)
                    ds.Dispose();

                // Picks one random user row matching the three state flags. With no match, hidKfid
                // keeps its current value.
                string sql = "select Id from tbl_user where  state =1 and showstate=0 and activestate=0  order by RAND() asc LIMIT 1";
                DataSet ds1 = CommonMethod.ExecuteDataSet(sql);
                if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                    hidKfid.Value = ds1.Tables[0].Rows[0]["Id"].ToString();
            }
            catch (Exception exp)
            {
                MyAccess.writeLogo("chat_page：", exp.Message);
            }
        }

        /// <summary>
        /// Must run after Page_Load has set MyUserName, because the list check below compares
        /// against it.
        /// </summary>
        public void showseat(string kfid, string khid)
        {
            string strsql = "select * from tbl_user where id=?";
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strsql, new OdbcParameter[] { new OdbcParameter("@id", kfid) });
            if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                Viewname = ds.Tables[0].Rows[0]["name"].ToString();
                Telephone = ds.Tables[0].Rows[0]["Telephone"].ToString();
                Mobilephone = ds.Tables[0].Rows[0]["Mobilephone"].ToString();
                mEmail = ds.Tables[0].Rows[0]["Email"].ToString();
                emsn = ds.Tables[0].Rows[0]["msn"].ToString();
                qq = ds.Tables[0].Rows[0]["qq"].ToString();

                // The lock guards the shared list against concurrent requests. If visitor khid is
                // listed and no entry for MyUserName has State 2, the first match is removed,
                // given the agent's name as Userid, and added again. This also moves it to the end
                // of the list.
                lock (AdminPage.wbvi)
                {
                    List<web_vistor> lstview = AdminPage.wbvi.FindAll(delegate (web_vistor temp) { return temp.Vistorid2 == khid; });
                    if (lstview.Count > 0 && AdminPage.wbvi.FindAll((ak) =>
                        ak.Vistorid2 == MyUserName && ak.State == 2).Count <= 0)
                    {
                        AdminPage.wbvi.Remove(lstview[0]);
                        lstview[0].Userid = ds.Tables[0].Rows[0]["name"].ToString();

                        AdminPage.wbvi.Add(lstview[0]);
                    }
                }
            }
        }
    }
}
