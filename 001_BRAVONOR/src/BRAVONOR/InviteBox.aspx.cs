/*
 * Builds invitation-box markup for an enterprise and, as a separate step, updates a visitor's
 * state. From the login name in arg, it finds the enterprise and maps the enterprise's title image
 * to a theme code. It then reads the configured style and title and notes whether any agent is
 * online. Next it fills ivtstr with one of several fixed HTML layouts, chosen by the style file
 * name. Results are left in the public fields hostaddr, imgaddr, allline and ivtstr. When u is
 * given together with s equal to "3", the visitor's entry in AdminPage.wbvi is set to State 3 and
 * Type 0.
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
using System.Xml.Linq;
using System.Collections.Generic;

namespace BRAVONOR
{
    public class InviteBox : System.Web.UI.Page
    {
        /// <summary>
        /// Stays 0 when arg is missing or no login matches, because the failed lookup aborts the
        /// rest of the try block.
        /// </summary>
        public int enterid = 0;
        /// <summary>
        /// Theme code derived from the enterprise's title image: "0" to "3" for the four known
        /// image names, the raw image name for any other value, and "0" when arg is absent or the
        /// lookup fails first.
        /// </summary>
        public string imgaddr = "0";
        /// <summary>
        /// Raw arg value from the request; when it is null, no lookups run and the default layout
        /// and title are used.
        /// </summary>
        private Object myarg = null;
        /// <summary>
        /// Style file name read from TBL_Invitebox; it stays empty when no row exists, and an empty
        /// value falls through to the default layout.
        /// </summary>
        public string stylesrc = "";
        /// <summary>
        /// Holds the SQL text for the two TBL_Invitebox queries, one after the other.
        /// </summary>
        public string sqlstr = "";
        /// <summary>
        /// The finished invitation markup. Because the source strings use \\\" and \\' escapes, the
        /// output contains the two-character sequences \" and \' wherever those appear.
        /// </summary>
        public string ivtstr = "";
        /// <summary>
        /// Login name taken from arg, cut at the first comma.
        /// </summary>
        public string arg = "";
        /// <summary>
        /// Base URL that always ends in a slash, built at the start of Page_Load from the request
        /// host, port and path.
        /// </summary>
        public string hostaddr = "";
        /// <summary>
        /// Set to 1 when at least one agent of the enterprise has state 1; otherwise it stays 0.
        /// </summary>
        public int allline = 0;
        DataSet ds = null;

        /// <summary>
        /// The steps run in a fixed order: base address first, then the enterprise lookup and
        /// settings, then the layout choice, and last the separate u/s state update, which runs
        /// even when arg is missing.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // One fixed host name gets a fixed base address with no port; every other host is
            // built from the request's host and port.
            if (Request.Url.Host == "www.renrovel.example")
            {
                // Base address for the fixed host, with no port in it.
                hostaddr = "http://www.renrovel.example/";
            }
            else
            {
                // The page is treated as sitting at the site root when the path starts with
                // "/Invit" and its first segment is the page itself, e.g. /InviteBox.aspx.
                if (Request.Url.AbsolutePath.Substring(0, 6) == "/Invit" && Request.Url.AbsolutePath.Split('/')[1] == "InviteBox.aspx")
                {
                    // Root case: host plus explicit port, e.g. host:8080/; the port is included
                    // even when it is the default 80.
                    hostaddr = "http://" + Request.Url.Host + ":" + Request.Url.Port + "/";
                }
                else
                {
                    // Otherwise the first path segment is kept as an application folder, e.g.
                    // /chat/InviteBox.aspx gives host:port/chat/.
                    hostaddr = "http://" + Request.Url.Host + ":" + Request.Url.Port + "/" + Request.Url.AbsolutePath.Split('/')[1] + "/";
                }
            }

            myarg = Request["arg"];
            // Default title, used when arg is missing or when no TBL_Invitebox title is found; it
            // is inserted as it stands, while a stored title is URL-encoded first.
            string title=  @"示例客服网 邀请";
            if (myarg != null)
            {
                try
                {
                    arg = myarg.ToString();
                    // Only the part before the first comma is the login name, e.g. "sales01,abc"
                    // gives "sales01"; a value without a comma is used whole.
                    if (arg.Split(',').Length > 1)
                    {
                        arg = arg.Split(',')[0];
                    }
                    // The login match is case-insensitive because both sides are lowercased. If no
                    // user matches, Rows[0] throws, which skips every remaining setting in this
                    // try block.
                    enterid = Convert.ToInt32(MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select EnterID,state from tbl_user where LOWER(logname)=?", new OdbcParameter("@logname", arg.ToLower())).Tables[0].Rows[0]["EnterID"]);
                    #region 邀请框 title --MY INFO--

                    // Reads titleimage from the enterprise's tbl_vistorui row; a missing row
                    // throws here as well.
                    imgaddr = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select titleimage from tbl_vistorui where enterid=" + enterid).Tables[0].Rows[0]["titleimage"].ToString();
                    // IndexOf(...) == 0 tests whether the name starts with the given file name.
                    // "img_11.gif" does not start with "img_1.gif", so the order of these tests
                    // does not change the result. A name matching none of the four is left in
                    // imgaddr as it is.
                    if (imgaddr.IndexOf("img_1.gif") == 0)
                    {
                        // These four codes are the same ones client_Chat turns into a colour and
                        // an image folder.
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
                    #endregion
                    // The style query is prepared here but runs only after GetCount confirms a
                    // TBL_Invitebox row for this enterprise, so an enterprise without invitation
                    // settings keeps an empty style.
                    sqlstr = "select stylesrc from TBL_Invitebox where enterid = " + enterid;
                    if (MyEnum.DBDB.GetCount("TBL_Invitebox", "enterid = " + enterid) > 0)
                    {
                        stylesrc = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sqlstr).Tables[0].Rows[0]["stylesrc"].ToString();
                    }
                    // Any agent of the enterprise with state 1 sets allline; IM_Isonline requires
                    // this same state column to be 1 before a chat starts.
                    if (MyEnum.DBDB.GetCount("tbl_user", "enterid = " + enterid + " and state=1") > 0)
                    {
                        allline = 1;
                    }
                    #region 邀请title
                    // The title is read by a second query on the same table; if there is no row,
                    // the default title stays.
                    sqlstr = string.Format(@"select Title from TBL_Invitebox where enterid={0}", enterid.ToString());
                    DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sqlstr);
                    // The title is read only when the first table has at least one row; an empty
                    // result keeps the default title.
                    if (ds.Tables[0]!=null&&ds.Tables[0].Rows.Count>0)
                    {
                            // The stored text is converted with MyCode.iso8859_gb2312 first, so
                            // the URL encoding that follows works on the converted text.
                            title = MyCode.iso8859_gb2312(ds.Tables[0].Rows[0]["Title"].ToString());
                            // Server.UrlEncode writes spaces as + and non-ASCII bytes as %XX
                            // sequences, and this encoded text is what every layout below
                            // receives.
                            title = Server.UrlEncode(title);
                    }
                    // Disposes the local DataSet filled by the title query.
                    if (ds != null)
                        ds.Dispose();
                    #endregion
                }

                catch (Exception ee)
                {
                    // Any failure in the lookups is logged and Page_Load continues, so the layout
                    // is still built from whichever fields were set before the failure. For
                    // example, a failed login lookup leaves stylesrc empty and selects the default
                    // layout.
                    MyAccess.writeLogo("InviteBox：", ee.Message);
                }

                // The layout is chosen by an exact, case-sensitive match of stylesrc against fixed
                // screenshot file names; a name that matches none of them falls to the default at
                // the end.
                if (stylesrc == "sreenshot_ivt_crystal_blue_1.gif")
                {
                    // Crystal blue layout: a 400x178 bordered box. Its title bar holds the logo
                    // and the title, and its body holds the acc_content placeholder in
                    // hz6d_acc_content plus two 80x22 image buttons that call openwindow() and
                    // refusedwindow(). The markup is the same as the default layout's.
                    ivtstr = "<div style=\\\"width:400px; height:178px; border:1px solid #1f4a9c\\\">"
+ "	<div id=\\\"acc_title\\\" style=\\\"cursor:pointer; position:relative;text-align:left; width:398px;border-left:1px solid #fff;border-right:1px solid #fff;height:26px; line-height:26px; background:url(http://kf.renrovel.example/gif/acc_t_bg.gif) repeat-x;\\\">"
+ "		<div style=\\\"DISPLAY: inline;position:absolute; left:9px; top:5px;width:17px;height:17px;background:url(http://kf.renrovel.example/gif/acc_t_logo.gif) no-repeat;\\\" ></div>"
+ "		<span id=\\\"hz6d_acc_title\\\" style=\\\"font-size:12px; font-family:tahoma; color:#fff; line-height:26px; margin-left:30px;font-weight: bold;\\\">" + title + "</span>"
+ "	</div>"
+ "	<div style=\\\"float:left;clear:left; width:398px; height:150px; border:1px solid #fff; border-top:1px solid #1f4a9c;background:url(http://kf.renrovel.example/gif/acc_b_bg.gif) repeat-x; \\\">"
+ "		<div style=\\\"position:relative; width:100%; height:100%; background:url(http://kf.renrovel.example/gif/ivt_bg.gif) 11px 10px no-repeat;\\\">"
+ "\t\t\t\t\t\t<div style=\\\"position:absolute; top:35px; left:188px; line-height:20px; font-size:12px; font-weight:bold; font-family:tahoma; width:180px; height:60px; text-align:left;color:#1f4a9c;overflow:hidden;\\\"/><span id=\\\"hz6d_acc_content\\\">acc_content</span></div>"
+ "		  <div onclick=\\'openwindow();return false;\\' style=\\\"DISPLAY: inline;position:absolute; left:188px; top:95px;cursor:pointer;width:80px;height:22px;background:url(http://kf.renrovel.example/gif/ivt_but1_cn.gif) no-repeat;\\\" id=\\\"hz6d_ykt_invite_acc\\\"></div>"
+ "			<div onclick=\\\"refusedwindow();\\\" style=\\\"DISPLAY: inline;position:absolute; left:277px; top:95px;cursor:pointer;width:80px;height:22px;background:url(http://kf.renrovel.example/gif/ivt_but2_cn.gif) no-repeat;\\\" id=\\\"hz6d_ykt_invite_hid\\\" ></div>"
+ "		</div>"
+ "	</div></div>";
                }
                else if (stylesrc == "sreenshot_ivt_pink.gif")
                {
                    // Pink layout: the same structure and 400x178 size as the crystal blue box,
                    // with pink border and text colours and its own title, background and button
                    // images.
                    ivtstr = "<div style=\\\"width:400px; height:178px; border:1px solid #FF6699\\\">"
+ "	<div id=\\\"acc_title\\\" style=\\\"cursor:pointer; position:relative;text-align:left; width:398px;border-left:1px solid #fff;border-right:1px solid #fff;height:26px; line-height:26px; background:url(http://kf.renrovel.example/gif/pink/pink_t_bg.gif) repeat-x;\\\">"
+ "		<div style=\\\"DISPLAY: inline;position:absolute; left:9px; top:5px;width:18px;height:16px;background:url(http://kf.renrovel.example/gif/acc_t_logo.gif) no-repeat;\\\" ></div>"
+ "		<span id=\\\"hz6d_acc_title\\\" style=\\\"font-size:12px; font-family:tahoma; color:#fff; line-height:26px; margin-left:30px;font-weight: bold;\\\">" + title + "</span>"
+ "	</div>"
+ "	<div style=\\\"float:left;clear:left; width:398px; height:150px; border:1px solid #fff; border-top:1px solid #FF6699;background:url(http://kf.renrovel.example/gif/pink/pink_bg.gif) repeat-x; \\\">"
+ "		<div style=\\\"position:relative; width:100%; height:100%; background:url(http://kf.renrovel.example/gif/pink/pink_bg2.gif) 11px 10px no-repeat;\\\">"
+ "\t\t\t\t\t\t<div style=\\\"position:absolute; top:35px; left:188px; line-height:20px; font-size:12px; font-weight:bold; font-family:tahoma; width:180px; height:60px; text-align:left;color:#FF3366;overflow:hidden;\\\"/><span id=\\\"hz6d_acc_content\\\">acc_content</span></div>"
+ "		  <div onclick=\\'openwindow();return false;\\' style=\\\"DISPLAY: inline;position:absolute; left:188px; top:95px;cursor:pointer;width:80px;height:22px;background:url(http://kf.renrovel.example/gif/pink/pink_a1_cn.gif) no-repeat;\\\" id=\\\"hz6d_ykt_invite_acc\\\"></div>"
+ "			<div onclick=\\\"refusedwindow();\\\" style=\\\"DISPLAY: inline;position:absolute; left:277px; top:95px;cursor:pointer;width:80px;height:22px;background:url(http://kf.renrovel.example/gif/pink/pink_n1_cn.gif) no-repeat;\\\" id=\\\"hz6d_ykt_invite_hid\\\"></div>"

+ "  </div>"
+ "	</div></div>";
                }
                else if (stylesrc == "sreenshot_ivt_new2011_01.gif")
                {
                    // Layout 01: a 416x192 image-backed box whose parts are absolutely positioned.
                    // It has a fixed greeting line, the acc_content placeholder, an accept image
                    // and an accept label that both call openwindow(), and a refuse image, a
                    // refuse label and a close icon that all call refusedwindow().
                    ivtstr = "<div id='acc_title' style='position:relative;overflow:hidden;background-image: url(http://kf.renrovel.example/gif/201101/dialog_16.png);background-repeat: no-repeat;font-size: 12px;text-align:left;width: 416px;height: 192px;z-index: 0;border-style: none;font-family:宋体;'><div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/acc_t_logo.gif);background-repeat: no-repeat;font-size: 12px;width: 22px;height: 20px;left: 7px;top: 5px;z-index: 1;' id='ivtzdy_ykt_1'></div><div onclick=\\\"refusedwindow();\\\" style=\\\"overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201101/dialog_06.png);background-repeat: no-repeat;font-size: 12px;color: #000000;width: 23px;height: 23px;left: 379px;top: 5px;z-index: 2;font-family:宋体;cursor:pointer;\\\" id=\\\"hz6d_ykt_invite_hid\\\"></div><div id='hz6d_acc_title' style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #FFFFFF;width: 338px;height: 13px;left: 35px;top: 8px;z-index: 3;'>" + title + "</div><div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;width: 250px;height: 16px;left: 138px;top: 52px;z-index: 4;' id='ivtzdy_ykt_4'>欢迎您！来自广东省深圳市[电信]的朋友</div><div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #000000;text-align:left;font-weight: bold;width: 250px;height: 58px;left: 138px;top: 70px;z-index: 5;font-family:宋体;' id=\\\"hz6d_acc_content\\\">acc_content</div><div onclick=\\'openwindow();return false;\\' style=\\\"overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201101/dialog_05.png);background-repeat: no-repeat;font-size: 12px;color: #FFFFFF;font-weight: bold;width: 114px;height: 29px;left: 139px;top: 152px;z-index: 6;font-family:宋体;cursor:pointer;\\\" id=\\\"hz6d_ykt_invite_acc1\\\"></div><div onclick=\\'refusedwindow();\\' style=\\\"overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201101/dialog_07.png);background-repeat: no-repeat;font-size: 12px;color: #000000;width: 100px;height: 29px;left: 268px;top: 152px;z-index: 7;font-family:宋体;cursor:pointer;\\\" id=\\\"hz6d_ykt_invite_hid\\\"></div><div onclick=\\'openwindow();return false;\\' style=\\\"overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #FFFFFF;text-align:center;font-weight: bold;width: 55px;height: 16px;left: 183px;top: 159px;z-index: 8;font-family:宋体;cursor:pointer;\\\" id=\\\"hz6d_ykt_invite_acc\\\">点击咨询</div><div onclick=\\'refusedwindow();\\' style=\\\"overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #FFFFFF;text-align:center;font-weight: bold;width: 55px;height: 16px;left: 291px;top: 159px;z-index: 9;font-family:宋体;cursor:pointer;\\\" id=\\\"hz6d_ykt_invite_hid\\\">下次再说</div></div>";
                }
                else if (stylesrc == "sreenshot_ivt_new2011_02.gif")
                {
                    // Layout 02: 400x165, with the same set of parts as layout 01 at different
                    // sizes and offsets, 14px content text and 101x34 button images.
                    ivtstr = "<div id='acc_title' style='position:relative;overflow:hidden;background-image: url(http://kf.renrovel.example/gif/201102/dialog_17.png);background-repeat: no-repeat;font-size: 12px;text-align:left;width: 400px;height: 165px;z-index: 0;border-style: none;font-family:宋体;'>"
+ "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/acc_t_logo.gif);background-repeat: no-repeat;font-size: 12px;width: 22px;height: 20px;left: 7px;top: 7px;z-index: 1;' id='ivtzdy_ykt_1'></div>"
+ "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201102/dialog_15.png);background-repeat: no-repeat;font-size: 12px;color: #000000;width: 11px;height: 10px;left: 379px;top: 10px;z-index: 2;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'></div>"
+ "<div id='hz6d_acc_title' style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #FFFFFF;width: 338px;height: 13px;left: 35px;top: 9px;z-index: 4;'>" + title + "</div>"
+ "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;width: 246px;height: 16px;left: 138px;top: 48px;z-index: 4;' id='ivtzdy_ykt_4'>欢迎您！来自广东省深圳市[电信]的朋友</div>"
+ "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 14px;color: #000000;text-align:left;font-weight: bold;width: 250px;height: 45px;left: 138px;top: 70px;z-index: 5;font-family:宋体;' id=\\\"hz6d_acc_content\\\">acc_content</div>"
+ "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201102/dialog_01.png);background-repeat: no-repeat;font-size: 12px;color: #FFFFFF;font-weight: bold;width: 101px;height: 34px;left: 139px;top: 118px;z-index: 6;font-family:宋体;cursor:pointer;' onclick='openwindow();return false;' id='hz6d_ykt_invite_acc1'></div>"
+ "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201102/dialog_02.png);background-repeat: no-repeat;font-size: 12px;color: #000000;width: 101px;height: 34px;left: 258px;top: 118px;z-index: 7;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'></div>"
+ "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #FFFFFF;text-align:center;font-weight: bold;width: 55px;height: 16px;left: 165px;top: 128px;z-index: 8;font-family:宋体;cursor:pointer;' onclick='openwindow();return false;' id='hz6d_ykt_invite_acc'>点击咨询</div>"
+ "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #000000;text-align:center;font-weight: bold;width: 55px;height: 16px;left: 281px;top: 128px;z-index: 9;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'>下次再说</div>"
+ "</div>";
                }
                else if(stylesrc=="sreenshot_ivt_new2011_03.gif"){
// Layout 03: 420x166, with the greeting and content on the left and a single 104x79 accept image
// with its label on the right; the close icon is the only element that calls refusedwindow().
ivtstr="<div id='acc_title' style='position:relative;overflow:hidden;background-image: url(http://kf.renrovel.example/gif/201103/dialog_19.png);background-repeat: no-repeat;font-size: 12px;text-align:left;width: 420px;height: 166px;z-index: 0;border-style: none;font-family:宋体;'>"
+"<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/acc_t_logo.gif);background-repeat: no-repeat;font-size: 12px;width: 22px;height: 20px;left: 9px;top: 7px;z-index: 1;' id='ivtzdy_ykt_1'></div>"
+"<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201103/dialog_14.png);background-repeat: no-repeat;font-size: 12px;color: #000000;width: 18px;height: 18px;left: 387px;top: 8px;z-index: 2;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'></div>"
+"<div id='hz6d_acc_title' style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #FFFFFF;width: 338px;height: 13px;left: 38px;top: 9px;z-index: 3;border-style: none;font-family:宋体;'>" + title + "</div>"
+"<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;width: 248px;height: 16px;left: 38px;top: 52px;z-index: 4;border-style: none;font-family:宋体;' id='ivtzdy_ykt_4'>欢迎您！来自广东省深圳市[电信]的朋友</div>"
+"<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 14px;color: #000000;text-align:left;font-weight: bold;width: 248px;height: 75px;left: 38px;top: 72px;z-index: 5;border-style: none;font-family:宋体;' id=\\\"hz6d_acc_content\\\">acc_content</div>"
+"<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201103/dialog_04.png);background-repeat: no-repeat;font-size: 12px;color: #FFFFFF;font-weight: bold;width: 104px;height: 79px;left: 290px;top: 62px;z-index: 6;font-family:宋体;cursor:pointer;' onclick='openwindow();return false;' id='hz6d_ykt_invite_acc1'></div>"
+"<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12px;color: #0099FF;text-align:center;font-weight: bold;width: 55px;height: 16px;left: 315px;top: 115px;z-index: 7;font-family:宋体;cursor:pointer;' onclick='openwindow();return false;' id='hz6d_ykt_invite_acc'>点击咨询</div>"
+"</div>";
                }else if(stylesrc=="sreenshot_ivt_new2011_04.gif"){
                    // Layout 04: 400x165 with a white title, 101x35-sized accept and refuse images
                    // with centred labels, and the greeting line written last in the markup but
                    // placed at top 40px above the content.
                    ivtstr = "<div id='acc_title' style='position:relative;overflow:hidden;background-image: url(http://kf.renrovel.example/gif/201104/dialog_18.png);background-repeat: no-repeat;font-size: 12;width: 400px;height: 165px;z-index: 0;border-style: none;'>"
    + "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/acc_t_logo.gif);background-repeat: no-repeat;font-size: 12;color: #000000;text-align:left;width: 22px;height: 20px;left: 12px;top: 8px;z-index: 1;font-family:宋体;' id='ivtzdy_ykt_1'></div>"
    + "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201104/dialog_14.png);background-repeat: no-repeat;font-size: 12;color: #000000;width: 18px;height: 18px;left: 372px;top: 8px;z-index: 2;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'></div>"
    + "<div id='hz6d_acc_title' style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12;color: #FFFFFF;text-align:left;width: 325px;height: 14px;left: 40px;top: 8px;z-index: 3;font-family:宋体;'>" + title + "</div>"
    + "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12;color: #000000;text-align:left;width: 245px;height: 45px;left: 140px;top: 60px;z-index: 4;font-family:宋体;' id=\\\"hz6d_acc_content\\\">acc_content</div>"
    + "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201104/dialog_11.png);background-repeat: no-repeat;font-size: 12;color: #000000;text-align:left;width: 101px;height: 35px;left: 140px;top: 111px;z-index: 5;font-family:宋体;cursor:pointer;' onclick='openwindow();return false;' id='hz6d_ykt_invite_acc1'></div>"
    + "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201104/dialog_12.png);background-repeat: no-repeat;font-size: 12;color: #000000;text-align:left;width: 103px;height: 35px;left: 255px;top: 111px;z-index: 6;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'></div>"
    + "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 15;color: #FFFFFF;text-align:center;font-weight: bold;width: 100px;height: 20px;left: 140px;top: 121px;z-index: 7;font-family:宋体;cursor:pointer;' onclick='openwindow();return false;' id='hz6d_ykt_invite_acc'>点击咨询</div>"
    + "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 15;color: #666666;text-align:center;font-weight: bold;width: 100px;height: 20px;left: 255px;top: 121px;z-index: 8;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'>下次再说</div>"
    + "<div style='overflow: hidden;position:absolute;background-repeat: repeat;line-height:120%;font-size: 12;color: #000000;width: 245px;height: 14px;left: 140px;top: 40px;z-index: 9;font-family:宋体;' id='ivtzdy_ykt_9'>欢迎您！来自广东省深圳市[电信]的朋友</div>"
    + "</div>";
                }
                else if(stylesrc=="sreenshot_ivt_new2011_05.gif"){
                    // Layout 05: the same positions as layout 04, differing in its images, a black
                    // title and a white refuse label.
                    ivtstr = "<div id='acc_title' style='position:relative;overflow:hidden;background-image: url(http://kf.renrovel.example/gif/201105/dialog_21.png);background-repeat: no-repeat;font-size: 12;width: 400px;height: 165px;z-index: 0;border-style: none;'>"
    + "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/acc_t_logo.gif);background-repeat: no-repeat;font-size: 12;color: #000000;text-align:left;width: 22px;height: 20px;left: 12px;top: 8px;z-index: 1;font-family:宋体;' id='ivtzdy_ykt_1'></div>"
    + "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201105/dialog_14.png);background-repeat: no-repeat;font-size: 12;color: #000000;width: 18px;height: 18px;left: 372px;top: 8px;z-index: 2;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'></div>"
    + "<div id='hz6d_acc_title' style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12;color: #000000;text-align:left;width: 325px;height: 20px;left: 40px;top: 10px;z-index: 3;font-family:宋体;'>" + title + "</div>"
    + "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 12;color: #000000;text-align:left;width: 245px;height: 45px;left: 140px;top: 60px;z-index: 4;font-family:宋体;' id=\\\"hz6d_acc_content\\\">acc_content</div>"
    + "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201105/dialog_09.png);background-repeat: no-repeat;font-size: 12;color: #000000;text-align:left;width: 101px;height: 35px;left: 140px;top: 111px;z-index: 5;font-family:宋体;cursor:pointer;' onclick='openwindow();return false;' id='hz6d_ykt_invite_acc1'></div>"
    + "<div style='overflow: hidden;position:absolute;background-image: url(http://kf.renrovel.example/gif/201105/dialog_10.png);background-repeat: no-repeat;font-size: 12;color: #000000;text-align:left;width: 101px;height: 35px;left: 255px;top: 111px;z-index: 6;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'></div>"
    + "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 15;color: #FFFFFF;text-align:center;font-weight: bold;width: 100px;height: 20px;left: 140px;top: 121px;z-index: 7;font-family:宋体;cursor:pointer;' onclick='openwindow();return false;' id='hz6d_ykt_invite_acc'>点击咨询</div>"
    + "<div style='overflow: hidden;position:absolute;background-repeat: no-repeat;line-height:120%;font-size: 15;color: #FFFFFF;text-align:center;font-weight: bold;width: 100px;height: 20px;left: 255px;top: 121px;z-index: 8;font-family:宋体;cursor:pointer;' onclick='refusedwindow();' id='hz6d_ykt_invite_hid'>下次再说</div>"
    + "<div style='overflow: hidden;position:absolute;background-repeat: repeat;line-height:120%;font-size: 12;color: #000000;width: 245px;height: 14px;left: 140px;top: 40px;z-index: 9;font-family:宋体;' id='ivtzdy_ykt_9'>欢迎您！来自广东省深圳市[电信]的朋友</div>"
    + "</div>";
                }
                else
                {
                    // Fallback for an empty or unrecognised stylesrc, using the crystal blue
                    // markup.
                    ivtstr = "<div style=\\\"width:400px; height:178px; border:1px solid #1f4a9c\\\">"
+ "	<div id=\\\"acc_title\\\" style=\\\"cursor:pointer; position:relative;text-align:left; width:398px;border-left:1px solid #fff;border-right:1px solid #fff;height:26px; line-height:26px; background:url(http://kf.renrovel.example/gif/acc_t_bg.gif) repeat-x;\\\">"
+ "		<div style=\\\"DISPLAY: inline;position:absolute; left:9px; top:5px;width:17px;height:17px;background:url(http://kf.renrovel.example/gif/acc_t_logo.gif) no-repeat;\\\" ></div>"
+ "		<span id=\\\"hz6d_acc_title\\\" style=\\\"font-size:12px; font-family:tahoma; color:#fff; line-height:26px; margin-left:30px;font-weight: bold;\\\">" + title + "</span>"
+ "	</div>"
+ "	<div style=\\\"float:left;clear:left; width:398px; height:150px; border:1px solid #fff; border-top:1px solid #1f4a9c;background:url(http://kf.renrovel.example/gif/acc_b_bg.gif) repeat-x; \\\">"
+ "		<div style=\\\"position:relative; width:100%; height:100%; background:url(http://kf.renrovel.example/gif/ivt_bg.gif) 11px 10px no-repeat;\\\">"
+ "\t\t\t\t\t\t<div style=\\\"position:absolute; top:35px; left:188px; line-height:20px; font-size:12px; font-weight:bold; font-family:tahoma; width:180px; height:60px; text-align:left;color:#1f4a9c;overflow:hidden;\\\"/><span id=\\\"hz6d_acc_content\\\">acc_content</span></div>"
+ "		  <div onclick=\\'openwindow();return false;\\' style=\\\"DISPLAY: inline;position:absolute; left:188px; top:95px;cursor:pointer;width:80px;height:22px;background:url(http://kf.renrovel.example/gif/ivt_but1_cn.gif) no-repeat;\\\" id=\\\"hz6d_ykt_invite_acc\\\"></div>"
+ "			<div onclick=\\\"refusedwindow();\\\" style=\\\"DISPLAY: inline;position:absolute; left:277px; top:95px;cursor:pointer;width:80px;height:22px;background:url(http://kf.renrovel.example/gif/ivt_but2_cn.gif) no-repeat;\\\" id=\\\"hz6d_ykt_invite_hid\\\" ></div>"
+ "		</div>"
+ "	</div></div>";
                }
            }
            else
            {
                // Without arg no lookup runs, so the default layout gets the default title.
                ivtstr = "<div style=\\\"width:400px; height:178px; border:1px solid #1f4a9c\\\">"
+ "	<div id=\\\"acc_title\\\" style=\\\"cursor:pointer; position:relative;text-align:left; width:398px;border-left:1px solid #fff;border-right:1px solid #fff;height:26px; line-height:26px; background:url(http://kf.renrovel.example/gif/acc_t_bg.gif) repeat-x;\\\">"
+ "		<div style=\\\"DISPLAY: inline;position:absolute; left:9px; top:5px;width:17px;height:17px;background:url(http://kf.renrovel.example/gif/acc_t_logo.gif) no-repeat;\\\" ></div>"
+ "		<span id=\\\"hz6d_acc_title\\\" style=\\\"font-size:12px; font-family:tahoma; color:#fff; line-height:26px; margin-left:30px;font-weight: bold;\\\">" + title + "</span>"
+ "	</div>"
+ "	<div style=\\\"float:left;clear:left; width:398px; height:150px; border:1px solid #fff; border-top:1px solid #1f4a9c;background:url(http://kf.renrovel.example/gif/acc_b_bg.gif) repeat-x; \\\">"
+ "		<div style=\\\"position:relative; width:100%; height:100%; background:url(http://kf.renrovel.example/gif/ivt_bg.gif) 11px 10px no-repeat;\\\">"
+ "\t\t\t\t\t\t<div style=\\\"position:absolute; top:35px; left:188px; line-height:20px; font-size:12px; font-weight:bold; font-family:tahoma; width:180px; height:60px; text-align:left;color:#1f4a9c;overflow:hidden;\\\"/><span id=\\\"hz6d_acc_content\\\">acc_content</span></div>"
+ "		  <div onclick=\\'openwindow();return false;\\' style=\\\"DISPLAY: inline;position:absolute; left:188px; top:95px;cursor:pointer;width:80px;height:22px;background:url(http://kf.renrovel.example/gif/ivt_but1_cn.gif) no-repeat;\\\" id=\\\"hz6d_ykt_invite_acc\\\"></div>"
+ "			<div onclick=\\\"refusedwindow();\\\" style=\\\"DISPLAY: inline;position:absolute; left:277px; top:95px;cursor:pointer;width:80px;height:22px;background:url(http://kf.renrovel.example/gif/ivt_but2_cn.gif) no-repeat;\\\" id=\\\"hz6d_ykt_invite_hid\\\" ></div>"
+ "		</div>"
+ "	</div></div>";
            }
            // This state update does not depend on arg and runs on any request that carries both u
            // and s.
            Object visitorId = Request["u"];
            Object choice = Request["s"];
            // Both u and s must be present; either one alone does nothing.
            if (visitorId != null && choice != null)
            {
                try
                {
                    // The lookup and the update run while holding the wbvi lock, as the other
                    // pages that edit this list do.
                    lock (AdminPage.wbvi)
                    {
                        // No EnterID is compared, so this matches the visitor id under any
                        // enterprise, and only the first match is changed.
                        List<web_vistor> findreslut = AdminPage.wbvi.FindAll(delegate(web_vistor a) { return a.Vistorid2 == visitorId.ToString(); });
                        if (findreslut.Count > 0 )
                        {
                            // Only s equal to "3" changes anything; any other value leaves the
                            // entry untouched.
                            if (choice.ToString() == "3")
                            {
                                    // The entry gets State 3 and Type 0, and Remove then Add moves
                                    // it to the end of the shared list.
                                    AdminPage.wbvi.Remove(findreslut[0]);
                                    findreslut[0].State = 3;
                                    findreslut[0].Type = 0;
                                    AdminPage.wbvi.Add(findreslut[0]);
                            }
                        }
                    }
                }
                catch (Exception ee)
                {
                    // A separate log tag distinguishes failures here from those in the lookups
                    // above.
                    MyAccess.writeLogo("InviteBox1：", ee.Message);
                }
            }
        }
    }
}
