/*
 * Records a visitor's rating and advice for an agent, both in the latest matching TBL_evaluat row
 * and in the matching in-memory entry held in AdminPage.evaluat.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MySql.Data.MySqlClient;


namespace BRAVONOR
{
    public partial class vote : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            object voteParam = Request["vote"];
            object noteParam = Server.UrlDecode(Request["note"]);
            object guest = Request["guest_id"];
            object kfname = Request["kfname"];
            string vote = ""; string note = ""; string guest_id = ""; string kfnameStr = "";

            if (voteParam != null || noteParam != null)
            {
                vote = voteParam.ToString(); note = noteParam.ToString(); guest_id = guest.ToString(); kfnameStr = kfname.ToString();
                try
                {
                    // Only the newest row for this agent and visitor pair is updated, and Time is
                    // stored as Unix seconds.
                    MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, "update TBL_evaluat set Evaluat=@evaluat,Advice=@advice,Time=UNIX_TIMESTAMP() where userid=@userid"
                         + " and vistorid=@vistorid order by id desc limit 1",
                         new MySqlParameter("@evaluat", vote) { MySqlDbType = MySqlDbType.VarChar },
                         new MySqlParameter("@advice", note) { MySqlDbType = MySqlDbType.VarChar },
                         new MySqlParameter("@userid", kfnameStr) { MySqlDbType = MySqlDbType.VarChar },
                         new MySqlParameter("@vistorid", guest_id) { MySqlDbType = MySqlDbType.VarChar });
                    // Before the sweep the row does not exist yet: the sweep writes it from this rating entry.
                    tbl_evaluat ev = AdminPage.evaluat.FindLast(a => a.Vistorid == guest_id && a.Userid == kfnameStr);
                    // FindLast picks the most recently added rating entry for the pair. A
                    // non-numeric vote throws here after the database update has already run, and
                    // the catch logs it.
                    if (ev != null) { ev.Evaluat = Convert.ToInt32(vote); ev.Advice = note; ev.Time = DateTime.Now.ToString(); }
                }
                catch (Exception ex)
                {
                    MyAccess.WriteLog("vote：", ex.Message, "Server", null);
                }
            }
        }
    }
}
