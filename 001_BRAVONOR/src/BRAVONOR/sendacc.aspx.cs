/*
 * Records one page view of a visitor in shared in-memory state. Request values are copied into
 * public fields, and the visitor's webnum and Weblastusername are read from tbl_vistor. The
 * matching web_vistor in AdminPage.wbvi is then updated or created under a lock. A TBL_locus entry
 * for the same view is appended to AdminPage.locus under its own lock, using the same timestamp.
 * Requests without khid stop before any database or list access.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MySql.Data.MySqlClient;

namespace BRAVONOR
{
    public partial class Sendacc : System.Web.UI.Page
    {
        /// <summary>
        /// These are per-request values; sqladdoredit ends as "add" when this view created the wbvi
        /// entry and "edit" when it updated an existing one.
        /// </summary>
        public string Vistorid2 = "", Name = "", from_page = "", Srcurl = "", Keyword = "", Webpage = "", IP = "", VistorCity = "", sqladdoredit = "", lastkfname = "", kfname = "",ie="",os="",sql="";

        public int EnterID = 0;
        public int webnum = 0;

        /// <summary>
        /// Registers a page view: the visitor (khid) of company comid joins or refreshes its entry in
        /// AdminPage.wbvi, with its counts from tbl_vistor, and the page joins AdminPage.locus.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Vistorid2 = Request["khid"] ?? "";
            // A missing or non-numeric comid leaves EnterID at 0, and the view is then stored
            // under company 0.
            int.TryParse(Request["comid"], out EnterID);
            Name = Request["name"] ?? "";
            Srcurl = Request["srcurl"] ?? "";
            Keyword = Request["keyword"] ?? "";
            Webpage = Request["webpage"] ?? "";
            VistorCity = Request["vistorcity"] ?? "";
            IP = Request.UserHostAddress;
            ie = Request.Browser.Browser + " " + Request.Browser.Version;
            os = Request.Browser.Platform;
            if (Vistorid2 == "")
                return;
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select webnum,Weblastusername from tbl_vistor where Vistorid=@Vistorid",
                new MySqlParameter("@Vistorid", Vistorid2));
            // A visitor not yet in tbl_vistor keeps webnum at 0 and an empty last name.
            if (ds.Tables[0].Rows.Count > 0)
            {
                webnum = Convert.ToInt32(ds.Tables[0].Rows[0]["webnum"]);
                lastkfname = ds.Tables[0].Rows[0]["Weblastusername"].ToString();
            }
            // One timestamp string, in the server culture's format, is shared by Time, HeartTime
            // and the trail entry, so all three match exactly.
            string now = DateTime.Now.ToString();
            // Find and Add run under one lock, so two requests here for the same visitor cannot
            // both create an entry.
            lock (AdminPage.wbvi)
            {
                // Entries are keyed by visitor id and company id together, so the same khid under
                // two companies gets two entries.
                web_vistor vistor = AdminPage.wbvi.Find(a => a.Vistorid2 == Vistorid2 && a.EnterID == EnterID);
                sqladdoredit = vistor == null ? "add" : "edit";
                if (vistor == null)
                {
                    // FirstVistorTime is set only when the entry is created and is kept through
                    // later views.
                    vistor = new web_vistor { Vistorid = Vistorid2, Vistorid2 = Vistorid2, EnterID = EnterID, Userid = "0", FirstVistorTime = DateTime.Now };
                    AdminPage.wbvi.Add(vistor);
                }
                vistor.Time = vistor.HeartTime = now;
                vistor.Name = Name != "" ? Name : vistor.Name ?? "";   // a later view without it keeps the first one's
                vistor.Srcurl = Srcurl != "" ? Srcurl : vistor.Srcurl ?? "";
                vistor.Keyword = Keyword != "" ? Keyword : vistor.Keyword ?? "";
                // Webpage, IP, browser, platform and the counts are overwritten on every view,
                // even when the new value is empty.
                vistor.Webpage = Webpage;
                vistor.IP = IP;
                vistor.VistorCity = VistorCity != "" ? VistorCity : vistor.VistorCity ?? "";
                vistor.ie = ie;
                vistor.os = os;
                vistor.WebNum = webnum;
                vistor.lastusername = lastkfname;
            }
            // Every view appends a trail entry, whether the visitor was new or already listed.
            lock (AdminPage.locus)
                AdminPage.locus.Add(new TBL_locus { EnterID = EnterID, Vistorid = Vistorid2, Actime = now, Webpage = Webpage });
        }
    }
}
