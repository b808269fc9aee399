/*
 * Saves a message left by a visitor. It reads company, visitor, contact and message fields from
 * the request and maps the kfid staff id to a login name through TBL_User. It copies page, city,
 * source URL, keyword and IP from the visitor's in-memory record, then inserts one row into
 * TBL_Message. The response is a short status word: tel, email or content names the first required
 * field that is empty, yes means the row was inserted, and no means an exception was logged.
 */
using DBUtility;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using BRAVONOR;

namespace BRAVONOR.im
{
    /// <summary>
    /// KhMessage 的摘要说明
    /// </summary>
    public class KhMessage : System.Web.UI.Page
    {
        public int enterid = 0;

        public string MyUserName = "";
        public string khname = "";
        /// <summary>
        /// 0 stands for no resolved staff member. It is kept when kfid is missing, is the text
        /// null, is not a positive integer, or has no TBL_User row.
        /// </summary>
        public string logname = "0";
        public string content = "";
        public string email = "";//邮箱
        /// <summary>
        /// Holds the qq request field and is written to the QQ column.
        /// </summary>
        public string mailto = "";//QQ
        public string msn = "";//MSN
        public string company = "";//公司
        public string tel = "";//电话
        public string ly_mode = "";//回复方式
        public string ly_object = "";//留言对象
        //访客信息
        public string Webpage = "";//当前所在网页
        public string VistorCity = "";//地区
        public string Srcurl = "";//来路
        public string Keyword = "";//关键词
        public string ip = "";//IP地址
       
        System.Text.StringBuilder strXml = new System.Text.StringBuilder();

        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                //接收参数
                if (Request["comid"] != null)
                {
                    // A non-numeric comid throws here, which leads to the catch and a no response.
                    enterid = Convert.ToInt32(Request["comid"]);
                }
                if (Request["khid"] != null)
                {
                    MyUserName = Request["khid"].ToString();
                }
                if (Request["kfid"] != null && Request["kfid"] != "null")
                {
                    int logid = 0;
                    // TryParse together with the > 0 check means no query runs for values such as
                    // 0, -3 or abc.
                    if (int.TryParse(Request["kfid"].ToString(), out logid) && logid > 0)
                    {
                        // The id is passed as an Int32 parameter. If no row comes back, logname
                        // stays at its initial value of 0.
                        DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select logname from TBL_User where id=@id", new MySqlParameter("@id", MySqlDbType.Int32) { Value = logid });
                        if (ds != null && ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            logname = (ds.Tables[0].Rows[0]["logname"]).ToString();
                        }
                    }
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
                //访客信息
                List<web_vistor> visitRecord = AdminPage.wbvi.FindAll(p => p.Vistorid2 == MyUserName && p.EnterID == enterid);
                if (visitRecord.Count > 0)
                {
                    Webpage = visitRecord[0].Webpage;
                    VistorCity = visitRecord[0].VistorCity;
                    Srcurl = visitRecord[0].Srcurl;
                    Keyword = visitRecord[0].Keyword;                  
                    ip = visitRecord[0].IP;
                }
                // Checks run in the order tel, email, content, so a request missing both tel and
                // email gets tel. Each check returns before any insert.
                if (tel == "")
                {
                    Response.Write("tel");
                    return;
                }
                else if (email == "")
                {
                    Response.Write("email");
                    return;
                }
                else if (content == "")
                {
                    Response.Write("content");
                    return;
                }else
                {
                    // An empty or non-numeric ly_mode or ly_object gives 0, because TryParse sets
                    // its out value to 0 on failure.
                    int replyMode = 0;
                    int.TryParse(ly_mode, out replyMode);
                    int lyObject = 0;
                    int.TryParse(ly_object, out lyObject);
                    // Subject is always an empty literal, and the database clock supplies Time and
                    // logdate through UNIX_TIMESTAMP() and now().
                    string sql = "insert into TBL_Message(Enterid,Vistorid,Name,Email,Subject,Content,QQ,MSN,Company,Phone,Srcurl,Keyword,Userid,Time,Webpage,IP,VistorCity,ReplyMode,LyObject,logdate) "
                        + "values(@Enterid,@Vistorid,@Name,@Email,'',@Content,@QQ,@MSN,@Company,@Phone,@Srcurl,@Keyword,@Userid,UNIX_TIMESTAMP(),@Webpage,@IP,@VistorCity,@ReplyMode,@LyObject,now())";
                    // The ?? fallbacks matter only for values copied from the visitor record,
                    // which can be null. The request-derived fields are already non-null at this
                    // point.
                    MySqlParameter[] parameters = new MySqlParameter[]{           
                        new MySqlParameter("@Enterid", MySqlDbType.Int32){Value=enterid },
                        new MySqlParameter("@Vistorid", MySqlDbType.VarChar){Value=MyUserName ?? "" },
                       new MySqlParameter("@Name", MySqlDbType.VarChar){Value=khname ?? "" },
                        new MySqlParameter("@Email", MySqlDbType.VarChar){Value=email ?? "" },
                        new MySqlParameter("@Content", MySqlDbType.Text) {Value=content ?? "" },

                        new MySqlParameter("@QQ", MySqlDbType.VarChar) {Value=mailto ?? "" },
                        new MySqlParameter("@MSN", MySqlDbType.VarChar) {Value=msn ?? "" },
                        new MySqlParameter("@Company", MySqlDbType.VarChar) {Value=company ?? "" },
                        new MySqlParameter("@Phone", MySqlDbType.VarChar) {Value=tel ?? "" },
                        new MySqlParameter("@Srcurl", MySqlDbType.Text){Value=Srcurl ?? "" },
                        new MySqlParameter("@Keyword", MySqlDbType.VarChar){Value=Keyword ?? "" },
                        new MySqlParameter("@Userid", MySqlDbType.VarChar){Value=logname ?? "0" },
                        new MySqlParameter("@Webpage", MySqlDbType.Text){Value=Webpage ?? "" },
                        new MySqlParameter("@IP", MySqlDbType.VarChar){Value=ip ?? "" },
                        new MySqlParameter("@VistorCity", MySqlDbType.VarChar){Value=VistorCity ?? "" },
                        new MySqlParameter("@ReplyMode", MySqlDbType.Int32){Value=replyMode },
                        new MySqlParameter("@LyObject", MySqlDbType.Int32){Value=lyObject }
                    };
                    // If the insert throws, the catch writes no instead of yes.
                    MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, parameters);
                    Response.Write("yes");
                    return;
                }

               
            }
            catch (Exception Ex)
            {
                Response.Write("no");
                MyAccess.WriteLog("chat：", Ex.Message, "Server", null);
            }
        }
    }
}
