/*
 * Builds and checks request signatures. Fields go into m_values, either one at a time through
 * SetValue or all at once from a JSON body in the four-argument MakeSign. StringSum then sorts
 * them by ordinal key and joins the non-empty, non-sign ones as key=value pairs. MakeSignMD5 or
 * MakeSignSHA256 appends the token and hashes the text to upper-case hex. CheckHead works on the
 * same JSON body and checks the required header fields, the timestamp window, and the enterprise
 * and appid rows in the database. m_values is instance state that these methods share, so calls on
 * one instance change each other's input.
 */
using DBUtility;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using System.Linq;
using System.Collections;
using System.Data;

namespace BRAVONOR.Common
{

    /// <summary>
    ///　公共签名验证处理类
    /// </summary>
    public class SignDataCls
    {
        /// <summary>
        /// Keys are case-sensitive here, so "Sign" and "sign" are separate entries, although
        /// StringSum leaves out both.
        /// </summary>
        public Dictionary<string, string> m_values = new Dictionary<string, string>();//响应、请求数据
        public void SetValue(string key, string value)
        {
            // Uses indexer assignment, so a repeated key keeps its last value instead of throwing.
            m_values[key] = value;
        }

        /// <summary>
        ///  按字段order顺序排序
        /// </summary>
        /// <returns></returns>
        public string StringSum()
        {
            // Stores the sorted entries back. A null value stays in the dictionary but is skipped
            // below.
            m_values = SortDictionary_Asc(m_values);//按字典Key顺序排序
            string result = "";
            foreach (var item in m_values)
            {
                // The sign key is matched case-insensitively. Null and empty values are left out
                // as well, so a field sent as "" signs the same as an absent one.
                if (item.Value != null && item.Key.ToLower() != "sign" && !string.IsNullOrEmpty(item.Value.ToString()))//除去sign字段
                {
                    result += item.Key + "=" + item.Value + "&";
                }
            }
            // Example: {b=2, a=1, sign=X, c=""} gives "a=1&b=2". Trim also strips an '&' that ends
            // the last value itself.
            result = result.Trim('&');
            return result;
        }

        /// <summary>
        /// After sorting, m_values points at Mydic itself. The caller's dictionary therefore comes
        /// back reordered, and later SetValue calls write into it. The token is appended as key=
        /// with no hashing: {b=2, a=1} with token T gives "a=1&amp;b=2&amp;key=T", and with no
        /// usable fields the result is "key=T".
        /// </summary>
        public string StringSum(Dictionary<string, string> Mydic, string sToken = "YOUR_SIGN_KEY")
        {
            m_values = SortDictionary_Asc(Mydic);//按字典Key顺序排序
            string result = "";
            foreach (var item in Mydic)
            {
                if (item.Value != null && item.Key.ToLower() != "sign" && !string.IsNullOrEmpty(item.Value.ToString()))//除去sign字段
                {
                    result += item.Key + "=" + item.Value + "&";
                }
            }
            result = result + "key=" + sToken;
            return result;
        }

        /// <summary>
        /// 生成签名字符串
        /// </summary>
        /// <returns></returns>
        public string MakeSign(string signmethod, string token)
        {
            // Hashes whatever m_values holds at this moment. The method name must match exactly,
            // case included; any other name gives an empty signature rather than an error.
            string sgin;
            switch (signmethod)
            {
                case "MD5":
                    sgin = MakeSignMD5(token);//md5签名
                    break;
                case "SHA256":
                    sgin = MakeSignSHA256(token);//SHA256签名
                    break;
                default:
                    sgin = "";
                    break;
            }
            return sgin;
        }
        public string MakeSign(string signmethod, string token, string postContent, string methodname)
        {
            // Rebuilding from the body discards any earlier SetValue calls.
            m_values.Clear();
            //先把methodname放入,参与签名
            SetValue("methodname", methodname);
            // The body must be a JSON object. Keys are lower-cased before they are stored, and a
            // body key named methodname overwrites the argument set above. Nested objects and
            // arrays sign as their formatted JSON text, and a JSON true signs as "True".
            var data = JsonConvert.DeserializeObject<IDictionary<string, object>>(postContent);
            foreach (var item in data)
            {
                SetValue(item.Key.ToLower(), item.Value?.ToString());   // a null field stays out of the sign (StringSum skips it)
            }
            string sgin;
            switch (signmethod)
            {
                case "MD5":
                    sgin = MakeSignMD5(token);//md5签名
                    break;
                case "SHA256":
                    sgin = MakeSignSHA256(token);//SHA256签名
                    break;
                default:
                    sgin = "";
                    break;
            }
            return sgin;
        }

        /// <summary>
        /// Sorts with string.CompareOrdinal, so digits and upper-case letters come before
        /// lower-case ones: keys b, A, 1 order as 1, A, b. The same instance is cleared and
        /// refilled, not copied.
        /// </summary>
        protected Dictionary<string, string> SortDictionary_Asc(Dictionary<string, string> dic)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>(dic);
            //排序
            list.Sort((s1, s2) => string.CompareOrdinal(s1.Key, s2.Key));
            dic.Clear();
            foreach (KeyValuePair<string, string> pair in list)
            {
                dic.Add(pair.Key, pair.Value);
            }
            return dic;
        }

        /// <summary>
        ///  md5加密方式
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private string MakeSignMD5(string token)
        {
            string str = StringSum();
            // Example: fields a=1 and b=2 with token T hash the text "a=1&b=2&key=T". With no
            // usable fields, the hashed text is "&key=T".
            str = str + "&key=" + token;
            var md5 = System.Security.Cryptography.MD5.Create();
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            StringBuilder builder = new StringBuilder();
            foreach (var item in s)
            {
                builder.Append(item.ToString("x2"));
            }
            // Returns 32 upper-case hex digits. MD5 below gives the same hash in lower case.
            return builder.ToString().ToUpper();
        }

        /// <summary>
        ///  md5加密方式
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public string MD5(string source)
        {
            // Hashes the given text as it is, with no sorting and no token, and returns 32
            // lower-case hex digits.
            var md5 = System.Security.Cryptography.MD5.Create();
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
            StringBuilder builder = new StringBuilder();
            foreach (var item in s)
            {
                builder.Append(item.ToString("x2"));
            }
            return builder.ToString();
        }

        /// <summary>
        ///  md5加密方式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string MakeSignMD5test(string str)
        {
            // Gives the same output as MakeSignMD5, but over text the caller has already
            // assembled, so a signature can be recomputed from a ready string.
            var md5 = System.Security.Cryptography.MD5.Create();
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            StringBuilder builder = new StringBuilder();
            foreach (var item in s)
            {
                builder.Append(item.ToString("x2"));
            }
            return builder.ToString().ToUpper();
        }

        /// <summary>
        ///  SHA256加密方式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string MakeSignSHA256test(string str)
        {
            // Hashes a caller-built string like MakeSignSHA256 does and returns 64 upper-case hex
            // digits.
            var sha256 = System.Security.Cryptography.SHA256.Create();
            byte[] s = sha256.ComputeHash(Encoding.UTF8.GetBytes(str));
            StringBuilder builder = new StringBuilder();
            foreach (var item in s)
            {
                builder.Append(item.ToString("x2"));
            }
            return builder.ToString().ToUpper();
        }

        /// <summary>
        /// SHA256方式加密
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private string MakeSignSHA256(string token)
        {
            // Builds the same text as MakeSignMD5 and hashes it with SHA-256 into 64 upper-case
            // hex digits.
            string str = StringSum();//按规则参数排序
            str = str + "&key=" + token;
            var sha256 = System.Security.Cryptography.SHA256.Create();
            byte[] s = sha256.ComputeHash(Encoding.UTF8.GetBytes(str));
            StringBuilder builder = new StringBuilder();
            foreach (var item in s)
            {
                builder.Append(item.ToString("x2"));//小写补位x2
            }
            return builder.ToString().ToUpper();
        }

        /// <summary>
        /// 校验字段验证-postContent和ignoreList没有交集
        /// </summary>
        /// <param name="postContent"></param>
        /// <param name="ignoreList">忽略排除的字段，不校验的参数</param>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        public bool CheckHead(string postContent, string[] ignoreList, ref string sMsg)
        {
            string strSql;
            DataSet ds;
            try
            {
                strSql = "";
                // Any exception below ends in the catch, which returns false with 数据异常 plus the
                // exception message. Causes include invalid JSON, a null field value, a null
                // ignoreList, an unparseable timestamp or a database error.
                var data = JsonConvert.DeserializeObject<IDictionary<string, object>>(postContent);
                // version is required even when ignoreList names it. Field names are
                // case-sensitive, so "Version" fails. The checks run in this order, and the first
                // failure sets sMsg and returns.
                if (!data.ContainsKey("version") || string.IsNullOrEmpty(data["version"].ToString()))
                {
                    sMsg = "版本号不能为空";
                    return false;
                }

                // ignoreList entries must match exactly, so "Charset" does not skip this check.
                if (!ignoreList.Contains("charset"))
                {
                    if (!data.ContainsKey("charset") || string.IsNullOrEmpty(data["charset"].ToString()))
                    {
                        sMsg = "字符集格式不能为空";
                        return false;
                    }
                }

                // The timestamp is checked only for presence here; CheckTimestamp then applies the
                // allowed window.
                if (!ignoreList.Contains("timestamp"))
                {
                    if (!data.ContainsKey("timestamp") || string.IsNullOrEmpty(data["timestamp"].ToString()))
                    {
                        sMsg = "时间戳不能为空";
                        return false;
                    }
                    else
                    {
                        //时间戳处理
                        if (!CheckTimestamp(data["timestamp"].ToString(), ref sMsg))
                        {
                            return false;
                        }
                    }
                }

                if (!ignoreList.Contains("enterid"))
                {
                    if (!data.ContainsKey("enterid") || string.IsNullOrEmpty(data["enterid"].ToString()))
                    {
                        sMsg = "企业号不能为空";
                        return false;
                    }
                    else
                    {
                        // The enterprise id must match an ID in tbl_enterpriseu. A null DataSet
                        // and an empty result are both treated as an unknown id.
                        strSql = "SELECT * FROM tbl_enterpriseu WHERE ID = @enterid";
                        MySql.Data.MySqlClient.MySqlParameter[] parameter = {
                            new MySql.Data.MySqlClient.MySqlParameter("@enterid",data["enterid"].ToString())
                        };
                        ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql, parameter);
                        if (ds == null || ds.Tables.Count <= 0 || ds.Tables[0].Rows.Count <= 0)
                        {
                            sMsg = "企业ID:" + data["enterid"].ToString() + "非法";
                            return false;
                        }
                    }
                }
                if (!ignoreList.Contains("appid"))
                {
                    if (!data.ContainsKey("appid") || string.IsNullOrEmpty(data["appid"].ToString()))
                    {
                        sMsg = "appid不能为空";
                        return false;
                    }
                    else
                    {
                        //验证appid是否存在
                        strSql = "SELECT * FROM tbl_user WHERE logname = @appid";
                        var parameter = new MySql.Data.MySqlClient.MySqlParameter[]
                        {
                            new MySql.Data.MySqlClient.MySqlParameter("@appid", data["appid"]?.ToString() ?? string.Empty)
                        };
                        ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSql, parameter);
                        // The appid must match a logname in tbl_user.
                        if (ds == null || ds.Tables.Count <= 0 || ds.Tables[0].Rows.Count <= 0)
                        {
                            sMsg = "appid:" + data["appid"].ToString() + "非法";
                            return false;
                        }
                        //验证appid是否离职
                        if (Convert.ToInt16(ds.Tables[0].Rows[0]["ActiveState"].ToString()) == 1)
                        {
                            // Reached when the first matching row has ActiveState 1. Any other
                            // number passes, and a non-numeric value throws into the catch.
                            sMsg = "appid:" + data["appid"].ToString() + "已经离职";
                            return false;
                        }
                    }
                }

                //验证签名是否传入
                if (!ignoreList.Contains("sign"))
                {
                    // Only presence is checked; the value is not compared with a computed
                    // signature.
                    if (!data.ContainsKey("sign") || string.IsNullOrEmpty(data["sign"].ToString()))
                    {
                        sMsg = "签名不能为空";
                        return false;
                    }
                }

            }
            catch (Exception e)
            {
                sMsg = "数据异常" + e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 处理时间戳
        /// </summary>
        /// <param name="sTimeStamp"></param>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        private bool CheckTimestamp(string sTimeStamp, ref string sMsg)
        {
            bool result = true;//时间戳默认合法
            // Positive when the sent time is ahead of the server clock, negative when it is
            // behind.
            double dtime = GetTwoMinusDatetime(sTimeStamp, DateTime.Now);//接收到时间戳减去当前时间戳为正数则sec大于0反之则为负数 
            double mintimestamp = Convert.ToDouble(GetConfigValueByKey("mintimestamp"));//时间戳的最小间隔时间
            double maxtimestamp = Convert.ToDouble(GetConfigValueByKey("maxtimestamp"));//时间戳的最大间隔时间
            if (dtime < mintimestamp || dtime > maxtimestamp)
            {
                sMsg = "时间戳非法:" + Convert.ToString(dtime);
                result = false;
            }
            return result;
        }
        /* **************************************公共处理方法 开始**********************************************************/
        /// <summary>
        /// 传入对象类型时间，计算两个时间相差秒数
        /// </summary>
        /// <param name="sDt1"></param>
        /// <param name="sDt2"></param>
        /// <returns></returns>
        public static double GetTwoMinusDatetime(string sDt1, DateTime sDt2)
        {
            // sDt1 is parsed by Convert.ToDateTime under the current culture, so text it cannot
            // parse throws. Fractional seconds are kept.
            return (Convert.ToDateTime(sDt1) - sDt2).TotalSeconds;
        }

        public static string GetConfigValueByKey(string keyName)
        {
            try
            {
                string result = System.Configuration.ConfigurationManager.AppSettings[keyName];
                // A missing key and an empty value both give "", so a caller cannot tell them
                // apart.
                if (string.IsNullOrEmpty(result) || result == "")
                    return "";
                return result;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
