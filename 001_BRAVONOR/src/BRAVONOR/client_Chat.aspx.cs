/*
 * Prepares the visitor chat window. It reads the visitor id (khid), the enterprise id (comid) and
 * a theme code, turns the code into a colour and an image path, and loads the company name for the
 * header. When kfid is in the query string, showseat loads that agent's contact details into the
 * public fields and assigns the agent to the visitor's entry in AdminPage.wbvi. It also puts the
 * id of one randomly picked available agent into hidKfid.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DBUtility;//Please add references
using MySql.Data.MySqlClient;
using System.Collections.Generic;
namespace BRAVONOR
{
    public partial class client_Chat : System.Web.UI.Page
    {
        /// <summary>
        /// coloraddr is a hex colour without the leading #, defaulting to the colour of theme code
        /// "0".
        /// </summary>
        public string MyUserName = "", imgaddr = "", coloraddr = "6f90ca", urlreffer = "", Viewname = "", Telephone = "",
            Mobilephone = "", mEmail = "", emsn = "", qq = "", companytitle = "";
        public int enterid, isad;
        protected void Page_Load(object sender, EventArgs e)
        {
            urlreffer = Request.Url.Host + ":" + Request.Url.Port.ToString();
            try
            {
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();
                    kh_gid.InnerHtml = MyUserName;
                }

                if (Request["comid"] != null)
                {
                    enterid = Convert.ToInt32(Request["comid"]);
                }
                if (Request["imgaddr"] != null)
                {
                    imgaddr = Request["imgaddr"].ToString();
                }
                // Codes "0" to "3" match the ones InviteBox derives from the title image; any
                // other value keeps the raw imgaddr with the default colour.
                if (imgaddr == "0") { coloraddr = "6f90ca"; imgaddr = "kf.renrovel.example/im/img/blue"; }
                else if (imgaddr == "1") { coloraddr = "5085C0"; imgaddr = "kf.renrovel.example/im/img/lightblue"; }
                else if (imgaddr == "2") { coloraddr = "F7752F"; imgaddr = "kf.renrovel.example/im/img/autumn"; }
                else if (imgaddr == "3") { coloraddr = "40A2A3"; imgaddr = "kf.renrovel.example/im/img/green"; }
                isad = ReadRegistryKey.GetAD(enterid, out isad);
                if (Request.QueryString["kfid"] != null)
                {
                    
                    this.showseat(Request.QueryString["kfid"].ToString(), Request.QueryString["khid"] == null ? "" : Request.QueryString["khid"].ToString());
                }
                // When there is no tbl_vistorad row for the enterprise, a fixed company title is
                // used instead.
                string sql = string.Format("select company,companyintro from tbl_vistorad where EnterID={0} ", enterid.ToString());
                DataSet ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, sql);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    companytitle = MyCode.iso8859_gb2312(ds.Tables[0].Rows[0]["company"].ToString());
                }
                else
                {
                    companytitle = "示例科技-RENROVEL";
                }
                if (ds != null) { ds.Dispose(); }
                // On each load one agent with state 1, showstate 0 and activestate 0 is picked at
                // random; there is no EnterID filter, so agents of every enterprise qualify.
                // hidKfid keeps its value when none qualifies.
                DataSet dskfid = CommonMethod.ExecuteDataSet("select Id from tbl_user where  state =1 and showstate=0 and activestate=0  order by RAND() asc LIMIT 1");
                if (dskfid != null && dskfid.Tables.Count > 0 && dskfid.Tables[0].Rows.Count > 0) { hidKfid.Value = dskfid.Tables[0].Rows[0]["Id"].ToString(); }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("chat_page：", ex.Message, "Server",null);
            }

        }

        /// <summary>
        /// A non-integer kfid returns without changes, and an unknown id leaves the contact fields
        /// empty.
        /// </summary>
        public void showseat(string kfid, string khid)//获取坐席
        {
            int seatid = 0;
            if (!int.TryParse(kfid, out seatid))
            {
                return;
            }
            string selesql = "select * from tbl_user where id=@id";
            DataSet dst = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, selesql, new MySqlParameter("@id", seatid) { MySqlDbType = MySqlDbType.Int32 });
            if (dst.Tables[0] != null && dst.Tables[0].Rows.Count > 0)
            {
                Viewname = dst.Tables[0].Rows[0]["name"].ToString();
                Telephone = dst.Tables[0].Rows[0]["Telephone"].ToString();
                Mobilephone = dst.Tables[0].Rows[0]["Mobilephone"].ToString();
                mEmail = dst.Tables[0].Rows[0]["Email"].ToString();
                emsn = dst.Tables[0].Rows[0]["msn"].ToString();
                qq = dst.Tables[0].Rows[0]["qq"].ToString();

                lock (AdminPage.wbvi)
                {
                    List<web_vistor> temp = AdminPage.wbvi.FindAll(a => a.Vistorid2 == khid);
                    // The agent is assigned to the first entry for khid unless an entry for
                    // MyUserName is in State 2, the same state IM_Isonline answers with "4".
                    if (temp.Count > 0&& AdminPage.wbvi.FindAll(ck => ck.Vistorid2 == MyUserName && ck.State == 2).Count<=0)
                    {
                        AdminPage.wbvi.Remove(temp[0]);
                        temp[0].Userid = dst.Tables[0].Rows[0]["name"].ToString();
                        AdminPage.wbvi.Add(temp[0]);
                    }
                }
            }
        }


    }
}
