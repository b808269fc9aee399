using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml;
using BRAVONOR;
using BRAVONOR.HttpUtils;
using DBUtility;
using entity;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using SuperSocket.ClientEngine;

namespace BRAVONOR.Common
{
    /// <summary>
    /// 公共类 集合
    /// </summary>
    public class Com
    {
        public static DataTable GroupUserdt = new DataTable();
        public static DataTable pushpopdt = new DataTable();
        public static DataTable appincallpushpopdt = new DataTable();
        public static DataTable appoutcallpushpopdt = new DataTable();

        // 聊天图片缩略图尺寸（供 GetPicScaleFit 可选调用）
        public const int ChatImageThumbMaxWidth = 400;
        public const int ChatImageThumbMaxHeight = 740;

        // 获取本机IP
        public static string GetAddressIP()
        {
            string AddressIP = string.Empty;
            foreach (IPAddress _IPAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (_IPAddress.AddressFamily.ToString() == "InterNetwork")
                {
                    AddressIP = _IPAddress.ToString();
                }
            }
            return AddressIP;
        } // GetAddressIP()

        /// <summary>
        /// 获取CUP身份序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCupID()
        {
            try
            {
                //大家都知道我们的机器码也就是CUP和硬盘的ID组合成的，
                //这里只考虑CPUID和硬盘的ID有很多人的CUPID是不变化的
                string CpuID = string.Empty;

                ManagementClass mc = new ManagementClass("Win32_Processor");

                foreach (ManagementObject mo in mc.GetInstances())
                {
                    CpuID = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }

                return CpuID;
            }
            catch (Exception ex)
            {
                throw new Exception("GetCupID 出错，出错信息为：" + ex.Message.ToString());
            }
        } // GetCupID()

        /// <summary>
        /// 进入座席状态流水
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static int OperSeatsstateFlowing(SeatsstateFlowing entity)
        {
            int result = 0;
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append(" insert into tbl_seatsstateflowing(Enterid,Account,UserName,Extension,LoginState,AutomaticManualType,LoginStateType,SeatsModel,SeatsState,Remark) ");
                strSql.Append("select @Enterid,@Account,@UserName,@Extension,@LoginState,@AutomaticManualType,@LoginStateType,@SeatsModel,@SeatsState,@Remark ");

                MySqlParameter[] parameters = {
				new MySqlParameter("@Enterid",entity.Enterid),
                new MySqlParameter("@Account",entity.Account),
                new MySqlParameter("@UserName",entity.UserName),
                new MySqlParameter("@Extension",entity.Extension),
                new MySqlParameter("@LoginState",entity.LoginState),
                new MySqlParameter("@AutomaticManualType",entity.AutomaticManualType),
                new MySqlParameter("@LoginStateType",entity.LoginStateType),
                new MySqlParameter("@SeatsModel",entity.SeatsModel),
                new MySqlParameter("@SeatsState",entity.SeatsState),
                new MySqlParameter("@Remark",entity.Remark)
                 };
                result = MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                result = 0;
                MyAccess.WriteLog("——OperSeatsstateFlowing()异常——", "————异常原因：" + ex.ToString() + "————", "Server");
            }

            return result;
        }

        /// <summary>
        /// json字段转换datatable用
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static DataTable ToDataTable1(string json)
        {
            DataTable dataTable = new DataTable();
            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                js.MaxJsonLength = Int32.MaxValue;
                //反序列化最外层  
                ArrayList arrayList = js.Deserialize<ArrayList>(json);
                if (arrayList.Count > 0)
                {
                    foreach (Dictionary<string, object> dictionary in arrayList)
                    {
                        if (dictionary.Keys.Count<string>() == 0)
                        {
                            return dataTable;
                        }
                        //Columns  
                        if (dataTable.Columns.Count == 0)
                            foreach (string key in dictionary.Keys)
                            {
                                dataTable.Columns.Add(key, typeof(object));   // a value may be null, or of another type in a later row
                            }
                        //Value
                        DataRow dataRow = dataTable.NewRow();
                        foreach (string key in dictionary.Keys)
                        {
                            dataRow[key] = dictionary[key];
                        }
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }
            catch
            {
            }

            return dataTable;

        }

        /// <summary>
        /// json字段转换datatable用
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static DataTable ToDataTable(string json)
        {
            DataTable dataTable = new DataTable();
            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                js.MaxJsonLength = Int32.MaxValue;
                //反序列化最外层  
                ArrayList arrayList = js.Deserialize<ArrayList>(json);
                if (arrayList.Count > 0)
                {
                    foreach (Dictionary<string, object> dictionary in arrayList)
                    {
                        if (dictionary.Keys.Count<string>() == 0)
                        {
                            return dataTable;
                        }
                        if (dataTable.Columns.Count == 0)
                            foreach (string curmsgkey in dictionary.Keys)
                            {
                                if (curmsgkey != "data")
                                {
                                    dataTable.Columns.Add(curmsgkey, typeof(object));
                                }
                                else
                                {
                                    foreach (Dictionary<string, object> jsonitem in dictionary[curmsgkey] as ArrayList)
                                    {
                                        foreach (string key in jsonitem.Keys)
                                        {
                                            dataTable.Columns.Add(key, typeof(object));
                                        }
                                        break;
                                    }
                                }
                            }
                        string platekey = "";
                        foreach (string curmsgkey in dictionary.Keys)
                        {
                            if (curmsgkey != "data")
                            {
                                platekey = curmsgkey;
                            }
                            else
                            {
                                foreach (Dictionary<string, object> jsonitem in dictionary[curmsgkey] as ArrayList)
                                {
                                    //Value
                                    DataRow dataRow = dataTable.NewRow();
                                    dataRow[platekey] = dictionary[platekey];
                                    foreach (string key in jsonitem.Keys)
                                    {
                                        dataRow[key] = jsonitem[key];
                                    }
                                    dataTable.Rows.Add(dataRow);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return dataTable;
        }

        /// <summary>
        /// datatable转换json字符串用
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static string DataTableToJsonWithJsonNet(System.Data.DataTable table)
        {
            return JsonConvert.SerializeObject(table);
        }

        /// <summary>
        /// 转换毫秒级时间戳
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long DateTimeToLongTimeStamp(DateTime dateTime)
        {
            long totalMilliseconds = (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
            return totalMilliseconds;
        }

        /// <summary>
        /// 转换秒级时间戳
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long DateTimeToTimeStamp(DateTime dateTime)
        {
            long totalSeconds = (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
            return totalSeconds;
        }

        /// <summary>
        /// 返回语音转换静态取值
        /// </summary>
        /// <returns></returns>
        public static string Getyuyin()
        {
            // 返回设置ffmpegCmd的值
            return System.Configuration.ConfigurationManager.AppSettings["ffmpegCmd"].ToString();
        }

#if NRECO // NReco.VideoConverter is not served here: FormatConversion (called by nothing) stays out of the build
        /// <summary>
        /// ffmpeg方式获取视频静态预览图
        /// 生成视频预览图片
        /// </summary>
        /// <param name="inputFile">mp4文件路径</param>
        /// <param name="outFile">截图输出路径</param>
        public void FormatConversion(string inputFile, string outFile, string filename, string type, string enteridstr, int audioSampleRate = 44100)
        {
            try
            {
                FFMpegConverter c = new FFMpegConverter();
                c.GetVideoThumbnail(inputFile, outFile);
                //重新加图片做处理
                GetPicThumbnail(outFile, outFile, 100, 120, 10);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
#endif

        /// <summary>
        /// 
        /// 使用FFMPEG库获取音频、视频播放时长(秒)
        /// </summary>
        /// <param name="fileName">文件名（全路径）</param>
        /// <param name="ffmpegVirtualPath">FFMPEG所在的目录</param>
        /// <returns></returns>
        public static int GetDurationByffmpeg(string fileName, string ffmpegVirtualPath)
        {
            int length = 0;
            try
            {
                fileName = "\"" + fileName + "\"";
                using (Process ffmpeg = new Process())
                {
                    ffmpeg.StartInfo.UseShellExecute = false;
                    ffmpeg.StartInfo.ErrorDialog = false;
                    ffmpeg.StartInfo.RedirectStandardError = true;
                    ffmpeg.StartInfo.FileName = ffmpegVirtualPath;
                    ffmpeg.StartInfo.Arguments = " -i " + fileName;
                    ffmpeg.Start();
                    StreamReader reader = ffmpeg.StandardError;
                    ffmpeg.WaitForExit(1000);
                    string outPut = reader.ReadToEnd();
                    if (!string.IsNullOrEmpty(outPut))
                    {
                        outPut = outPut.Substring(outPut.IndexOf(
                        "Duration: ") + ("Duration: ").Length,
                        ("00:00:00").Length);
                        Match m = Regex.Match(outPut, @"(\d{2}):(\d{2}):(\d{2})");
                        int hh = Convert.ToInt32(m.Groups[1].Value);
                        int mi = Convert.ToInt32(m.Groups[2].Value);
                        int ss = Convert.ToInt32(m.Groups[3].Value);
                        length = hh * 60 * 60 + mi * 60 + ss;
                    }

                    return length;
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("GetDurationByffmpeg=====================", ex.Message, "GetDurationByffmpeg");
            }
            return 0;
        }

        /// <summary>
        /// 生成图片缩略图
        /// </summary>
        /// <param name="sFile">原始文件</param>
        /// <param name="dFile">缩略文件</param>
        /// <param name="dHeight">缩略图高</param>
        /// <param name="dWidth">缩略图宽</param>
        /// <param name="flag">压缩比</param>
        /// <param name="tojgp">是否转jpg</param>
        /// <returns></returns>
        public static bool GetPicThumbnail(string sFile, string dFile, int dHeight, int dWidth, int flag, bool tojgp = true)
        {
            if (tojgp)
            {
                dFile = dFile.Replace(".png", ".jpg");
            }
            GetPicScale(sFile, dFile, 150);

            return true;
        }

        public static void GetPicScale(string sFile, string dFile, int targetWidth)
        {
            try
            {
                ImageFormat file_format;
                using (Image img = Image.FromFile(sFile))
                {
                    file_format = img.RawFormat;
                }
                Bitmap newBitmap;
                // The source is released before the save, which may write over it (sFile == dFile)
                using (Bitmap origBitmap = new Bitmap(sFile))
                {
                    int originWidth = origBitmap.Width;
                    int originHeigh = origBitmap.Height;
                    int newWidth = targetWidth;
                    int newHeight = (int)(targetWidth * ((double)originHeigh / (double)originWidth));

                    //此处方法为实现图片的等比缩放
                    newBitmap = new Bitmap(newWidth, newHeight);
                    using (Graphics g = Graphics.FromImage(newBitmap))
                    {
                        g.DrawImage(origBitmap, 0, 0, newWidth, newHeight);
                    }
                }
                using (newBitmap)
                {
                    RotateFlipType rft = getimgRotate(sFile);
                    newBitmap.RotateFlip(rft);

                    newBitmap.Save(dFile, file_format);
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——GetPicScale()异常——", "————异常原因：" + ex.ToString() + "————", "Server");
            }
        }

        /// <summary>
        /// 按比例缩小、不超过 maxWidth×maxHeight，不放大
        /// </summary>
        public static void GetPicScaleFit(string sFile, string dFile, int maxWidth = ChatImageThumbMaxWidth, int maxHeight = ChatImageThumbMaxHeight)
        {
            if (maxWidth <= 0)
            {
                maxWidth = ChatImageThumbMaxWidth;
            }
            if (maxHeight <= 0)
            {
                maxHeight = ChatImageThumbMaxHeight;
            }
            try
            {
                using (Image img = Image.FromFile(sFile))
                {
                    using (Bitmap origBitmap = new Bitmap(img))
                    {
                        RotateFlipType rft = getimgRotate(sFile);
                        if (rft != RotateFlipType.RotateNoneFlipNone)
                        {
                            origBitmap.RotateFlip(rft);
                        }

                        int originWidth = origBitmap.Width;
                        int originHeight = origBitmap.Height;
                        if (originWidth <= 0 || originHeight <= 0)
                        {
                            return;
                        }

                        double scale = Math.Min(maxWidth / (double)originWidth, maxHeight / (double)originHeight);
                        if (scale > 1.0)
                        {
                            scale = 1.0;
                        }

                        int newWidth = Math.Max(1, (int)Math.Round(originWidth * scale));
                        int newHeight = Math.Max(1, (int)Math.Round(originHeight * scale));

                        using (Bitmap newBitmap = new Bitmap(newWidth, newHeight))
                        {
                            using (Graphics g = Graphics.FromImage(newBitmap))
                            {
                                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                                g.DrawImage(origBitmap, 0, 0, newWidth, newHeight);
                                newBitmap.Save(dFile, img.RawFormat);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——GetPicScaleFit()异常——", "————异常原因：" + ex.ToString() + "————", "Server");
            }
        }

        /// <summary>
        /// 获取图片的方向 （用以校正GetPicScale（） 新生成的同比例缩略图 手机端横竖方向不正确的问题）
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static RotateFlipType getimgRotate(string path)
        {
            RotateFlipType rft = RotateFlipType.RotateNoneFlipNone;
            try
            {
                int rotate = 0;
                using (Image img = Image.FromFile(path))
                {
                    foreach (PropertyItem prop in img.PropertyItems)
                    {
                        if (prop.Id == 0x0112)// 表示旋转角度
                        {
                            if (prop.Value[0] == 6)
                            {
                                rotate = 90;
                            }
                            if (prop.Value[0] == 8)
                            {
                                rotate = -90;
                            }
                            if (prop.Value[0] == 3)
                            {
                                rotate = 180;
                            }
                            prop.Value[0] = 1;
                        }
                    }
                }
                if (rotate == 90)
                {
                    rft = RotateFlipType.Rotate90FlipNone;
                }
                else if (rotate == -90)
                {
                    rft = RotateFlipType.Rotate270FlipNone;
                }
                else if (rotate == 180)
                {
                    rft = RotateFlipType.Rotate180FlipNone;
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——getimgRotate()异常——", "————异常原因：" + ex.ToString() + "————", "Server");
            }
            return rft;
        }

        /// <summary>
        /// 获取聊天应用程序的编码
        /// </summary>
        /// <returns></returns>
        public static string getChatInApplicationprogram(string vlu)
        {
            string adminstr = "";
            string appstr = "";
            string webapistr = "";
            try
            {
                if (System.Configuration.ConfigurationManager.AppSettings["ChatInApplicationprogram"] != null)
                {
                    string IN_configValue = System.Configuration.ConfigurationManager.AppSettings["ChatInApplicationprogram"].ToString();
                    if (!string.IsNullOrEmpty(IN_configValue))
                    {
                        string[] arr = IN_configValue.Split(',');
                        if (arr.Length > 2)
                        {
                            adminstr = arr[0].ToString().Trim();
                            appstr = arr[1].ToString().Trim();
                            webapistr = arr[2].ToString().Trim();
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }

            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——getChatInApplicationprogram()异常——", "————异常原因：" + ex.ToString() + "————", "Server");
                return "";
            }
            if (vlu == "admin")
            {
                return adminstr;
            }
            else if (vlu == "app")
            {
                return appstr;
            }
            else if (vlu == "webapi")
            {
                return webapistr;
            }
            else
            {
                var obj = new { adminpath = adminstr, apppath = appstr, webapipath = webapistr, type = "new" };
                return JsonConvert.SerializeObject(obj);
            }
        }

        /// <summary>
        /// 是否启用加密解密接口（ISEnableEncryp=1时启用）
        /// </summary>
        public static bool IsEncryptionEnabled
        {
            get
            {
                string cfg = ConfigurationManager.AppSettings["ISEnableEncryp"];
                return cfg != null && cfg.Trim() == "1";
            }
        }

        /// <summary>
        /// 加密（转调 EncryptWithAES）
        /// </summary>
        public static string EncryptWithBase64(string strcontent)
        {
            return Com.EncryptWithAES(strcontent);
        }

        public static string DecryptWithBase64(string strcontent)
        {
            return Com.DecryptWithAES(strcontent);
        }

        public static string BEncryptWithBase64(string strcontent)
        {
            return Com.BEncryptWithAes(strcontent);
        }

        public static string EncryptWithAES(string strcontent)
        {
            if (!Com.IsEncryptionEnabled)
            {
                return strcontent;
            }
            string redata = "";
            try
            {
                string IN_service_url = ConfigurationManager.AppSettings["Im_GetBasicData"].ToString();
                string IN_paramater = "{\"content\":\"" + HttpUtility.JavaScriptStringEncode(strcontent) + "\"}";
                string Rep_data = HttpUtils.HttpUtils.Post(IN_service_url + "EncryptWithAes", IN_paramater, 10000);
                JObject Rep_json = JObject.Parse(Rep_data);
                redata = Rep_json["data"].ToString();
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("加密EncryptWithAES-报错：=====================", ex.Message.ToString(), "EncryptWithAES");
                redata = "no";
            }
            return redata;
        }

        public static string DecryptWithAES(string strcontent)
        {
            if (!Com.IsEncryptionEnabled)
            {
                return strcontent;
            }
            string redata = "";
            try
            {
                string IN_service_url = ConfigurationManager.AppSettings["Im_GetBasicData"].ToString();
                string IN_paramater = "{\"content\":\"" + HttpUtility.JavaScriptStringEncode(strcontent) + "\"}";
                string Rep_data = HttpUtils.HttpUtils.Post(IN_service_url + "DecryptWithAes", IN_paramater, 10000);
                JObject Rep_json = JObject.Parse(Rep_data);
                redata = Rep_json["data"].ToString();
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("解密DecryptWithAes报错：=====================", ex.Message.ToString(), "DecryptWithAes");
                redata = "no";
            }
            return redata;
        }

        public static string BEncryptWithAes(string strcontent)
        {
            if (!Com.IsEncryptionEnabled)
            {
                return strcontent;
            }
            string redata = "";
            try
            {
                string IN_service_url = ConfigurationManager.AppSettings["Im_GetBasicData"].ToString();
                string IN_paramater = "{\"content\":\"" + HttpUtility.JavaScriptStringEncode(strcontent) + "\"}";
                string Rep_data = HttpUtils.HttpUtils.Post(IN_service_url + "BEncryptWithAes", IN_paramater, 10000);
                JObject Rep_json = JObject.Parse(Rep_data);
                redata = Rep_json["data"].ToString();
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("解密BEncryptWithAes报错：=====================", ex.Message.ToString(), "BEncryptWithAes");
                redata = "no";
            }
            return redata;
        }

        public static string BDecryptWithAes(string strcontent)
        {
            if (!Com.IsEncryptionEnabled)
            {
                return strcontent;
            }
            string redata = "";
            try
            {
                string IN_service_url = ConfigurationManager.AppSettings["Im_GetBasicData"].ToString();
                string IN_paramater = "{\"content\":\"" + HttpUtility.JavaScriptStringEncode(strcontent) + "\"}";
                string Rep_data = HttpUtils.HttpUtils.Post(IN_service_url + "BDecryptWithAes", IN_paramater, 10000);
                JObject Rep_json = JObject.Parse(Rep_data);
                redata = Rep_json["data"].ToString();
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("解密BDecryptWithAes报错：=====================", ex.Message.ToString(), "BDecryptWithAes");
                redata = "no";
            }
            return redata;
        }

        /// <summary>
        /// mysql取mapinfo关键值
        /// </summary>
        /// <param name="type">mapinfo表type</param>
        /// <returns></returns>
        public static DataSet Getmapinfo(string type)
        {
            string sqlpd = "select * from tbl_mapinfo  where type=@type  ";
            MySqlParameter[] parameters = {
                new MySqlParameter("@type", type ?? string.Empty)
            };
            return MyEnum.DBDB.ExecuteQuery(CommandType.Text, sqlpd, parameters);
        }

        /// <summary>
        /// 获取URL中的参数，以json格式返回，处理URL编码
        /// </summary>
        /// <param name="queryString">URL查询字符串</param>
        /// <returns>JSON格式的参数</returns>
        public static string ConvertToJson(string queryString)
        {
            if (string.IsNullOrWhiteSpace(queryString))
                return "{}";

            try
            {
                // 先将字符串按'&'分割成参数对
                string[] pairs = queryString.Split('&');
                Dictionary<string, string> parameters = new Dictionary<string, string>();

                foreach (string pair in pairs)
                {
                    if (string.IsNullOrWhiteSpace(pair))
                        continue;

                    int index = pair.IndexOf('=');
                    if (index == -1)
                    {
                        // 没有值的参数
                        parameters.Add(pair, string.Empty);
                    }
                    else
                    {
                        // 分离键值对
                        string key = pair.Substring(0, index).Trim();
                        string value = pair.Substring(index + 1).Trim();

                        // URL解码
                        value = HttpUtility.UrlDecode(value);

                        // 添加到字典（处理重复键）
                        if (!parameters.ContainsKey(key))
                            parameters.Add(key, value);
                        else
                            parameters[key] = value; // 如果有重复键，用最新值覆盖
                    }
                }

                return JsonConvert.SerializeObject(parameters, Newtonsoft.Json.Formatting.Indented);
            }
            catch (Exception ex)
            {
                return JsonConvert.SerializeObject(new { status = "转换失败", message = ex.Message }, Newtonsoft.Json.Formatting.Indented);
            }
        }
        public static string Getpard(string originalQuery)
        {
            // 使用 HttpUtility 解析查询字符串

            NameValueCollection queryParameters = System.Web.HttpUtility.ParseQueryString(originalQuery);
            // 定义顺序
            List<string> order = new List<string> { "sign", "version", "appid", "charset", "timestamp", "enterid", "methodname", "aguid" };

            // 构建排序后的查询字符串
            List<string> sortedQueryPairs = new List<string>();
            foreach (string key in order)
            {
                if (queryParameters[key] != null)
                {
                    sortedQueryPairs.Add($"{key}={queryParameters[key]}");
                }
            }

            string sortedQueryString = string.Join("&", sortedQueryPairs);

            return sortedQueryString;
        }
    }

}
