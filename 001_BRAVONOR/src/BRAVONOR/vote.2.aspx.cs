/*
 * Stores a visitor's vote and note from the request into the newest matching TBL_evaluat row.
 * Database errors are logged and swallowed, so the page returns normally either way.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace BRAVONOR
{
    public class vote : System.Web.UI.Page
    {
         protected void Page_Load(object sender, EventArgs e)
        {

            Object vote = Request["vote"];
            Object note = Server.UrlDecode(Request["note"]);
            Object id=Request["guest_id"];
            Object kid = Request["kfname"];
            string voted = ""; string advice = ""; string yourID = ""; string kf = "";
            if (vote != null || note != null)
            {
                voted = vote.ToString();
                advice = note.ToString();
                yourID = id.ToString();
                kf = kid.ToString();
                try
                {
                    // ODBC binds the ? placeholders by position, so the array order must match the
                    // SQL, not the parameter names; limit 1 after order by id desc updates only
                    // the newest row for this kfname and guest_id pair and sets Time to the
                    // server's Unix time.
                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "update TBL_evaluat set Evaluat=?,Advice=?,Time=UNIX_TIMESTAMP() where userid=? and vistorid=? order by id desc limit 1",
                        new OdbcParameter[] {
                            new OdbcParameter("@Evaluat", voted),
                            new OdbcParameter("@Advice", advice),
                            new OdbcParameter("@userid", kf),
                            new OdbcParameter("@vistorid", yourID)
                        });
                }
                catch (Exception x)
                { MyAccess.writeLogo("vote：",x.Message); }


            }
        }
    }
}
