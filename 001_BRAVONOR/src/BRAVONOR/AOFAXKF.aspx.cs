/*
 * Builds the HTML for an enterprise's customer-service list on each page load and exposes it, with
 * the other values the page needs, in public fields. The query-string value "arg" names a login.
 * That login's tbl_user row supplies the enterprise ID and state, and the enterprise's title image
 * is reduced to a short code. A second query loads the enterprise's visible users. These are
 * regrouped by department, state 1 or 2 ahead of state 0, and appended to skf as nested divs. The
 * online and offline icon URLs then come from per-enterprise settings or fixed defaults. Each of
 * the three stages catches and logs its own exception, so a failure leaves that stage's fields at
 * their initial values while later stages still run.
 */
#region
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
#endregion
namespace BRAVONOR
{
    public partial class AOFAXKF : System.Web.UI.Page
    {
        //是否坐席状态
        public int state = 0;
        //企业ID
        public int com_id = 0;

        //头部图片
        public string imgaddr = "0";

        //在线图片
        public string onlineicon = "";

        //离线图片
        public string officon = "";

        //树形结构
        public string skf = "";

        //高度
        public string height = "390";

        //宽度
        public string width = "120";

        //网站地址

        public string hostaddr = "";

    
        /// <summary>
        /// Holds the tbl_user row for the requested login; it is filled only after the scalar probe
        /// has found a match.
        /// </summary>
        DataSet ds = null;
        /// <summary>
        /// Holds the visible users of the enterprise exactly as GETTREES returns them, before they
        /// are regrouped into dtTemp.
        /// </summary>
        DataSet dstree = null;

        /// <summary>
        /// SQL text of the user-list query, built in Page_Load and run twice: once as an existence
        /// probe and once for the rows.
        /// </summary>
        public string GETTREES = "";
        /// <summary>
        /// Row index at which the current department group began, as a string; it pairs a header's
        /// arrow image ("arrow" + tempid) with its collapsible div ("hsdiv" + tempid).
        /// </summary>
        public string tempid = "";

        protected void Page_Load(object sender, EventArgs e)
        {
 
            
            // A fixed host name gets a fixed root; any other host gets a root built from the host
            // and port.
            if (Request.Url.Host == "www.kfchat.example")
            {
                hostaddr = "http://www.kfchat.example/";
            }
            else
            {
                if (Request.Url.AbsolutePath.Substring(0, 6) == "/AOFAX" && Request.Url.AbsolutePath.Split('/')[1] == "AOFAXKF.aspx")
                {
                    hostaddr = "http://" + Request.Url.Host + ":" + Request.Url.Port + "/";
                }
                else
                {
                    hostaddr = "http://" + Request.Url.Host + ":" + Request.Url.Port + "/" + Request.Url.AbsolutePath.Split('/')[1] + "/";
                }
            }

            // If "arg" is missing, ToLower throws, and the catch leaves state, com_id and imgaddr
            // at 0, 0 and "0".
            try
            {
                #region 获取状态
                // The scalar call only tests whether a row exists; the same query then runs again
                // to get the full row. The login is lower-cased to match LOWER(logname), and
                // single quotes are doubled inside the literal.
                if (MyEnum.DBDB.ExecuteScalar(System.Data.CommandType.Text, "select EnterID,state from tbl_user where LOWER(logname)='" + Request.QueryString["arg"].ToLower().Replace("'", "''") + "'") != null)
                {
                    ds = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select EnterID,state from tbl_user where LOWER(logname)='" + Request.QueryString["arg"].ToLower().Replace("'", "''") + "'");
                    // Only the first returned row is read, so when several logins match
                    // case-insensitively, the first one wins.
                    state = Convert.ToInt32(ds.Tables[0].Rows[0]["state"]);

                    com_id = Convert.ToInt32(ds.Tables[0].Rows[0]["EnterID"]);


                    // Reads titleimage from the first tbl_vistorui row of the enterprise. If there
                    // is no row, Rows[0] throws after state and com_id are already set.
                    imgaddr = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select titleimage from tbl_vistorui where enterid=" + com_id + "").Tables[0].Rows[0]["titleimage"].ToString();

                    // IndexOf(...) == 0 means the stored value starts with that file name.
                    // "img_11.gif" does not start with "img_1.gif", so the checks do not overlap.
                    // Any other value is kept as the full stored string.
                    if (imgaddr.IndexOf("img_1.gif") == 0)
                    {
                        imgaddr = "0";
                    }
                    else if (imgaddr.IndexOf("img_11.gif") == 0)
                    {
                        imgaddr = "1";

                    }
                    else if (imgaddr.IndexOf("img_2.gif") == 0)
                    {
                        imgaddr = "2";
                    }
                    else if (imgaddr.IndexOf("img_3.gif") == 0)
                    {
                        imgaddr = "3";
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                MyAccess.writeLogo("AOFAXKF：", ex.Message);
            }
            
            

            // Runs even when the lookup failed; com_id is then 0 and the query matches only users
            // with enterid 0.
            try
            {
                // Each row carries id, viewname, name, the department name from TBL_Dept, state,
                // and num, the count of visible users in the same department. Rows are sorted by
                // department id, then state, then sequence.
                GETTREES = "select id,viewname,name,(select deptname from TBL_Dept where id = u.department) department,\r\n                         state,(select count(department) from tbl_user where enterid="+com_id+" and department = u.department and showstate=0 and activestate=0) num from tbl_user u where enterid=" + com_id + " and u.showstate=0 and u.activestate=0 order by u.department asc,u.state asc,u.sequence asc";
                // A null scalar means no visible users, so skf stays empty and no markup at all is
                // produced.
                if (MyEnum.DBDB.ExecuteScalar(System.Data.CommandType.Text, GETTREES) != null)
                {

                    // Every attribute quote is emitted as a backslash followed by a quote, so skf
                    // is text meant to sit inside a double-quoted string literal, not raw HTML.
                    skf += "<div style=\\\"width:120px;text-align:left;background:url(http://kf.kfchat.example/gif/blue_topbg.gif) left top no-repeat;\\\"><div style=\\\"height:27px;text-align:left;font-family:Arial;font-size:12px;color:#fff;line-height:27px;\\\"><span style=\\\"padding-left:32px;\\\">&#32593;&#19978;&#23458;&#26381;</span></div>";
                    // Opens the list body that receives the department groups; the close at the
                    // end of the loop ends it.
                    skf += "<div style=\\\"width:120px;background:url(http://kf.kfchat.example/gif/blue_mainbg.gif); overflow:hidden; \\\">";

                    dstree = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, GETTREES);
                    



                    // Clone copies only the schema, so dtTemp starts empty and is filled in
                    // display order below.
                    DataTable dtTemp = dstree.Tables[0].Clone();


                    // One row per distinct department name, ordered by department id; two
                    // departments sharing a name fold into one group.
                    string departsql = @"select distinct (select deptname from TBL_Dept where id = u.department) department from tbl_user u 
                           where enterid=" + com_id + " and u.showstate=0 and u.activestate=0 \r\n                           order by u.department asc,u.state desc,u.sequence asc";
                    DataSet departDs = new DataSet();

                    departDs = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, departsql);
                    //遍历所有部门
                    foreach (DataRow dr in departDs.Tables[0].Rows)
                    {
                        // Within each department, rows in state 1 or 2 go first and state 0 rows
                        // follow. Rows in any other state are not imported at all. Example: A
                        // state 0, B state 1 and C state 3 in one department become B, A.
                        DataRow[] foundRow = dstree.Tables[0].Select("department ='" + dr["department"].ToString().Replace("'", "''") + "' and (state=1 or state=2)");
                        for (int i = 0; i < foundRow.Length; i++)
                        {
                            dtTemp.ImportRow(foundRow[i]);
                        }

                        DataRow[] foundRow2 = dstree.Tables[0].Select("department ='" + dr["department"].ToString().Replace("'", "''") + "' and state=0");
                        for (int i = 0; i < foundRow2.Length; i++)
                        {
                            dtTemp.ImportRow(foundRow2[i]);
                        }
                    }

                    // Tn is used only through its Text, the name of the department whose group is
                    // currently open.
                    TreeNode Tn = new TreeNode();
                    // Records each row's department by rowIndex, so a row can be compared with the
                    // one before it.
                    string[] deptNames = new string[dtTemp.Rows.Count];
                    int rowIndex = 0;
                    foreach (DataRow dr in dtTemp.Rows)
                    {
                        deptNames[rowIndex] = dr["department"].ToString();
                        // A department different from the open one starts a new group.
                        if (dr["department"].ToString() != Tn.Text)
                        {

                            // The first row has no earlier group, so only later department changes
                            // close the previous hsdiv.
                            if (rowIndex > 0)
                            {
                                if (deptNames[rowIndex] != deptNames[rowIndex - 1])
                                {


                                    skf += "</div>";

                                }
                            }

                            Tn = new TreeNode(dr["department"].ToString());

                            // Example: rows 0–2 in department X and row 3 in Y give group ids "0"
                            // and "3".
                            tempid = rowIndex.ToString();



                            // Writes the clickable header, which calls hishow with this group's
                            // id, then opens the hsdiv that will hold its members. Department
                            // names pass through CoderUtils.string2ASCII first.
                            skf += "<div style=\\\"width:112px;height:18px;* height:20px !important;* height:19px;padding:0px 0 0 6px; overflow:hidden;margin:0 4px; background:url(http://kf.kfchat.example/gif/blue_listbg.gif) no-repeat;font-size:12px;color:#313031;font-weight:bold;cursor:pointer;text-align:left;\\\"onclick=\\\"hishow('" + tempid + "','http://kf.kfchat.example/gif/blue_')\\\"><div style=\\\"height:16px;* height:15px !important;* height:16px;padding-top: 2px;width:97px;overflow:hidden;white-space:nowrap;\\\"><img  style=\\\"display:inline;\\\" src=\\\"http://kf.kfchat.example/gif/blue_arrow1.gif\\\" border=\\\"0\\\" width=\\\"13\\\" height=\\\"13\\\" style=\\\"vertical-align:middle\\\" id=\\\"arrow" + tempid + "\\\" /> <span>" + CoderUtils.string2ASCII(dr["department"].ToString()) + "</span></div></div><div id=\\\"hsdiv" + tempid + "\\\" style=\\\"display: block;margin: 5px 0 0px 0;\\\">";
                        }

                        // Only state "1" gets the online icon and the blue label; states 2 and 0
                        // both take the offline branch. Every link and icon calls openwindow with
                        // the user's id.
                        if (dr["state"].ToString() == "1")
                        {
                            skf += "<div style=\\\"float:left;width:106px;background:#fff;font-size:12px;margin:0 0 0 10px;display:inline;\\\"><div style=\\\"float:left;width:16px;height:22px;padding:0;\\\"><img style=\\\"width:8px;height:12px;\\\" src=\\\"http://kf.kfchat.example/gif/online.gif\\\" onclick='openwindow(" + dr["id"].ToString() + ");return false;' /></div><div style=\\\"width:60px;float:left;padding:0;\\\"><div style=\\\"width:60px;white-space:nowrap; overflow:hidden;\\\"><a onclick='openwindow(" + dr["id"].ToString() + ");return false;' style=\\\"font-size:12px;color:#0D698C; text-decoration:none;\\\" href=\\\"#df\\\"><nobr>" + CoderUtils.string2ASCII(dr["viewname"].ToString()) + "</nobr></a></div></div><div style=\\\"float:left;padding:0;width:30px\\\"><a onclick='openwindow(" + dr["id"].ToString() + ");return false;' style=\\\"font-size:12px;color:#666; text-decoration:none;\\\" href=\\\"#df\\\"><span style=\\\"font-size:12px;color:#0D698C; text-decoration:none;\\\">&#21672;&#35810;</span></a></div></div>";
                        }
                        else
                        {
                            skf += "<div style=\\\"float:left;width:106px;background:#fff;font-size:12px;margin:0 0 0 10px;display:inline;\\\"><div style=\\\"float:left;width:16px;height:22px;padding:0;\\\"><img style=\\\"width:8px;height:12px;\\\" src=\\\"http://kf.kfchat.example/gif/offline.gif\\\" onclick='openwindow(" + dr["id"].ToString() + ");return false;' /></div><div style=\\\"width:60px;float:left;padding:0;\\\"><div style=\\\"width:60px;white-space:nowrap; overflow:hidden;\\\"><a onclick='openwindow(" + dr["id"].ToString() + ");return false;' style=\\\"font-size:12px;color:#666; text-decoration:none;\\\" href=\\\"#df\\\"><nobr>" + CoderUtils.string2ASCII(dr["viewname"].ToString()) + "</nobr></a></div></div><div  style=\\\"float:left;padding:0;width:30px\\\"><a onclick='openwindow(" + dr["id"].ToString() + ");return false;' style=\\\"font-size:12px;color:#666; text-decoration:none;\\\" href=\\\"#df\\\"><span style=\\\"font-size:12px;color:#666; text-decoration:none;\\\">&#30041;&#35328;</span></a></div></div>";
                        }

                        // The last-row test compares against dstree's row count. On that row the
                        // open group is closed; on any other row rowIndex advances for the next
                        // one.
                        if (dstree.Tables[0].Rows.Count == rowIndex + 1)
                        {
                            skf += "</div>";

                        }
                        else
                        {
                            rowIndex++;
                        }
                    }
                    // Closes the list body opened before the loop.
                    skf += "</div>";

                    skf += "<div style=\\\"width:120px;height:40px; background:url(http://kf.kfchat.example/gif/blue_btbg.gif) left bottom no-repeat;\\\"><div id=\\\"hz6d_bottom_logo\\\" style=\\\"line-height:40px;font-size:12px; text-indent:30px;font-family:arial; overflow:hidden; background:url(http://kf.kfchat.example/gif/acc_t_logo.gif) 10px 10px no-repeat;color:#8EC7FF;\\\">RENROVEL&#23458;&#26381;&#31995;&#32479;</div></div>";
                }
            }
            catch (Exception ex)
            {

                MyAccess.writeLogo("AOFAXKF1：", ex.Message);
            }



            // Icon stage, independent of the two before it.
            try
            {
                // Counts only rows of this enterprise whose Onlineicon is not an empty string.
                string condition = "EnterID = " + com_id + " and Onlineicon <> ''";
                if (MyEnum.DBDB.GetCount("TBL_kficon", condition) > 0)
                {
                    string sql = "select Onlineicon from TBL_kficon where EnterID = " + com_id;
                    string onlineiconTemp = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql).Tables[0].Rows[0]["Onlineicon"].ToString();
                    // The URL is a base path, then the enterprise ID as a folder, then the stored
                    // file name: com_id 5 and "a.gif" give ".../img/5/a.gif".
                    onlineicon = "http://web.kfchat.example/img/" + com_id + "/" + onlineiconTemp;
                }
                else
                {
                    // Fallback when no custom online icon is set.
                    onlineicon = "http://kf.kfchat.example/gif/onlineicon.gif";
                }
                // Same rule for the offline icon, reusing condition with the Officon column.
                condition = "EnterID = " + com_id + " and Officon <> ''";
                if (MyEnum.DBDB.GetCount("TBL_kficon", condition) > 0)
                {
                    string sql = "select Officon from TBL_kficon where EnterID = " + com_id;
                    string officonTemp = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql).Tables[0].Rows[0]["Officon"].ToString();
                    officon = "http://web.kfchat.example/img/" + com_id + "/" + officonTemp;
                }
                else
                {
                    officon = "http://kf.kfchat.example/gif/officon.gif";
                }


            }
            catch (Exception ex)
            {

                MyAccess.writeLogo("AOFAXKF2：", ex.Message);
            }
        }
    }
}
