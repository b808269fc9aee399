/*
 * Builds two values for a click-to-call widget: a base URL taken from the request, and an HTML
 * form for entering a phone number. The form is produced only while the configured call schedule
 * is open. Page_Load first chooses hostaddr1 from the host and path. It then looks up the company
 * ID for the login name in the "arg" query value. Finally it reads the schedule row from
 * tbl_pagecallset and sets a 0/1 flag from two weekday ranges, four time windows and a holiday
 * range. Each database step runs in its own try block, so a failure is logged and leaves that
 * step's field at its default.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Web.UI;

namespace BRAVONOR
{
    /// RENROVEL 的摘要说明
    public class AOFAXKF1 : Page
    {
        /// Page_Load 事件处理程序
        protected void Page_Load(object sender, EventArgs e)
        {
            // A fixed host name gets a fixed base URL and a log entry. Other hosts build the URL
            // from the request's host and port.
            if (Request.Url.Host == "www.vendor.example")
            {
                MyAccess.writeLogo("AOFAXKF1-url：", Request.Url.Host);
                hostaddr1 = "http://www.vendor.example/";
            }
            else if (Request.Url.AbsolutePath.Substring(0, 6) == "/AOFAX" && Request.Url.AbsolutePath.Split('/')[1] == "AOFAXKF1.aspx")
            {
                //如果是AOFAX
                hostaddr1 = "http://" + Request.Url.Host + ":" + Request.Url.Port + "/";
            }
            else
            {
                hostaddr1 = "http://" + Request.Url.Host + ":" + Request.Url.Port + "/" + Request.Url.AbsolutePath.Split('/')[1] + "/";
            }

            try
            {
                // A non-null ExecuteScalar result means a row exists for the lowercased login
                // name. The same query then runs again to fetch that row, and the EnterID of the
                // first row becomes com_id1. A missing "arg" makes ToLower throw, which is logged
                // and leaves com_id1 at 0.
                if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select EnterID,state from tbl_user where LOWER(logname)=?", new OdbcParameter[] { new OdbcParameter("@logname", Request.QueryString["arg"].ToLower()) }) != null)
                {
                    ds1call = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select EnterID,state from tbl_user where LOWER(logname)=?", new OdbcParameter[] { new OdbcParameter("@logname", Request.QueryString["arg"].ToLower()) });
                    com_id1 = Convert.ToInt32(ds1call.Tables[0].Rows[0]["EnterID"]);
                }
            }
            catch (Exception exp)
            {
                MyAccess.writeLogo("AOFAXKF1-企业ID：", exp.Message);
            }

            try
            {
                // Only the first row of tbl_pagecallset is ever read; later rows are ignored. The
                // same query text serves both the existence check and the fetch.
                GETTREES1 = "select * from tbl_pagecallset where 1=1 ";
                if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, GETTREES1, new OdbcParameter[] { }) != null)
                {
                    dscall = MyEnum.DBDB.ExecuteQuery(CommandType.Text, GETTREES1, new OdbcParameter[] { });
                    // Stays 0 (closed) unless a time window matches, and the holiday range below
                    // can set it back to 0.
                    int inCallTime = 0;
                    if (dscall.Tables[0].Rows.Count > 0)
                    {
                        int xz = 0;
                        // Schedule windows are checked only when isactive is "1". Otherwise the
                        // flag stays 0 and no form is produced.
                        if (dscall.Tables[0].Rows[0]["isactive"].ToString() == "1")
                        {
                            // Maps the weekday to 0 for Monday through 6 for Sunday, the scale
                            // used by the day and today columns.
                            switch (DateTime.Now.DayOfWeek.ToString())
                            {
                                case "Monday": xz = 0; break;
                                case "Tuesday": xz = 1; break;
                                case "Wednesday": xz = 2; break;
                                case "Thursday": xz = 3; break;
                                case "Friday": xz = 4; break;
                                case "Saturday": xz = 5; break;
                                case "Sunday": xz = 6; break;
                            }
                            // The weekday range is inclusive. With day 0 and today 4, Monday (0)
                            // through Friday (4) pass and Saturday (5) does not.
                            if (xz >= int.Parse(dscall.Tables[0].Rows[0]["day"].ToString()) && xz <= int.Parse(dscall.Tables[0].Rows[0]["today"].ToString()))
                            {
                                string amtime = dscall.Tables[0].Rows[0]["amtime"].ToString();
                                string amtotime = dscall.Tables[0].Rows[0]["amtotime"].ToString();
                                // A time without a colon skips its window. Example: amtime "09:00"
                                // becomes today's date plus " 09:00:00". The window holds if now
                                // lies between the two such times, ends included.
                                if (amtime.IndexOf(":", 0) >= 0 && amtotime.IndexOf(":", 0) >= 0)
                                {
                                    if (System.DateTime.Now >= System.DateTime.Parse(DateTime.Now.ToShortDateString() + " " + amtime + ":00") && System.DateTime.Now <= System.DateTime.Parse(DateTime.Now.ToShortDateString() + " " + amtotime + ":00"))
                                    {
                                        inCallTime = 1;
                                    }
                                }
                                string pmtime = dscall.Tables[0].Rows[0]["pmtime"].ToString();
                                string pmtotime = dscall.Tables[0].Rows[0]["pmtotime"].ToString();
                                if (pmtime.IndexOf(":", 0) >= 0 && pmtotime.IndexOf(":", 0) >= 0)
                                {
                                    if (System.DateTime.Now >= System.DateTime.Parse(DateTime.Now.ToShortDateString() + " " + pmtime + ":00") && System.DateTime.Now <= System.DateTime.Parse(DateTime.Now.ToShortDateString() + " " + pmtotime + ":00"))
                                    {
                                        inCallTime = 1;
                                    }
                                }
                            }

                            // The second schedule (columns ending in 1) recomputes the same
                            // weekday index and can also open the flag. Any one of the four
                            // windows is enough.
                            xz = 0;
                            switch (DateTime.Now.DayOfWeek.ToString())
                            {
                                case "Monday": xz = 0; break;
                                case "Tuesday": xz = 1; break;
                                case "Wednesday": xz = 2; break;
                                case "Thursday": xz = 3; break;
                                case "Friday": xz = 4; break;
                                case "Saturday": xz = 5; break;
                                case "Sunday": xz = 6; break;
                            }
                            if (xz >= int.Parse(dscall.Tables[0].Rows[0]["day1"].ToString()) && xz <= int.Parse(dscall.Tables[0].Rows[0]["today1"].ToString()))
                            {
                                string amtime1 = dscall.Tables[0].Rows[0]["amtime1"].ToString();
                                string amtotime1 = dscall.Tables[0].Rows[0]["amtotime1"].ToString();
                                if (amtime1.IndexOf(":", 0) >= 0 && amtotime1.IndexOf(":") >= 0)
                                {
                                    if (System.DateTime.Now >= System.DateTime.Parse(DateTime.Now.ToShortDateString() + " " + amtime1 + ":00") && System.DateTime.Now <= System.DateTime.Parse(DateTime.Now.ToShortDateString() + " " + amtotime1 + ":00"))
                                    {
                                        inCallTime = 1;
                                    }
                                }
                                string pmtime1 = dscall.Tables[0].Rows[0]["pmtime1"].ToString();
                                string pmtotime1 = dscall.Tables[0].Rows[0]["pmtotime1"].ToString();

                                if (pmtime1.IndexOf(":", 0) >= 0 && pmtotime1.IndexOf(":", 0) >= 0)
                                {
                                    if (System.DateTime.Now >= System.DateTime.Parse(DateTime.Now.ToShortDateString() + " " + pmtime1 + ":00") && System.DateTime.Now <= System.DateTime.Parse(DateTime.Now.ToShortDateString() + " " + pmtotime1 + ":00"))
                                    {
                                        inCallTime = 1;
                                    }
                                }
                            }
                        }
                        // When both holiday columns are non-empty and now lies in that range, the
                        // flag is forced to 0, overriding every window above.
                        if (dscall.Tables[0].Rows[0]["holidayfrom"].ToString().Length > 0 && dscall.Tables[0].Rows[0]["holidayto"].ToString().Length > 0)
                        {
                            if (System.DateTime.Now >= System.DateTime.Parse(dscall.Tables[0].Rows[0]["holidayfrom"].ToString()) && System.DateTime.Now <= System.DateTime.Parse(dscall.Tables[0].Rows[0]["holidayto"].ToString()))
                                inCallTime = 0;
                        }
                    }
                    if (inCallTime == 0)
                    {
                        skf1 = "";
                    }
                    else
                    {
                        // Every quote is written as a backslash followed by a quote, so the markup
                        // can sit inside a double-quoted script string. The hidden framestyle
                        // input carries that column's value to the page.
                        skf1 = "";
                        skf1 += "<div style=\\\"width:120px;height:40px; background:url(http://kf.vendor.example/gif/blue_btbg.gif) left bottom no-repeat;\\\"><div id=\\\"hz6d_bottom_logo\\\" style=\\\"line-height:40px;font-size:12px; text-indent:30px;font-family:arial; overflow:hidden; background:url(http://kf.vendor.example/gif/acc_t_logo.gif) 12px 13px no-repeat;color:#8EC7FF;\\\">RENROVEL&#23458;&#26381;&#31995;&#32479;</div></div>";
                        skf1 += "<div class=\\\"renrovel_ins\\\">";
                        skf1 += "<div class=\\\"ins_l\\\" id=\\\"ins_l\\\">";
                        skf1 += "<div class=\\\"ins_mobile\\\">手机请直接输入：如1380***0000" + (dscall.Tables[0].Rows.Count > 0 ? "<input type=\\\"hidden\\\" id=\\\"framestyle\\\" value=\\\"" + dscall.Tables[0].Rows[0]["framestyle"].ToString() + "\\\">" : "") + "</div>";
                        skf1 += "<div class=\\\"ins_tel\\\">座机前加区号：如01000000000</div>";
                        skf1 += "<div class=\\\"ins_lxb\\\">输入您的电话号码，点击通话，稍后您将接到我们的电话，该通话对您<em>完全免费</em>，请放心接听！</div>";
                        skf1 += "<a class=\\\"ins_tig\\\" id=\\\"ins_tig\\\">╳</a>";
                        skf1 += "<div class=\\\"arr\\\"></div>";
                        skf1 += "</div>";
                        skf1 += "<div class=\\\"ins_r\\\" id=\\\"sins_r\\\">";
                        skf1 += "<ins class=\\\"ins_title\\\"></ins>";
                        skf1 += "<input id=\\\"phonenumber\\\" class=\\\"input_text\\\" type=\\\"text\\\" placeholder=\\\"请输入电话号码\\\" />";
                        skf1 += "<input class=\\\"ins_sub\\\" type=\\\"button\\\" value=\\\"\\\" onclick=\\\"pagecall();\\\">";
                        skf1 += "</div>";
                        skf1 += "</div>  <!-- 网页外呼结束 -->";
                    }
                }
            }
            catch (Exception exp)
            {
                // Any parse or data error in the schedule block is logged here. skf1 keeps
                // whatever it held when the error occurred.
                MyAccess.writeLogo("AOFAXKF1：", exp.Message);
            }
        }

        /// <summary>
        /// Values read by the page. com_id1 stays 0 when the login lookup fails, skf1 is empty when
        /// no form is shown, and hostaddr1 always ends with a slash.
        /// </summary>
        public int com_id1 = 0;
        public string skf1 = "";
        public string hostaddr1 = "";
        /// <summary>
        /// Hold the latest query results; they live only as long as this request's page instance.
        /// </summary>
        DataSet dscall = null;
        DataSet ds1call = null;
        public string GETTREES1 = "";
    }
}
