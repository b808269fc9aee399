/*
 * Takes a pushed message sent as a JSON POST body and stores it as one row in tbl_weibochatlist.
 * It looks up the sender's display name and login in tbl_weibo_friend and takes the receiver's
 * nickname from the first row of tbl_enterpriseu. If the sender has no login, it falls back to the
 * first active user in tbl_onduty. Requests that are not POST do nothing. Any exception is caught
 * and only its message is logged; nothing is written to the response.
 */
#region
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
#endregion
namespace BRAVONOR
{
    public partial class weibomsg : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Request.HttpMethod.ToUpper() == "POST")//为保险起见获取Http Post方式提交过来的数据  
                {
                    using (System.IO.Stream stream = Request.InputStream)
                    {
                        // The buffer is sized from the stream length, and the whole body is read
                        // in one call and decoded as UTF-8.
                        byte[] postBytes = new byte[stream.Length];
                        stream.Read(postBytes, 0, (int)stream.Length);
                        string postString = Encoding.UTF8.GetString(postBytes);

                        // Any of these six keys missing from the body makes the indexer return
                        // null, and the ToString call then throws into the catch below.
                        Newtonsoft.Json.Linq.JObject msg = Newtonsoft.Json.Linq.JObject.Parse(postString);
                        string msgType = msg["type"].ToString();
                        string receiver_id = msg["receiver_id"].ToString();
                        string sender_id = msg["sender_id"].ToString();
                        string create_time = msg["created_at"].ToString();
                        string text = msg["text"].ToString();
                        string data = msg["data"].ToString();

                        string sender_name = "";
                        string receiver_name = "";
                        string enterid = System.Configuration.ConfigurationSettings.AppSettings["enterid"].ToString();

                        string sender_logname = "";
                        string sql = "";

                        System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
                        // The expected text is an abbreviated weekday and month name, the day,
                        // 24-hour time, a UTC offset such as +0800 and a four-digit year.
                        string createdAtFormat = "ddd MMM dd HH:mm:ss zzz yyyy";
                        // After parsing, the time is converted to the server's local time and
                        // re-formatted with its current culture; that text is what gets stored as
                        // logdate.
                        create_time = DateTime.ParseExact(create_time, createdAtFormat, invariantCulture).ToString();


                        // Doubling single quotes keeps a value inside its SQL string literal; for
                        // example, a'b becomes a''b.
                        sql = string.Format("select * from tbl_weibo_friend where idstr='{0}' ", sender_id.Replace("'", "''"));
                        System.Data.DataSet ds = CommonMethod.ExecuteDataSet(sql);
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            // Only the first matching friend row is used.
                            sender_name = ds.Tables[0].Rows[0]["screen_name"].ToString();
                            sender_logname = ds.Tables[0].Rows[0]["logname"].ToString();
                        }
                        ds.Dispose();
                        // There is no real filter here, so the nickname comes from whichever row
                        // the query returns first.
                        sql = "select SinaNickName from tbl_enterpriseu where 1=1 ";
                        System.Data.DataSet ds2 = CommonMethod.ExecuteDataSet(sql);
                        if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                        {
                            receiver_name = MyCode.iso8859_gb2312(ds2.Tables[0].Rows[0]["SinaNickName"].ToString());
                        }
                        ds2.Dispose();

                        if (sender_logname.Length <= 0)
                        {
                            // The fallback login is the active on-duty user with the lowest id.
                            sql = "select * from tbl_onduty where IsActive=1 order by id asc";

                            System.Data.DataSet ds3 = CommonMethod.ExecuteDataSet(sql);
                            if (ds3 != null && ds3.Tables.Count > 0 && ds3.Tables[0].Rows.Count > 0)
                            {
                                sender_logname = ds3.Tables[0].Rows[0]["Userid"].ToString();
                            }
                            ds3.Dispose();
                        }


                        // EnterID comes from the enterid app setting and is inserted without
                        // quotes, so it must be numeric. contentdetail is always empty, and
                        // fontcss is a fixed font|size|colour string.
                        sql = string.Format("insert into tbl_weibochatlist(EnterID,msgtype,receiver_id,receiver_name,sender_id,sender_name,content,contentdetail,logname,logdate,fontcss)values({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')", enterid, msgType.Replace("'", "''"), receiver_id.Replace("'", "''"), receiver_name.Replace("'", "''"), sender_id.Replace("'", "''"), sender_name.Replace("'", "''"), text.Replace("'", "''"), "", sender_logname.Replace("'", "''"), create_time, "宋体|14|#0000FF");
                        CommonMethod.EexcuteSql(sql);




                    }
                     
                }
              
            }
            catch (Exception ex)
            {
             
                // Only the exception message is logged, not its stack trace.
                MyAccess.writeLogo("微博推送消息发生异常：", ex.Message); //保存异常信息到系统日志
            }


        }
    }
}
