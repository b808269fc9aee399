/*
 * Receives an uploaded voice recording, stores it as an .amr file under a per-day folder, asks a
 * separate conversion service to handle it, and records a chat message that points to an mp3 URL.
 * The sender named by logname is looked up in tbl_user to get its EnterID. AmrToMp3 posts the
 * folder and file name to the service on port 8090, and its reply is only logged. When the sender
 * exists, a row is inserted into tbl_enterchatlist and the reply is "ok" or "no"; when it does
 * not, nothing is written back. Exceptions are logged through MyAccess.writeLogo and not rethrown.
 */
using System;
using System.Web;
using System.Web.Services;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Net;
using System.Globalization;

namespace BRAVONOR.handle
{
    /// <summary>
    /// Summary description for voice
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class voice : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            try
            {
                if (context.Request.Files.Count <= 0)
                {
                    context.Response.Write("file not exist");
                    context.Response.End();
                }

                HttpPostedFile file = context.Request.Files[0];
                string fileNameTmp = HttpContext.Current.Server.UrlDecode(HttpUtility.UrlEncode(file.FileName, System.Text.Encoding.UTF8)); // 源文件名称
                string fileType = "amr"; // 语音消息以amr格式保存, 由转换服务生成mp3
                string logname = HttpContext.Current.Server.UrlDecode(context.Request["logname"].ToString());
                string logname1 = HttpContext.Current.Server.UrlDecode(context.Request["logname1"].ToString());
                string time = HttpContext.Current.Server.UrlDecode(context.Request["time"].ToString());
                double voiceTime;
                // VoiceTime is later inserted unquoted into SQL, so a value that does not parse as
                // an invariant float becomes "0". For example, "3.5" is kept, while "3,5" fails
                // because NumberStyles.Float does not allow thousands separators.
                if (!double.TryParse(time, NumberStyles.Float, CultureInfo.InvariantCulture, out voiceTime))
                {
                    time = "0";
                }
                string fileName;
                string filePath;
                // The "yyyyMMdd" pattern gives one folder per calendar day.
                string webFolderName = DateTime.Now.ToString("yyyyMMdd");// 日期做为文件夹限制子文件数量
                string webPath = "/upfiles/" + webFolderName + "/";
                string serverPath = HttpContext.Current.Server.MapPath(webPath);// 服务器保存目录(绝对)
                if (!Directory.Exists(serverPath))
                {
                    Directory.CreateDirectory(serverPath);
                }
                // The name comes from the time of day down to ten-thousandths of a second; for
                // example, 14:03:07.1234 gives "1403071234.amr".
                fileName = DateTime.Now.ToString("HHmmssffff") + "." + fileType; // 存放文件名(确保不重名)
                filePath = Path.Combine(serverPath, fileName);

                file.SaveAs(filePath);
                // Doubling single quotes keeps logname inside the SQL string literal.
                string sql = "select * from tbl_user where logname='" + logname.Replace("'", "''") + "'";
                DataSet ds = CommonMethod.ExecuteDataSet(sql);
                string Host = context.Request.Url.Host;

                // The name without its extension, such as "1403071234", is sent both in the URL
                // query and as the form-encoded POST body. The message row is inserted whether or
                // not this call returns anything.
                string ret = AmrToMp3(webFolderName, fileName, "http://" + Host + ":8090/VoiceContent/voice?foldername=" + webFolderName + "&voicename=" + fileName.Split(new char[] { '.' })[0], "foldername=" + webFolderName + "&voicename=" + fileName.Split(new char[] { '.' })[0]);
                //写日志
                MyAccess.writeLogo("上传结果:", ret);
                string content;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    string EnterID = ds.Tables[0].Rows[0]["EnterID"].ToString();
                    // The name is all digits, so Replace("amr", "mp3") only changes the extension,
                    // turning "1403071234.amr" into "1403071234.mp3". The URL uses port 8081 and
                    // is wrapped in [VOC]...[/VOC] markers.
                    content = "[VOC]http://" + Host + ":8081/upfiles/" + webFolderName + "/" + fileName.Replace("amr", "mp3") + "[/VOC]";
                    // Type 0 and MsgType 2 are fixed. Chattime holds the full current date-time
                    // string and LogDate holds only the short date, both formatted in the server
                    // culture. time goes in unquoted, which is why it was forced to a number
                    // above.
                    sql = "insert into  tbl_enterchatlist(EnterID,Type,MsgType,Userid,Userid1,Content,Fontcss,Chattime,LogDate,VoiceTime)values(" + EnterID + ",0,2,'" + logname.Replace("'", "''") + "','" + logname1.Replace("'", "''") + "','" + content + "','" + MyCode.gb2312_iso8859("宋体|14|#0000FF") + "','" + DateTime.Now.ToString() + "','" + DateTime.Now.ToShortDateString() + "'," + time + ");";
                    if (CommonMethod.EexcuteSql(sql) > 0)
                    {
                        // "ok" is written only when the insert reports a positive row count.
                        context.Response.Write("ok");
                    }
                    else
                    {
                        context.Response.Write("no");
                    }
                }
                // The DataSet is released only after the optional insert, on the success path.
                ds.Dispose();
            }
            catch (Exception ex)
            {
                MyAccess.writeLogo("Android语音消息接口发生异常:", ex.Message.ToString());
            }
        }
        /// <summary>
        /// Sends para as a form-encoded POST to url and returns the response body as text.
        /// foldername and filename are not read here. Any failure, including a connection error,
        /// returns an empty string.
        /// </summary>
        public string AmrToMp3(string foldername, string filename, string url, string para)
        {
            string ret = "";
            try
            {


                //创建一个新的WebHttpRequest对象。

                HttpWebRequest myWebHttpRequest = WebRequest.Create(url) as HttpWebRequest;
                myWebHttpRequest.Method = "POST";
                
                myWebHttpRequest.ContentType = "application/x-www-form-urlencoded";
                // StreamWriter writes UTF-8 without a byte-order mark by default, so this UTF-8
                // byte count matches the bytes actually sent.
                myWebHttpRequest.ContentLength = (long)Encoding.UTF8.GetByteCount(para);

                using (StreamWriter stOut = new StreamWriter(myWebHttpRequest.GetRequestStream()))
                {
                    stOut.Write(para);
                }

                // GetResponse throws a WebException for error status codes, so those cases also
                // end in the empty-string result.
                HttpWebResponse myHttpWebResponse = myWebHttpRequest.GetResponse() as HttpWebResponse;
                //获取返回数据。
                string sWebResponse = "";
                using (Stream responseStream = myHttpWebResponse.GetResponseStream())
                {
                    using (StreamReader myStreamReader = new StreamReader(responseStream))
                    {
                        sWebResponse = myStreamReader.ReadToEnd();
                    }
                }
                ret = sWebResponse;

            }
            catch (Exception)
            {

            }
            return ret;
        }//AmrToMp3

        /// <summary>
        /// False means each request gets its own handler instance.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
