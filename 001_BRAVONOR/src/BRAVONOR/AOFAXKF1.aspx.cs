/*
 * Decides on each page load whether the click-to-call panel is shown and, if it is, builds its
 * HTML into skf1. The login in "arg" is looked up with a parameterized query to set com_id1. The
 * first row of tbl_pagecallset is then read. If its isactive is "1", today's weekday is tested
 * against two day ranges, each with a morning and an afternoon window, and any hit sets inCallTime
 * to 1. A holiday range containing the current time sets it back to 0. When inCallTime is 0, skf1
 * is empty; otherwise it holds the panel, whose button calls pagecall(). Each stage logs its own
 * exception.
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
using DBUtility;

namespace BRAVONOR
{
public class AOFAXKF1 : System.Web.UI.Page
{
    /// <summary>
    /// Panel markup, or an empty string when calls are outside the configured hours or settings
    /// could not be read.
    /// </summary>
    public string skf1 = "";

    /// <summary>
    /// Site root for this request, worked out from the host, port and first path segment.
    /// </summary>
    public string hostaddr1 = "";
   
    /// <summary>
    /// Remains 0 when the login is not found or the lookup throws.
    /// </summary>
    public int com_id1;

    private DataSet dscall;
    private DataSet ds1call;
    /// <summary>
    /// SQL text of the settings query, run first as a probe and then for the rows.
    /// </summary>
    public string GETTREES1 = "";

    /// <summary>
    /// 页面加载事件处理
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">系统自带的架构参数</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        //获取请求地址
        string requestip = System.Web.HttpContext.Current.Request.UserHostAddress.ToString();
        //记录LOG
        MyAccess.WriteLog("请求ip__:：", requestip, "Server");

        // Only this host branch writes an extra log line.
        if (Request.Url.Host == "www.vendor.example")
        {
            MyAccess.WriteLog("AOFAXKF1-url：", Request.Url.Host, "Server");

            hostaddr1 = "http://www.vendor.example/";
        }
        else if (Request.Url.AbsolutePath.Substring(0, 6) == "/AOFAX" && Request.Url.AbsolutePath.Split('/')[1] == "AOFAXKF1.aspx")
            hostaddr1 = "http://" + Request.Url.Host + ":" + Request.Url.Port + "/";
        else
            hostaddr1 = "http://" + Request.Url.Host + ":" + Request.Url.Port + "/" + Request.Url.AbsolutePath.Split('/')[1] + "/";


        string logname;
        try
        {
            // A missing "arg" becomes an empty string. Otherwise it is trimmed and lower-cased to
            // match LOWER(logname).
            logname = (Request.QueryString["arg"] == null) ? "" : Request.QueryString["arg"].Trim().ToLower();

            // The scalar call only probes for a match; the same parameterized query then runs
            // again for the row.
            if (MyEnum.DBDB.ExecuteScalar(System.Data.CommandType.Text, "select EnterID,state from tbl_user where LOWER(logname)=@logname",
                new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = logname }) != null)
            {
                ds1call = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select EnterID,state from tbl_user where LOWER(logname)=@logname",
                    new MySqlParameter("@logname", MySqlDbType.VarChar) { Value = logname });
                // Only the first matching row's EnterID is kept.
                com_id1 = Convert.ToInt32(ds1call.Tables[0].Rows[0]["EnterID"]);
            }
        }
        catch (Exception exall)
        {

            MyAccess.WriteLog("AOFAXKF1-企业ID：", exall.Message, "Server");
        }


        try
        {
            GETTREES1 = "select * from tbl_pagecallset where 1=1 ";
            // Null when the table has no rows, leaving skf1 empty.
            if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, GETTREES1)
                != null)
            {
                dscall = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, GETTREES1);
                // Flag that starts at 0 and is set to 1 by any matching window.
                int inCallTime = 0;
                // Only row 0 of the settings table is ever read.
                if (dscall.Tables[0].Rows.Count > 0)
                {
                    int weekk = 0;
                    // Working periods are checked only when isactive is "1"; otherwise inCallTime
                    // stays 0.
                    if (dscall.Tables[0].Rows[0]["isactive"].ToString() == "1")
                    {
                        #region
                        // Maps Monday to 0 through Sunday to 6, unlike DayOfWeek, where Sunday is
                        // 0. Friday gives 4.
                        switch (System.DateTime.Now.DayOfWeek.ToString())
                        {
                            case "Monday": weekk = 0; break;
                            case "Tuesday": weekk = 1; break;
                            case "Wednesday": weekk = 2; break;
                            case "Thursday": weekk = 3; break;
                            case "Friday": weekk = 4; break;
                            case "Saturday": weekk = 5; break;
                            case "Sunday": weekk = 6; break;
                        }
                        // The day range is inclusive: day 0 and today 4 cover Monday to Friday,
                        // while day 5 and today 4 admit no day. A non-numeric value makes
                        // int.Parse throw, the catch logs it, and skf1 stays empty.
                        if (weekk >= int.Parse(dscall.Tables[0].Rows[0]["day"].ToString()) && weekk <= int.Parse(dscall.Tables[0].Rows[0]["today"].ToString()))
                        {
                            //上午设置时间
                            string amform = dscall.Tables[0].Rows[0]["amtime"].ToString();
                            string amto = dscall.Tables[0].Rows[0]["amtotime"].ToString();
                            // Only requires a colon in both values; a window lacking one is
                            // skipped.
                            if (amform.IndexOf(":", 0) >= 0 && amto.IndexOf(":", 0) >= 0)
                            {
                                // Times are stored as "HH:mm" and ":00" is appended to build
                                // today's instant, so "08:30" becomes 08:30:00 today. Both bounds
                                // are inclusive.
                                if (System.DateTime.Now >= System.DateTime.Parse(System.DateTime.Now.ToShortDateString() + " " + amform + ":00"))
                                {
                                    if (System.DateTime.Now <= System.DateTime.Parse(System.DateTime.Now.ToShortDateString() + " " + amto + ":00"))
                                    {
                                        // Later windows can only set the flag, never clear it.
                                        inCallTime = 1;
                                    }
                                }
                            }
                            //下午设置时间
                            string pmform = dscall.Tables[0].Rows[0]["pmtime"].ToString();
                            // The afternoon window follows the same rule with pmtime and pmtotime.
                            string pmto = dscall.Tables[0].Rows[0]["pmtotime"].ToString();
                            if (pmform.IndexOf(":", 0) >= 0 && pmto.IndexOf(":", 0) >= 0)
                            {
                                if (System.DateTime.Now >= System.DateTime.Parse(System.DateTime.Now.ToShortDateString() + " " + pmform + ":00"))
                                {
                                    if (System.DateTime.Now <= System.DateTime.Parse(System.DateTime.Now.ToShortDateString() + " " + pmto + ":00"))
                                    {
                                        inCallTime = 1;
                                    }
                                }
                            }
                        }
                        // A second period uses day1, today1 and the "1" time columns; a hit in
                        // either period turns the flag on.
                        weekk = 0;
                        switch (System.DateTime.Now.DayOfWeek.ToString())
                        {
                            case "Monday": weekk = 0; break;
                            case "Tuesday": weekk = 1; break;
                            case "Wednesday": weekk = 2; break;
                            case "Thursday": weekk = 3; break;
                            case "Friday": weekk = 4; break;
                            case "Saturday": weekk = 5; break;
                            case "Sunday": weekk = 6; break;
                        }
                        if (weekk >= int.Parse(dscall.Tables[0].Rows[0]["day1"].ToString()) && weekk <= int.Parse(dscall.Tables[0].Rows[0]["today1"].ToString()))
                        {
                            //上午设置时间
                            string amform = dscall.Tables[0].Rows[0]["amtime1"].ToString();
                            string amto = dscall.Tables[0].Rows[0]["amtotime1"].ToString();
                            if (amform.IndexOf(":", 0) >= 0 && amto.IndexOf(":") >= 0)
                            {
                                if (System.DateTime.Now >= System.DateTime.Parse(System.DateTime.Now.ToShortDateString() + " " + amform + ":00"))
                                {
                                    if (System.DateTime.Now <= System.DateTime.Parse(System.DateTime.Now.ToShortDateString() + " " + amto + ":00"))
                                    {
                                        inCallTime = 1;
                                    }
                                }
                            }
                            //下午设置时间
                            string pmform = dscall.Tables[0].Rows[0]["pmtime1"].ToString();
                            string pmto = dscall.Tables[0].Rows[0]["pmtotime1"].ToString();
                            if (pmform.IndexOf(":", 0) >= 0 && pmto.IndexOf(":", 0) >= 0)
                            {
                                if (System.DateTime.Now >= System.DateTime.Parse(System.DateTime.Now.ToShortDateString() + " " + pmform + ":00"))
                                {
                                    if (System.DateTime.Now <= System.DateTime.Parse(System.DateTime.Now.ToShortDateString() + " " + pmto + ":00"))
                                    {
                                        inCallTime = 1;
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    //节假日设置判断
                    if (dscall.Tables[0].Rows[0]["holidayfrom"].ToString().Length > 0 && dscall.Tables[0].Rows[0]["holidayto"].ToString().Length > 0)
                    {
                        // A holiday overrides every window. holidayto is parsed with
                        // DateTime.Parse, so a value with no time part means midnight at the start
                        // of that day, and that day's later hours fall outside the range.
                        if (System.DateTime.Now >= System.DateTime.Parse(dscall.Tables[0].Rows[0]["holidayfrom"].ToString()) && System.DateTime.Now <= System.DateTime.Parse(dscall.Tables[0].Rows[0]["holidayto"].ToString()))
                        {
                            inCallTime = 0;
                        }
                    }
                }
                // The panel is built only when some window matched and no holiday applied.
                if (inCallTime == 0)
                {
                    skf1 = "";
                }
                else
                {
                    skf1 = "";
                    skf1 += "<div style=\\\"width:120px;height:40px; background:url(http://kf.vendor.example/gif/blue_btbg.gif) left bottom no-repeat;\\\"><div id=\\\"hz6d_bottom_logo\\\" style=\\\"line-height:40px;font-size:12px; text-indent:30px;font-family:arial; overflow:hidden; background:url(http://kf.vendor.example/gif/acc_t_logo.gif) 12px 13px no-repeat;color:#8EC7FF;\\\">RENROVEL&#23458;&#26381;&#31995;&#32479;</div></div>";
                    skf1 += "<div class=\\\"renrovel_ins\\\">";
                    skf1 += "<div class=\\\"ins_l\\\" id=\\\"ins_l\\\">";
                    // The hidden input framestyle passes the settings row's framestyle value to
                    // the page.
                    skf1 += "<div class=\\\"ins_mobile\\\">手机请直接输入：如1380***0000" + (dscall.Tables[0].Rows.Count > 0 ? "<input type=\\\"hidden\\\" id=\\\"framestyle\\\" value=\\\"" + dscall.Tables[0].Rows[0]["framestyle"].ToString() + "\\\">" : "") + "</div>";
                    skf1 += "<div class=\\\"ins_tel\\\">座机前加区号：如075500000000</div>";
                    skf1 += "<div class=\\\"ins_lxb\\\">输入您的电话号码，点击通话，稍后您将接到我们的电话，该通话对您<em>完全免费</em>，请放心接听！</div>";
                    skf1 += "<a class=\\\"ins_tig\\\" id=\\\"ins_tig\\\">╳</a>";
                    skf1 += "<div class=\\\"arr\\\"></div>";
                    skf1 += "</div>";
                    skf1 += "<div class=\\\"ins_r\\\" id=\\\"sins_r\\\">";
                    skf1 += "<ins class=\\\"ins_title\\\"></ins>";
                    // The visitor types the number into the input with id phonenumber; the button
                    // below calls pagecall().
                    skf1 += "<input id=\\\"phonenumber\\\" class=\\\"input_text\\\" type=\\\"text\\\" placeholder=\\\"请输入电话号码\\\" />";
                    skf1 += "<input class=\\\"ins_sub\\\" type=\\\"button\\\" value=\\\"\\\" onclick=\\\"pagecall();\\\">";
                    skf1 += "</div>";
                    skf1 += "</div>  <!-- 网页外呼结束 -->";
                  
                    
                }
            }
        }
        catch (Exception eee)
        {
            // skf1 keeps whatever it held when the exception occurred, which is empty if the
            // exception came before the panel was built.
            MyAccess.WriteLog("AOFAXKF1：", eee.Message, "Server");
        }
    }
}
}
