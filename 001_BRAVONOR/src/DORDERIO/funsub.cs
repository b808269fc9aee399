/*
 * Static helpers for a web application. They cover byte-width truncation, splitting and code-page
 * conversion between GB2312, GBK, Big5 and UTF-8, clock formatting of second counts, and database
 * lookups of a phone number's region and matching visitor record. They also poll chat rows, label
 * the OS version, and fetch a token over HTTP. The class is sealed and cannot be instantiated, so
 * every call goes through static members. outcall reads the enterprise id from the current HTTP
 * session, so it needs a live request. GetChatList uses SplitGroupList to turn group names into
 * query parameters and hands back through its ref argument the timestamp for the next call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.IO;
namespace DORDERIO
{
    public sealed class funsub
    {
        /// <summary>
        /// Binds the Windows kernel32 function that returns the host's OEM code page identifier;
        /// gbtobig and chtorch both depend on it.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GetOEMCP();

        /// <summary>
        /// The private constructor blocks instantiation, leaving only the static members usable.
        /// </summary>
        private funsub() { }

        /// <summary>
        /// Only the exact string "0" maps to empty; everything else, including null or "00", is
        /// returned unchanged.
        /// </summary>
        public static string Tosub(string a)
        {
            string result = "";
            if (a == "0")
            {
                result = "";
            }
            else
            {
                result = a;
            }
            return result;
        }

        /// <summary>
        /// Trims, then cuts by byte count in Encoding.Default, the server's ANSI code page. A
        /// character is appended only while the result stays within len bytes.
        /// Example: with len 2 and a two-byte code page, "a中文" gives "a".
        /// </summary>
        public static string CutString(string str, int len)
        {
            // Trimming comes first, so leading and trailing spaces never count toward len.
            str = str.Trim();
            if (System.Text.Encoding.Default.GetBytes(str).Length > len)
            {
                string stmp = String.Empty;
                for (int i = 0; i < str.Length; i++)
                {
                    // Each candidate prefix is re-encoded in full, and the loop stops at the first
                    // character that would overflow, even if a later narrower one would still fit.
                    if (System.Text.Encoding.Default.GetBytes(stmp + str.Substring(i, 1)).Length > len)
                    {
                        break;
                    }
                    stmp += str.Substring(i, 1);
                }
                return stmp;
            }
            return str;
        }


        /// <summary>
        /// Returns str unchanged when its Encoding.Default byte count is at most n. Otherwise it
        /// keeps characters while the running width is below n and appends "...". Characters from
        /// U+4E00 to U+9FA5 count 2 and all others count 1. The test happens before adding, so the
        /// kept width can pass n: with n 3, "ab中文" runs widths 1, 2, 4 and gives "ab中...".
        /// </summary>
        public static string stringformat(string str, int n)
        {
            string Substr = string.Empty;
            // This check measures with Encoding.Default, while the loop below uses its own width
            // rule, so the two measures can disagree for characters outside that ideograph range.
            if (System.Text.Encoding.Default.GetByteCount(str) <= n)
            {
                return str;
            }
            else
            {
                int width = 0;
                char[] c = str.ToCharArray();
                for (int i = 0; i < c.Length; i++)
                {
                    if (width < n)
                    {
                        if (c[i] >= 0x4e00 && c[i] <= 0x9fa5)
                        {
                            Substr += c[i].ToString();
                            width += 2;
                        }
                        else
                        {
                            Substr += c[i].ToString();
                            width++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return Substr + "...";
        }

        public static string Addfilesize(string a)
        {
            // Appends the unit only; the value is not converted or rounded.
            return a + "KB";
        }

        //按关键字拆分字符串
        public static string[] SplitString(string str, string separator)
        {
            // Splits on a whole separator string and keeps empty pieces: "a,,b," with "," gives
            // "a", "", "b", "". Pieces go into a Hashtable keyed 0..count and are read back in key
            // order.
            string s = str;
            Hashtable ht = new Hashtable();
            int count = 0;
            int index = s.IndexOf(separator);
            while (index != -1)
            {
                // Stores the text before the next separator, then advances s past the full
                // separator length.
                ht.Add(count, s.Substring(0, index));
                s = s.Substring(index + separator.Length);
                index = s.IndexOf(separator);
                count++;
            }
            // The remainder after the last separator is always added, or the whole string when
            // there was no separator, so the result has at least one element.
            ht.Add(count, s);
            string[] result = new string[ht.Count];
            for (int i = 0; i < ht.Count; i++)
            {
                result[i] = ht[i].ToString();
            }
            return result;
        }

        //
        //ascii转换成字符串
        //
        public static string hexstr2str(string hexstring)
        {
            // Reads the input as pairs of hex digits, converts each pair to a byte and decodes the
            // bytes as GB2312. For example, "4142" gives bytes 0x41, 0x42 and then "AB". With an
            // odd length the last digit is dropped, because Length / 2 truncates, and a non-hex
            // pair throws.
            System.Text.Encoding gb2312 = System.Text.Encoding.GetEncoding("GB2312");

            byte[] btarrDest = new byte[hexstring.Length / 2];
            for (int i = 0; i < hexstring.Length / 2; i++)
            {
                // Convert.ToByte with base 16 accepts the "0x" prefix, so prepending it does not
                // change the value.
                btarrDest[i] = Convert.ToByte("0x" + hexstring.Substring(i * 2, 2), 16);
            }
            return gb2312.GetString(btarrDest);
        }
        public static string bigtogb(string hexstring)
        {
            // Encodes the text with Encoding.Default, treats those bytes as Big5 and converts them
            // to GBK. It then decodes the result with Encoding.Default again, so the output reads
            // as GBK text only when the server's ANSI code page is GBK.
            return Encoding.Default.GetString(
                Encoding.Convert(Encoding.GetEncoding("big5"),
                                Encoding.GetEncoding("GBK"),
                                Encoding.Default.GetBytes(hexstring))
                );
        }
        public static string gbtobig(string hexstring)
        {
            // Encodes with Encoding.Default and treats the bytes as the host OEM code page from
            // GetOEMCP. It then converts them to Big5 and decodes with Encoding.Default.
            return Encoding.Default.GetString(
                Encoding.Convert(
                Encoding.GetEncoding(GetOEMCP()),
                Encoding.GetEncoding("big5"),
                Encoding.Default.GetBytes(hexstring))
                );
        }

        //
        //gb2312转化
        //
        public static string gbtoutf8(string str)
        {
            // Round-trips the string through GB2312 bytes into UTF-8. Characters that GB2312
            // cannot represent come back as the encoder's replacement '?'. Any exception, such as
            // on null input, yields null instead of propagating.
            try
            {
                Encoding utf8 = Encoding.GetEncoding(65001);
                Encoding gb2312 = Encoding.GetEncoding("gb2312");
                byte[] gbBytes = gb2312.GetBytes(str);
                byte[] utf8Bytes = Encoding.Convert(gb2312, utf8, gbBytes);
                string result = utf8.GetString(utf8Bytes);
                return result;
            }
            catch
            {
                return null;
            }
        }

        //
        //utf8转化
        //
        public static string utf8togb(string str)
        {
            // Encodes to UTF-8 and converts the bytes to GB2312, where unmappable characters
            // become '?'. It then decodes as GB2312 and returns null on any exception.
            try
            {
                Encoding utf8 = Encoding.GetEncoding(65001);
                Encoding gb2312 = Encoding.GetEncoding("gb2312");
                byte[] utf8Bytes = utf8.GetBytes(str);
                byte[] gbBytes = Encoding.Convert(utf8, gb2312, utf8Bytes);
                string result = gb2312.GetString(gbBytes);
                return result;
            }
            catch
            {
                return null;
            }
        }

        //繁体转化简体
        public static string chtorch(string cht, string ch)
        {
            // Chooses between two caller-supplied strings: cht when the host OEM code page is 950
            // (Big5), otherwise ch.
            if (funsub.GetOEMCP() == 950)
            {
                return cht;
            }
            else
            {
                return ch;
            }
        }

        //时间转换
        public static string cal(int second)
        {
            // Formats seconds as HH:MM:SS, with each field zero-padded to two digits and hours not
            // capped at 24. For example, 3725 gives hours 1 and rest 125, so minutes 2 and seconds
            // 5, giving "01:02:05". Zero gives "00:00:00". The nested zero checks produce the same
            // values as plain / and %.
            int hours;
            int minutes;
            int seconds;
            int rest;
            string hourStr = "";
            string minuteStr = "";
            string secondStr = "";
            // rest is computed for every input but only used in the branch for an hour or more.
            rest = second % 3600;
            if (second >= 3600)
            {
                hours = second / 3600;
                if (rest == 0)
                { minutes = 0; seconds = 0; }
                else
                {
                    if (rest >= 60)
                    {
                        //满1分钟
                        minutes = rest / 60;
                        if (rest % 60 == 0)
                        {
                            seconds = 0;
                        }
                        else
                        {
                            seconds = rest % 60;
                        }
                    }
                    else
                    {
                        minutes = 0;
                        seconds = rest;
                    }
                }
            }
            else
            {
                // Below one hour, minutes and seconds come straight from the input, e.g. 59 gives
                // "00:00:59".
                hours = 0;
                minutes = second / 60;
                if (second % 60 == 0)
                {
                    seconds = 0;
                }
                else
                {
                    seconds = second % 60;
                }
            }
            // Pads only single digits, so large hour counts print in full: 360000 gives
            // "100:00:00".
            if (hours < 10)
            {
                hourStr = "0" + hours;
            }
            else { hourStr = hours.ToString(); }

            if (minutes < 10)
            {
                minuteStr = "0" + minutes;
            }
            else { minuteStr = minutes.ToString(); }
            if (seconds < 10)
            {
                secondStr = "0" + seconds;
            }
            else { secondStr = seconds.ToString(); }
            return hourStr + ":" + minuteStr + ":" + secondStr;

        }
        /// <summary>
        /// Same algorithm on long, so counts beyond int range format the same way; 86400 gives
        /// "24:00:00".
        /// </summary>
        public static string cal(long second)
        {
            long hours;
            long minutes;
            long seconds;
            long rest;
            string hourStr = "";
            string minuteStr = "";
            string secondStr = "";
            rest = second % 3600;
            if (second >= 3600)
            {
                hours = second / 3600;
                if (rest == 0)
                { minutes = 0; seconds = 0; }
                else
                {
                    if (rest >= 60)
                    {
                        //满1分钟
                        minutes = rest / 60;
                        if (rest % 60 == 0)
                        {
                            seconds = 0;
                        }
                        else
                        {
                            seconds = rest % 60;
                        }
                    }
                    else
                    {
                        minutes = 0;
                        seconds = rest;
                    }
                }
            }
            else
            {
                hours = 0;
                minutes = second / 60;
                if (second % 60 == 0)
                {
                    seconds = 0;
                }
                else
                {
                    seconds = second % 60;
                }
            }
            if (hours < 10)
            {
                hourStr = "0" + hours;
            }
            else { hourStr = hours.ToString(); }

            if (minutes < 10)
            {
                minuteStr = "0" + minutes;
            }
            else { minuteStr = minutes.ToString(); }
            if (seconds < 10)
            {
                secondStr = "0" + seconds;
            }
            else { secondStr = seconds.ToString(); }
            return hourStr + ":" + minuteStr + ":" + secondStr;
        }

        //时间转换.
        //时:分:秒
        public static string cal1(int second)
        {
            // Same fields as cal, but drops the hour part under one hour: 59 gives "00:59" and
            // 3600 gives "01:00:00".
            int hours;
            int minutes;
            int seconds;
            int rest;
            string hourStr = "";
            string minuteStr = "";
            string secondStr = "";
            rest = second % 3600;
            if (second >= 3600)
            {
                hours = second / 3600;
                if (rest == 0)
                { minutes = 0; seconds = 0; }
                else
                {
                    if (rest >= 60)
                    {
                        //满1分钟
                        minutes = rest / 60;
                        if (rest % 60 == 0)
                        {
                            seconds = 0;
                        }
                        else
                        {
                            seconds = rest % 60;
                        }
                    }
                    else
                    {
                        minutes = 0;
                        seconds = rest;
                    }
                }
            }
            else
            {
                hours = 0;
                minutes = second / 60;
                if (second % 60 == 0)
                {
                    seconds = 0;
                }
                else
                {
                    seconds = second % 60;
                }
            }
            if (hours < 10)
            {
                hourStr = "0" + hours;
            }
            else { hourStr = hours.ToString(); }

            if (minutes < 10)
            {
                minuteStr = "0" + minutes;
            }
            else { minuteStr = minutes.ToString(); }
            if (seconds < 10)
            {
                secondStr = "0" + seconds;
            }
            else { secondStr = seconds.ToString(); }

            // The switch tests the original input, not hours, so it falls exactly at 3600.
            if (second >= 3600)
            {
                return hourStr + ":" + minuteStr + ":" + secondStr;
            }
            else
            {
                return minuteStr + ":" + secondStr;
            }

        }
        //时间转换.
        //秒 0显示
        //时:分:秒
        public static string cal2(int second)
        {
            // Works like cal1, except that an input of exactly 0 returns the literal "calling".
            // For example, 65 gives "01:05" and 3661 gives "01:01:01".
            int hours;
            int minutes;
            int seconds;
            int rest;
            string hourStr = "";
            string minuteStr = "";
            string secondStr = "";
            rest = second % 3600;
            if (second >= 3600)
            {
                hours = second / 3600;
                if (rest == 0)
                { minutes = 0; seconds = 0; }
                else
                {
                    if (rest >= 60)
                    {
                        //满1分钟
                        minutes = rest / 60;
                        if (rest % 60 == 0)
                        {
                            seconds = 0;
                        }
                        else
                        {
                            seconds = rest % 60;
                        }
                    }
                    else
                    {
                        minutes = 0;
                        seconds = rest;
                    }
                }
            }
            else
            {
                hours = 0;
                minutes = second / 60;
                if (second % 60 == 0)
                {
                    seconds = 0;
                }
                else
                {
                    seconds = second % 60;
                }
            }
            if (hours < 10)
            {
                hourStr = "0" + hours;
            }
            else { hourStr = hours.ToString(); }

            if (minutes < 10)
            {
                minuteStr = "0" + minutes;
            }
            else { minuteStr = minutes.ToString(); }
            if (seconds < 10)
            {
                secondStr = "0" + seconds;
            }
            else { secondStr = seconds.ToString(); }

            if (second >= 3600)
            {
                return hourStr + ":" + minuteStr + ":" + secondStr;
            }
            else
            {
                // Zero always reaches this under-an-hour branch, and it is the only value
                // special-cased here.
                if (second == 0)
                {
                    return "calling";
                }
                else
                {
                    return minuteStr + ":" + secondStr;
                }
            }

        }

        //获取号码归属地
        public static string outcall(string phone)
        {
            // Returns a region label for a phone number, defaulting to "未知区域" when no rule or
            // lookup matches. Each lookup runs the query through ExecuteScalar as an existence
            // check and then runs the same query again through ExecuteQuery to read the columns.
            // Rows[0] is taken when several rows match.
            string outvalue = "未知区域";
            if (phone.Length >= 2)
            {
                // Convert.ToInt32 turns a missing Session["enterid"] (null) into 0. The enterprise
                // prefix is read only when this scalar query returns non-null.
                if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select local_ipcode from TBL_EnterpriseU where id=" + Convert.ToInt32(HttpContext.Current.Session["enterid"]) + "") != null)
                {
                    string locvalue = "";
                    locvalue = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select local_ipcode from TBL_EnterpriseU where id=" + Convert.ToInt32(HttpContext.Current.Session["enterid"]) + "").Tables[0].Rows[0]["local_ipcode"].ToString();
                    // A leading "97" is tested before the enterprise prefix and wins:
                    // "9713800138000" becomes "13800138000". An empty local_ipcode matches as an
                    // empty prefix and removes nothing.
                    if (phone.Substring(0, 2) == "97")
                    {
                        phone = phone.Substring(2);
                    }
                    else if (phone.Length >= locvalue.Length && phone.Substring(0, locvalue.Length) == locvalue)
                    {
                        phone = phone.Substring(locvalue.Length);
                    }
                }

            }

            // Numbers of two characters or fewer after stripping skip every lookup.
            if (phone.Length > 2)
            {
                // For an 11-digit number starting with 1, the first 7 digits are the tbl_telsource
                // key: "13800138000" uses "1380013". The inner length test is always true here.
                if (phone.Substring(0, 1) == "1" && phone.Length == 11)
                {
                    if (phone.Length > 6)
                    {
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select city from tbl_telsource where num=@num", new OdbcParameter("num", phone.Substring(0, 7))) != null)
                        {
                            outvalue = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select city from tbl_telsource where num=@num", new OdbcParameter("num", phone.Substring(0, 7))).Tables[0].Rows[0]["city"].ToString();
                        }
                    }

                }
                else if (phone.Substring(0, 2) == "01" && phone.Substring(2, 1) != "0" && phone.Length == 12)//手机号码
                {
                    // For a 12-digit number starting "01" with a non-zero third digit, the leading
                    // 0 is dropped and the next 7 digits are the key. This test runs before the
                    // "00" and "0" branches, so it claims these numbers first, while "010..."
                    // numbers fall through to the fixed-line branch.
                    if (phone.Length > 7)
                    {
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select city from tbl_telsource where num=@num", new OdbcParameter("num", phone.Substring(1, 7))) != null)
                        {
                            outvalue = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select city from tbl_telsource where num=@num", new OdbcParameter("num", phone.Substring(1, 7))).Tables[0].Rows[0]["city"].ToString();
                        }
                    }
                }
                else if (phone.Substring(0, 2) == "00")//国际长途
                {
                    // The digits after "00" are tried as 1-, 2-, 3- and 4-digit country codes at
                    // once: "0044..." gives "4", "44", "44x" and "44xx". Length above 5 guarantees
                    // Substring(2, 4) fits.
                    if (phone.Length > 5)
                    {
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Countryname from TBL_Country where Ldc=@ldc1 or Ldc=@ldc2 or Ldc=@ldc3 or Ldc=@ldc4", new OdbcParameter("ldc1", phone.Substring(2, 1)), new OdbcParameter("ldc2", phone.Substring(2, 2)), new OdbcParameter("ldc3", phone.Substring(2, 3)), new OdbcParameter("ldc4", phone.Substring(2, 4))) != null)
                        {
                            outvalue = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Countryname from TBL_Country where Ldc=@ldc1 or Ldc=@ldc2 or Ldc=@ldc3 or Ldc=@ldc4", new OdbcParameter("ldc1", phone.Substring(2, 1)), new OdbcParameter("ldc2", phone.Substring(2, 2)), new OdbcParameter("ldc3", phone.Substring(2, 3)), new OdbcParameter("ldc4", phone.Substring(2, 4))).Tables[0].Rows[0]["Countryname"].ToString();
                        }
                    }
                }
                else if (phone.Substring(0, 1) == "0")//固定电话
                {
                    // Candidate area codes are the 2 and 3 digits after the leading 0:
                    // "02112345678" gives "21" and "211". Region and Cityname are concatenated
                    // with no separator.
                    if (phone.Length > 3)
                    {
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum2 or Citynum=@citynum3", new OdbcParameter("citynum2", phone.Substring(1, 2)), new OdbcParameter("citynum3", phone.Substring(1, 3))) != null)
                        {
                            string region = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum2 or Citynum=@citynum3", new OdbcParameter("citynum2", phone.Substring(1, 2)), new OdbcParameter("citynum3", phone.Substring(1, 3))).Tables[0].Rows[0]["Region"].ToString();
                            outvalue = region + MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum2 or Citynum=@citynum3", new OdbcParameter("citynum2", phone.Substring(1, 2)), new OdbcParameter("citynum3", phone.Substring(1, 3))).Tables[0].Rows[0]["Cityname"].ToString();
                        }
                    }
                }
                else if (phone.Length > 8)//本地号码
                {
                    // Numbers longer than 8 with no leading 0 and not in the mobile shape are
                    // matched on their first 2 and 3 digits as an area code.
                    if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum2 or Citynum=@citynum3", new OdbcParameter("citynum2", phone.Substring(0, 2)), new OdbcParameter("citynum3", phone.Substring(0, 3))) != null)
                    {
                        string region = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum2 or Citynum=@citynum3", new OdbcParameter("citynum2", phone.Substring(0, 2)), new OdbcParameter("citynum3", phone.Substring(0, 3))).Tables[0].Rows[0]["Region"].ToString();
                        outvalue = region + MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum2 or Citynum=@citynum3", new OdbcParameter("citynum2", phone.Substring(0, 2)), new OdbcParameter("citynum3", phone.Substring(0, 3))).Tables[0].Rows[0]["Cityname"].ToString();
                    }
                }
                else//分机号码
                {
                    // Shorter numbers with no leading 0 take the region of the enterprise's own
                    // local_ldc; without the enterprise row or its area code they stay "未知区域".
                    if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select local_ldc from TBL_EnterpriseU where id=" + Convert.ToInt32(HttpContext.Current.Session["enterid"]) + "") != null
                        && MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum", new OdbcParameter("citynum", MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select local_ldc from TBL_EnterpriseU where id=" + Convert.ToInt32(HttpContext.Current.Session["enterid"]) + "").Tables[0].Rows[0]["local_ldc"].ToString())) != null)
                    {
                        // The enterprise's local_ldc is re-read inside each of these queries, so a
                        // match here costs several database round trips.
                        string region = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum", new OdbcParameter("citynum", MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select local_ldc from TBL_EnterpriseU where id=" + Convert.ToInt32(HttpContext.Current.Session["enterid"]) + "").Tables[0].Rows[0]["local_ldc"].ToString())).Tables[0].Rows[0]["Region"].ToString();
                        outvalue = region + MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@citynum", new OdbcParameter("citynum", MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select local_ldc from TBL_EnterpriseU where id=" + Convert.ToInt32(HttpContext.Current.Session["enterid"]) + "").Tables[0].Rows[0]["local_ldc"].ToString())).Tables[0].Rows[0]["Cityname"].ToString();
                    }
                }

            }
            return outvalue;
        }

        //获得用户名称和号码
        public static string GetKhNameNum(string phone)
        {
            // Packs a visitor match into "flag|vistorid[*name]|callnum|remark". The flag is 1 when
            // the name is empty and 0 otherwise. For example, name "张三", vistorid 5, callnum 8001
            // and an empty remark give "0|5*张三|8001|". With no match, or a number outside both
            // length rules, the result is "||".
            string khname = "";
            string khnum = "";
            string remark = "";
            DataSet ds = null;
            // Numbers starting with 0 or 1 and 11 to 14 characters long are looked up; otherwise
            // only 7- or 8-character numbers are. A stored phone field must equal the input
            // exactly.
            if ((phone.StartsWith("0") || phone.StartsWith("1")) && phone.Length > 10 && phone.Length < 15)
            {
                string sql = "select name,vistorid,callnum,remark from tbl_vistor where Officephone = @phone or Officephone1 = @phone or Mobilephone = @phone or Mobilephone1 = @phone";
                OdbcParameter para = new OdbcParameter("phone", phone);
                ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, para);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    khname = ds.Tables[0].Rows[0]["name"].ToString();
                    // Only this branch passes the name through MyCode.ConverStrByBaseStr. If that
                    // returns null or empty, the raw column value is restored.
                    khname = MyCode.ConverStrByBaseStr(khname);
                    if (string.IsNullOrEmpty(khname))
                    {
                        khname = ds.Tables[0].Rows[0]["name"].ToString();
                    }
                    if (khname == "")
                    {
                        khname = "1|" + ds.Tables[0].Rows[0]["vistorid"].ToString();
                    }
                    else
                    {
                        khname = "0|" + ds.Tables[0].Rows[0]["vistorid"].ToString() + "*" + khname;
                    }
                    khnum = ds.Tables[0].Rows[0]["callnum"].ToString();
                    remark = ds.Tables[0].Rows[0]["remark"].ToString();
                }
            }
            else
            {
                if (phone.Length == 7 || phone.Length == 8)
                {
                    string sql = "select name,vistorid,callnum,remark from tbl_vistor where Officephone = @phone or Officephone1 = @phone or Mobilephone = @phone or Mobilephone1 = @phone";
                    OdbcParameter para = new OdbcParameter("phone", phone);
                    ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, para);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        // The 7/8-character branch uses the raw name column without conversion.
                        khname = ds.Tables[0].Rows[0]["name"].ToString();
                        if (khname == "")
                        {
                            khname = "1|" + ds.Tables[0].Rows[0]["vistorid"].ToString();
                        }
                        else
                        {
                            khname = "0|" + ds.Tables[0].Rows[0]["vistorid"].ToString() + "*" + khname;
                        }
                        khnum = ds.Tables[0].Rows[0]["callnum"].ToString();
                        remark = ds.Tables[0].Rows[0]["remark"].ToString();
                    }
                }
            }

            return khname + "|" + khnum + "|" + remark;
        }


        //取出聊天记录
        public static DataSet GetChatList(string userID, string enterID, string groupIDs, ref string times)
        {
            // Returns this enterprise's chat rows newer than times, oldest first. Included are
            // rows addressed to the user, broadcasts to "全体工号" from others, and messages from
            // others to any listed group. Sender id and name come from subqueries on tbl_user
            // matching logname within the same enterprise.
            DataSet ds = null;
            string sqlstr = "select enterid,type,(select id from tbl_user where logname=TBL_EnterChatList.userid and enterid=@enterid) sendid,(select name from tbl_user where logname=TBL_EnterChatList.userid and enterid=@enterid) sendname,userid,userid1,(select id from tbl_EnterGroup where groupname = TBL_EnterChatList.Userid1) groupid,content,fontcss,chattime,logdate from TBL_EnterChatList where chattime> @times and enterid=@enterid and (userid1=@userid or (userid1='全体工号' and userid <>@userid) ";
            List<OdbcParameter> paras = new List<OdbcParameter>();
            paras.Add(new OdbcParameter("enterid", enterID));
            paras.Add(new OdbcParameter("times", times));
            paras.Add(new OdbcParameter("userid", userID));
            // An empty groupIDs skips parsing, and the query then covers direct and broadcast
            // messages only.
            List<string> groups = groupIDs != "" ? SplitGroupList(groupIDs) : new List<string>();
            if (groups.Count > 0)
            {
                List<string> names = new List<string>();
                for (int k = 0; k < groups.Count; k++)
                {
                    // Each group gets its own parameter (grp0_, grp1_, ...), so group names never
                    // enter the SQL text; "'A','B'" gives "userid1 in (@grp0_,@grp1_)".
                    string pname = "grp" + k + "_";
                    names.Add("@" + pname);
                    paras.Add(new OdbcParameter(pname, groups[k]));
                }
                // The ") )" closes both the group clause and the parenthesis opened before
                // userid1=@userid; the else branch closes only the latter.
                sqlstr += " or (userid1 in (" + string.Join(",", names.ToArray()) + ") and userid <>@userid) ) order by chattime asc";
            }
            else
            {
                sqlstr += ") order by chattime asc";
            }
            // A failed query returns null and leaves times as it was, so the next poll fetches
            // from the same point.
            try
            {
                ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sqlstr, paras.ToArray());
            }
            catch
            {
                return null;
            }
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // times moves to the last row's chattime, formatted "yyyy-MM-dd HH:mm:ss", so the
                // caller can pass it straight back on the next poll.
                times = Convert.ToDateTime(ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1]["chattime"]).ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                // With no rows, the mark moves to the web server's current time instead of staying
                // put.
                times = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            return ds;
        }

        //拆分组名列表（逗号分隔，可带单引号）
        private static List<string> SplitGroupList(string groupIDs)
        {
            // Parses a comma-separated list whose items may be wrapped in single quotes. Inside
            // quotes a doubled '' means one quote and commas are kept. Whitespace before each item
            // is skipped. Unquoted items are trimmed and dropped when empty, while quoted ones are
            // kept even when empty. For example, " 'a,b', c ,,'d''e'" gives "a,b", "c" and "d'e".
            List<string> items = new List<string>();
            int i = 0;
            while (i < groupIDs.Length)
            {
                while (i < groupIDs.Length && char.IsWhiteSpace(groupIDs[i])) i++;
                if (i < groupIDs.Length && groupIDs[i] == '\'')
                {
                    StringBuilder sb = new StringBuilder();
                    i++;
                    // An unterminated quote reads to the end and keeps the text so far: "'abc"
                    // gives "abc".
                    while (i < groupIDs.Length)
                    {
                        if (groupIDs[i] == '\'')
                        {
                            if (i + 1 < groupIDs.Length && groupIDs[i + 1] == '\'')
                            {
                                sb.Append('\'');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        sb.Append(groupIDs[i++]);
                    }
                    while (i < groupIDs.Length && groupIDs[i] != ',') i++;
                    items.Add(sb.ToString());
                }
                else
                {
                    int end = groupIDs.IndexOf(',', i);
                    if (end < 0) end = groupIDs.Length;
                    string item = groupIDs.Substring(i, end - i).Trim();
                    if (item != "") items.Add(item);
                    i = end;
                }
                // Steps over the comma, or past the end, before reading the next item.
                i++;
            }
            return items;
        }

        //系统版本
        public static string SysVersion()
        {
            // Maps the host's OS major.minor version to a label: 5.0, 5.1, 5.2, 6.0 and 6.1 each
            // have one. Any other value, such as 6.2 or 10.0, gives "未知".
            System.Version ver = System.Environment.OSVersion.Version;
            string tmpstr = "";

            if (ver.Major == 5 && ver.Minor == 1)
            {
                tmpstr = "WinXP";
            }
            else if (ver.Major == 5 && ver.Minor == 2)
            {
                tmpstr = "Win2003";
            }
            else if (ver.Major == 5 && ver.Minor == 0)
            {
                tmpstr = "Win2000";
            }
            else if (ver.Major == 6 && ver.Minor == 0)
            {
                tmpstr = "WinVista";
            }
            else if (ver.Major == 6 && ver.Minor == 1)
            {
                tmpstr = "Win7";
            }
            else
            {
                tmpstr = "未知";
            }
            return tmpstr;
        }

        #region 获取微信token_id

        /// <summary>
        /// Reads appid and secret from appSettings and issues a GET to a fixed relay endpoint with
        /// both values in the query string. It returns the whole response body as unparsed text.
        /// Failures are logged through MyAccess.WriteLog and return "".
        /// </summary>
        public static string GetAccess_token()
        {
            string appid = "";
            string appsecret = "";

            // A key present but set to "" leaves the local empty, so the method returns "" without
            // a request. A missing key yields null, which passes these checks and is concatenated
            // into the URL as empty text.
            if (System.Configuration.ConfigurationManager.AppSettings["appid"] != "")
            {
                appid = System.Configuration.ConfigurationManager.AppSettings["appid"];
            }
            if (System.Configuration.ConfigurationManager.AppSettings["secret"] != "")
            {
                appsecret = System.Configuration.ConfigurationManager.AppSettings["secret"];
            }
            // The single & evaluates both comparisons without short-circuiting; for these bools
            // the outcome is the same as &&.
            if (appid != "" & appsecret != "")
            {
                try
                {
                    System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://wx.tokenrelay.example/default.aspx?appid=" + appid + "&secret=" + appsecret);
                    request.Method = "GET";
                    using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
                    {
                        //得到所抓取页面的编码格
                        System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8);
                        string Content = sr.ReadToEnd();
                        // Only the body length is logged, not the returned content.
                        MyAccess.WriteLog("重新获取微信新的Token_ID", "结果长度=" + Content.Length, "Server", null);
                        return Content;
                    }
                }
                catch (System.Exception ex)
                {
                    MyAccess.WriteLog("——GetAccess_token()异常——", "————异常原因：" + ex.ToString() + "————", "Server", null);
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        #endregion


    }


}
