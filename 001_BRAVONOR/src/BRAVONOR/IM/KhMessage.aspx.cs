/*
 * Saves a message that a website visitor leaves, as one row in TBL_Message, and replies with a
 * single plain-text word. Request fields fill the public fields. If kfid is given, the agent's
 * logname is looked up in TBL_User; otherwise it is "0". Page, city, source URL, keyword and IP
 * come from the first matching entry in the shared visitor list AdminPage.wbvi. Phone, email and
 * message are then checked in that order: the name of the first empty one is written back and
 * nothing is stored. A stored message gives "yes"; any exception gives "no" and is logged.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Text;
using System.Data.Odbc;
using BRAVONOR.CN.Renrovel.Transfor;

namespace BRAVONOR.im
{
    public partial class KhMessage : System.Web.UI.Page
    {
        /// <summary>
        /// Company id taken from comid; stays 0 when the parameter is absent.
        /// </summary>
        public int enterid = 0;
        private DataSet lyds = null;
        public string MyUserName = "";//客户ID
        /// <summary>
        /// Never set from the request, so every stored row gets an empty Name.
        /// </summary>
        public string khname = "";//当前操作的客户姓名
        public string logname = "0";//当前操作的客服ID
        public string content = "";//发表的内容
        public string email = "";//自己的email
        public string mailto = "";//自己的QQ
        public string msn = "";//自己的msn
        public string company = "";//自己的公司
        public string tel = "";//自己的电话
        public string ly_mode = "";//留言方式
        public string ly_object = "";//留言对象
        public string Webpage = "";//客户浏览网站页面
        public string VistorCity = "";//客户当前城市
        public string Srcurl = "";//客户来源地址
        public string Keyword = "";//客户关键词
        public string ip = "";//客户IP地址
        StringBuilder strXml = new StringBuilder();
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Request["comid"] != null)
                {
                    // A non-numeric comid throws here and the page answers "no".
                    enterid = Convert.ToInt32(Request["comid"]);
                }
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();
                }
                // The literal text "null" is treated the same as a missing kfid.
                if (Request["kfid"] != null && Request["kfid"] != "null")
                {
                    // If no user has this id, Rows[0] throws, the catch answers "no", and the
                    // message is not saved.
                    logname = MyEnum.DBDB.ExecuteQuery(System.Data.CommandType.Text, "select logname from TBL_User where id=?", new OdbcParameter[] { new OdbcParameter("@id", Request["kfid"].ToString()) }).Tables[0].Rows[0]["logname"].ToString();
                }
                else
                {
                    logname = "0";
                }
                if (Request["message"] != null)
                {
                    content = Request["message"].ToString();
                }
                if (Request["email"] != null)
                {
                    email = Request["email"].ToString();
                }
                if (Request["qq"] != null)
                {
                    mailto = Request["qq"].ToString();
                }
                if (Request["msn"] != null)
                {
                    msn = Request["msn"].ToString();
                }
                if (Request["company"] != null)
                {
                    company = Request["company"].ToString();
                }
                if (Request["tel"] != null)
                {
                    tel = Request["tel"].ToString();
                }
                if (Request["ly_mode"] != null)
                {
                    ly_mode = Request["ly_mode"].ToString();
                }
                if (Request["ly_object"] != null)
                {
                    ly_object = Request["ly_object"].ToString();
                }
                // Only the first match is used below; with no match, the five tracking fields stay
                // empty strings.
                List<web_vistor> webvis = AdminPage.wbvi.FindAll(delegate(web_vistor a) { return a.Vistorid2 == MyUserName && a.EnterID == enterid; });
                if (webvis.Count > 0)
                {
                    Webpage = webvis[0].Webpage;
                    VistorCity = webvis[0].VistorCity;
                    Srcurl = webvis[0].Srcurl;
                    Keyword = webvis[0].Keyword;
                    ip = webvis[0].IP;
                }
                // Only the first missing field is reported; for example, with both tel and email
                // empty the reply is "tel".
                if (tel == "")
                {
                    Response.Write("tel");
                }
                else if (email == "")
                {
                    Response.Write("email");
                }
                else if (content == "")
                {
                    Response.Write("content");
                }
                else
                {
                    // ODBC binds the question marks by position and ignores the parameter names,
                    // so the 17 parameters must stay in column order. Subject, Time and logdate
                    // are filled in the SQL itself, which is why 20 columns take only 17
                    // parameters. The ?? "" guards cover visitor fields that may be null.
                    MyEnum.DBDB.ExecuteNonQuery(System.Data.CommandType.Text, "insert into TBL_Message(Enterid,Vistorid,Name,Email,Subject,Content,QQ,MSN,Company,Phone,Srcurl,Keyword,Userid,Time,Webpage,IP,VistorCity,ReplyMode,LyObject,logdate) values(?,?,?,?,'',?,?,?,?,?,?,?,?,UNIX_TIMESTAMP(),?,?,?,?,?,now())",
                        new OdbcParameter[] {
                            new OdbcParameter("@enterid", enterid),
                            new OdbcParameter("@vistorid", MyUserName),
                            new OdbcParameter("@name", khname),
                            new OdbcParameter("@email", email),
                            new OdbcParameter("@content", content),
                            new OdbcParameter("@qq", mailto),
                            new OdbcParameter("@msn", msn),
                            new OdbcParameter("@company", company),
                            new OdbcParameter("@phone", tel),
                            new OdbcParameter("@srcurl", Srcurl ?? ""),
                            new OdbcParameter("@keyword", Keyword ?? ""),
                            new OdbcParameter("@userid", logname),
                            new OdbcParameter("@webpage", Webpage ?? ""),
                            new OdbcParameter("@ip", ip ?? ""),
                            new OdbcParameter("@vistorcity", VistorCity ?? ""),
                            new OdbcParameter("@replymode", ly_mode),
                            new OdbcParameter("@lyobject", ly_object)
                        });
                    // The caller reads exactly "yes", "no", or the name of a missing field.
                    Response.Write("yes");
                }
            }
            catch (Exception er)
            {
                // This also covers a failed insert, so "no" means nothing was stored.
                Response.Write("no");
                MyAccess.writeLogo("chat：", er.Message);
            }
        }
    }
}
