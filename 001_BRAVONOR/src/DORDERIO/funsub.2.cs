/*
 * Static text, encoding, duration, lookup and polling helpers with no instance state of their own.
 * Text helpers shorten strings by encoded byte length, split on a separator, and convert between
 * GB2312, GBK, Big5, the OEM code page and UTF-8. The code-page helpers read the machine's OEM
 * code page through GetOEMCP. Phone and contact lookups query MyEnum.DBDB, and outcall also reads
 * Session["enterid"] from the current web request. GetChatList keeps a polling watermark in its
 * ref argument, so each caller must pass the value returned by the previous call to get only newer
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Odbc;
using System.Runtime.InteropServices;
namespace DORDERIO
{
    /// <summary>
    /// Sealed, with a private constructor and only static members, so it is used as a function
    /// library and is never instantiated.
    /// </summary>
    public sealed class funsub
    {
        /// <summary>
        /// Imports the Windows API call that returns the OEM code page of the machine running the
        /// code; chtorch compares it with 950, and gbtobig uses it as its source encoding.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern Int32 GetOEMCP();

        /// <summary>
        /// Private so that no instance can be created; every member is reached through the class
        /// name.
        /// </summary>
        private funsub()
        {
        }

        /// <summary>
        /// 判断是否是为0,有些不用写上空就不用写上空
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static string Tosub(string a)
        {
            // Only the exact string "0" maps to empty; "00", " 0" and null are returned unchanged.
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
        /// 限制字符串长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string CutString(string str, int len)//截取函数
        {
            // Trim throws on a null argument. Length is measured in Encoding.Default bytes, so in
            // a double-byte ANSI code page each Chinese character counts as 2.
            str = str.Trim();
            byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
            if (bytes.Length > len)
            {
                string r = "";
                // Re-encodes the growing prefix on every step and stops at the first character
                // that would pass len bytes. For example, with len 5 and "ab中文c" under a
                // double-byte code page, the counts are a=1, b=2, 中=4, and 文 would make 6, so the
                // result is "ab中" with no marker added.
                for (int i = 0; i < str.Length; i++)
                {
                    byte[] byte1 = System.Text.Encoding.Default.GetBytes(r + str.Substring(i, 1));
                    if (byte1.Length <= len)
                        r += str.Substring(i, 1);
                    else
                        break;
                }
                return r;
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// Unlike CutString it does not trim, and it appends "..." whenever it shortens the text.
        /// </summary>
        public static string stringformat(string str, int n)
        {
            string rstr = string.Empty;
            // The test uses real Encoding.Default bytes, but the loop below uses its own count: 2
            // for each character in the CJK Unified Ideographs range 0x4E00–0x9FA5 and 1 for every
            // other character.
            if (System.Text.Encoding.Default.GetByteCount(str) <= n)
                return str;
            else
            {
                int nowLength = 0;
                char[] sourceStr = str.ToCharArray();
                // The loop checks the count before adding a character, so a CJK character taken at
                // n-1 brings the count to n+1. For example, n=4 and "a中文x" give a=1, 中=3, 文=5, so
                // the result is "a中文...".
                for (int i = 0; i < sourceStr.Length && nowLength < n; i++)
                {
                    //判断第i字符是否是汉字
                    if (sourceStr[i] >= 0x4E00 && sourceStr[i] <= 0x9FA5)
                    {
                        rstr += sourceStr[i];
                        nowLength += 2;
                    }
                    else
                    {
                        rstr += sourceStr[i];
                        nowLength++;
                    }
                }
                return rstr + "...";
            }
         }

        /// <summary>
        /// 取得附件大小
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static string Addfilesize(string a)
        {
            // Only appends the unit text; the number itself is not converted or checked.
            return a + "KB";
        }
        /// <summary>
            /// 将一个长字符串按照一个特定的字符分割成一个string数组
            /// </summary>
            /// <param name="str">要分割的字符串</param>
            /// <param name="separator">分割字符</param>
            /// <returns>string数组</returns>
        public static string[] SplitString(string str, string separator)
        {
            // Splits on every occurrence of the separator and keeps empty pieces, so "a,,b" with
            // "," gives "a", "", "b". The separator must be non-empty, because an empty one is
            // found at index 0 every time and temp never gets shorter.
            string temp = str;
            // Keys are the consecutive piece indexes 0..i, so the lookups below return the pieces
            // in input order.
            Hashtable ht = new Hashtable();
            int i = 0;
            int num = temp.IndexOf(separator);
            while (num != -1)
            {
                ht.Add(i, temp.Substring(0, num));
                temp = temp.Substring(num + separator.Length);
                num = temp.IndexOf(separator);
                i++;
            }
            // The remainder after the last separator is always added. Input without the separator
            // gives a one-element array, and a trailing separator gives an empty last element.
            ht.Add(i, temp);

            string[] strArr = new string[ht.Count];
            for (i = 0; i < ht.Count; i++)
            {
                strArr[i] = ht[i].ToString();
            }
            return strArr;
        }
        //用于将16进制转换成字符
        //解决中文乱码问题
        /// <summary>
        /// 16进制编码
        /// </summary>
        /// <param name="hexstring"></param>
        /// <returns></returns>
        public static string hexstr2str(string hexstring)
        {
            // Reads the input as pairs of hex digits, and a final odd digit is ignored because of
            // the Length / 2 bound. For example, "4142" becomes bytes 0x41 and 0x42, which decode
            // to "AB". The "0x" prefix is accepted by Convert.ToByte in base 16, and any pair that
            // is not hex throws.
            System.Text.Encoding gb2312 = System.Text.Encoding.GetEncoding("GB2312");
            Byte[] bt = new byte[hexstring.Length / 2];
            for (int i = 0; i < hexstring.Length / 2; i++)
            {
                bt[i] = Convert.ToByte("0x" + hexstring.Substring(i * 2, 2), 16);
            }
            return gb2312.GetString(bt);
        }
        /// <summary>
        /// BIG5码转换成简体GB
        /// </summary>
        /// <param name="hexstring"></param>
        /// <returns></returns>
        public static string bigtogb(string hexstring)
        {
            // Takes the bytes of the string in Encoding.Default, reads those bytes as Big5,
            // converts them to GBK and decodes the result with Encoding.Default again. The text is
            // only correct when the Default bytes really are Big5 bytes.
            return Encoding.Default.GetString(Encoding.Convert(Encoding.GetEncoding("big5"), Encoding.GetEncoding("GBK"), Encoding.Default.GetBytes(hexstring)));
        }
        /// <summary>
        /// 简体到台体
        /// </summary>
        /// <param name="hexstring"></param>
        /// <returns></returns>
        public static string gbtobig(string hexstring)
        {
            // The source code page is the machine's OEM code page from GetOEMCP rather than a
            // fixed name; the Big5 result bytes are then decoded with Encoding.Default.
            return Encoding.Default.GetString(Encoding.Convert(Encoding.GetEncoding(funsub.GetOEMCP()), Encoding.GetEncoding("big5"), Encoding.Default.GetBytes(hexstring)));
        }
        /// <summary>
        /// 编码转换：GB2312-->脚本utf-8
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string gbtoutf8(string str)
        {
            // Any exception, including the ArgumentNullException from a null str, is caught and
            // returns null, so callers must test for null.
            try
            {
                // The text is encoded as GB2312 first, so characters GB2312 lacks are replaced by
                // its fallback before conversion.
                Encoding toEncoding = Encoding.GetEncoding(65001);
                Encoding fromEncoding = Encoding.GetEncoding("gb2312");
                byte[] fromBytes = fromEncoding.GetBytes(str);
                byte[] toBytes = Encoding.Convert(fromEncoding,toEncoding , fromBytes);
                // The UTF-8 bytes are decoded with the same UTF-8 encoding, so the .NET string
                // returned equals the input except for characters GB2312 replaced.
                string returnStr = toEncoding.GetString(toBytes);
                return returnStr;
            }
            catch
            {
                //要异常捕获一下略过不符合规范的引起脚本终止
                return null;//返回null当联系人名称不允许写入
            }
        }
        /// <summary>
        /// 脚本utf-8--->GB2312
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string utf8togb(string str)
        {
            // As in gbtoutf8, any exception, including one from a null argument, returns null
            // instead of throwing.
            try
            {
                Encoding fromEncoding = Encoding.GetEncoding(65001);
                Encoding toEncoding = Encoding.GetEncoding("gb2312");
                byte[] fromBytes = fromEncoding.GetBytes(str);
                // UTF-8 can encode every character, so any loss happens here, where characters
                // GB2312 lacks are replaced by its fallback; decoding with GB2312 then gives a
                // .NET string back.
                byte[] toBytes = Encoding.Convert(fromEncoding, toEncoding, fromBytes);
                string returnStr = toEncoding.GetString(toBytes);
                return returnStr;
            }
            catch
            {
                //要异常捕获一下略过不符合规范的引起脚本终止
                return null;//返回null当联系人名称不允许写入
            }
        }
        /// <summary>
        /// 服务器编码若是台文就做相应数据转换
        /// 当是CHT时需要做BIG5显示，当是CH需要做相应GB显示
        /// </summary>
        /// <param name="cht"></param>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static string chtorch(string cht, string ch)
        {
            // 950 is the Traditional Chinese (Big5) OEM code page. On that machine the first
            // argument is returned, and on any other code page the second one is.
            if (funsub.GetOEMCP() == 950)
            {
                return cht;
            }
            else
            {
                return ch;
            }
        }
        /// <summary>
        /// 秒数转换为00：00：00的格式
        /// </summary>
        /// <param name="second"></param>
        public static string cal(Int32 second)
        {
            // Splits a count of seconds into hours, minutes and seconds, with hours unbounded. For
            // example, 3725 gives yushu 125, 1 hour, 2 minutes and 5 seconds, so the result is
            // "01:02:05". An input of 75 takes the else branch and gives "00:01:15", and 90000
            // gives "25:00:00".
            int shis = 0;//小时
            int fens = 0;//分
            int miao = 0;//秒
            // Remainder within the current hour; it is only used when second is at least 3600.
            int yushu = second % 3600;
            if (second >= 3600)
            {
                shis = second / 3600;
                if (yushu != 0)
                {
                    if (yushu >= 60)
                    {
                        fens = yushu / 60;
                        if (yushu % 60 != 0)
                        {
                            miao = yushu % 60;

                        }
                    }
                    else
                    {
                        miao = yushu;
                    }
                }
            }
            else
            {
                fens = second / 60;
                if (second % 60 != 0)
                {
                    miao = second % 60;
                }
            }
            string shishi = "";
            string fenzhong = "";
            string miaomiao = "";
            // Each field below 10 gets a leading "0". Larger values are printed in full, so 100
            // hours shows as "100".
            if (shis < 10)
            {
                shishi = "0" + shis;
            }
            else
            {
                shishi = shis.ToString();
            }
            if (fens < 10)
            {
                fenzhong = "0" + fens;
            }
            else
            {
                fenzhong = fens.ToString();
            }
            if (miao < 10)
            {
                miaomiao = "0" + miao;
            }
            else
            {
                miaomiao = miao.ToString();
            }
            return shishi + ":" + fenzhong + ":" + miaomiao;

        }

        /// <summary>
        /// Same arithmetic as the Int32 overload, for durations held in a long. For example,
        /// 3,000,000,000 seconds gives "833333:20:00".
        /// </summary>
        public static string cal(Int64 second)
        {
            Int64 shis = 0;//小时
            Int64 fens = 0;//分
            Int64 miao = 0;//秒
            Int64 yushu = second % 3600;
            if (second >= 3600)
            {
                shis = second / 3600;
                if (yushu != 0)
                {
                    if (yushu >= 60)
                    {
                        fens = yushu / 60;
                        if (yushu % 60 != 0)
                        {
                            miao = yushu % 60;

                        }
                    }
                    else
                    {
                        miao = yushu;
                    }
                }
            }
            else
            {
                fens = second / 60;
                if (second % 60 != 0)
                {
                    miao = second % 60;
                }
            }
            string shishi = "";
            string fenzhong = "";
            string miaomiao = "";
            if (shis < 10)
            {
                shishi = "0" + shis;
            }
            else
            {
                shishi = shis.ToString();
            }
            if (fens < 10)
            {
                fenzhong = "0" + fens;
            }
            else
            {
                fenzhong = fens.ToString();
            }
            if (miao < 10)
            {
                miaomiao = "0" + miao;
            }
            else
            {
                miaomiao = miao.ToString();
            }
            return shishi + ":" + fenzhong + ":" + miaomiao;

        }

        /// <summary>
        /// Same field arithmetic as cal, but durations under an hour drop the hour field, so 75
        /// gives "01:15" and 3725 gives "01:02:05".
        /// </summary>
        public static string cal1(int second)
        {
            int shis = 0;//小时
            int fens = 0;//分
            int miao = 0;//秒
            int yushu = second % 3600;
            if (second >= 3600)
            {
                shis = second / 3600;
                if (yushu != 0)
                {
                    if (yushu >= 60)
                    {
                        fens = yushu / 60;
                        if (yushu % 60 != 0)
                        {
                            miao = yushu % 60;

                        }
                    }
                    else
                    {
                        miao = yushu;
                    }
                }
            }
            else
            {
                fens = second / 60;
                if (second % 60 != 0)
                {
                    miao = second % 60;
                }
            }
            string shishi = "";
            string fenzhong = "";
            string miaomiao = "";
            if (shis < 10)
            {
                shishi = "0" + shis;
            }
            else
            {
                shishi = shis.ToString();
            }
            if (fens < 10)
            {
                fenzhong = "0" + fens;
            }
            else
            {
                fenzhong = fens.ToString();
            }
            if (miao < 10)
            {
                miaomiao = "0" + miao;
            }
            else
            {
                miaomiao = miao.ToString();
            }
            // The branch uses the original second value rather than shis, so exactly 3600 already
            // shows three fields: "01:00:00".
            if (second >= 3600)
            {
                return shishi + ":" + fenzhong + ":" + miaomiao;
            }
            else
            {
                return fenzhong + ":" + miaomiao;
            }

        }
        /// <summary>
        /// 有两种显示通话时长的格式0秒时--calling，其他的正常显示
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        public static string cal2(int second)
        {
            // Same as cal1 except for the zero case. The checks run in order: at least 3600 gives
            // three fields, exactly 0 gives "calling", and everything else, including negatives,
            // gives mm:ss.
            int shis = 0;//小时
            int fens = 0;//分
            int miao = 0;//秒
            int yushu = second % 3600;
            if (second >= 3600)
            {
                shis = second / 3600;
                if (yushu != 0)
                {
                    if (yushu >= 60)
                    {
                        fens = yushu / 60;
                        if (yushu % 60 != 0)
                        {
                            miao = yushu % 60;

                        }
                    }
                    else
                    {
                        miao = yushu;
                    }
                }
            }
            else
            {
                fens = second / 60;
                if (second % 60 != 0)
                {
                    miao = second % 60;
                }
            }
            string shishi = "";
            string fenzhong = "";
            string miaomiao = "";
            if (shis < 10)
            {
                shishi = "0" + shis;
            }
            else
            {
                shishi = shis.ToString();
            }
            if (fens < 10)
            {
                fenzhong = "0" + fens;
            }
            else
            {
                fenzhong = fens.ToString();
            }
            if (miao < 10)
            {
                miaomiao = "0" + miao;
            }
            else
            {
                miaomiao = miao.ToString();
            }
            if (second >= 3600)
            {
                return shishi + ":" + fenzhong + ":" + miaomiao;
            }
            else if(second ==0)
            {
                return "calling";
            }
            else
            {
                return fenzhong + ":" + miaomiao;
            }

        }
        /// <summary>
        /// 取得通话号码对应的地区
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public static string outcall(string phone)//这个方法是只对国内有效
        {
            // Starts from the default region text, which is returned as is when phone has 2
            // characters or fewer or when no table lookup finds a row. A null phone throws at the
            // first Length check.
            string cityname = "未知区域";
            //当是外线前导拨号前的数字去掉只保留具体外线电话号码
            if (phone.Length >= 2)
            {
                // Needs a current HttpContext with a session. Session["enterid"] is converted with
                // Convert.ToInt32, which turns a missing value into 0. The stored local_ipcode
                // prefix is only used when the scalar query returns a value.
                if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select local_ipcode from TBL_EnterpriseU where id=" + Convert.ToInt32(System.Web.HttpContext.Current.Session["enterid"])) != null)
                {
                    string locvalue = "";
                    locvalue = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select local_ipcode from TBL_EnterpriseU where id=" + Convert.ToInt32(System.Web.HttpContext.Current.Session["enterid"])).Tables[0].Rows[0]["local_ipcode"].ToString();
                    // A "97" prefix is removed first; because of the else-if, the local_ipcode
                    // prefix is then not removed as well.
                    if (phone.Substring(0, 2) == "97")//主叫当是97开头的也要去掉
                    {
                        phone = phone.Substring(2);
                    }
                    else if (phone.Length >= locvalue.Length)
                    {//这一步是用来取消查找被叫时替换的归属地拨号前导号
                        // Removes the enterprise's local_ipcode prefix when the number starts with
                        // it. For example, if local_ipcode is "12593", the number "12593021…"
                        // becomes "021…". An empty local_ipcode matches every number but removes
                        // nothing.
                        if (phone.Substring(0, locvalue.Length) == locvalue)
                        {
                            phone = phone.Substring(locvalue.Length);
                        }
                    }

                }
            }

            // The tests run in a fixed order: an 11-digit number starting with 1, a 12-digit
            // number starting with "01" whose third digit is not 0, a number starting with "00",
            // any other number starting with 0, and then all remaining numbers.
            if (phone.Length > 2)
            {
                if (phone.Substring(0, 1) == "1" && phone.Length == 11)//是手机号取开头7位
                {
                    if (phone.Length > 6)
                    {
                        // The mobile segment key is the first 7 digits, so "13812345678" is looked
                        // up as "1381234" in tbl_telsource.
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select city from tbl_telsource where num=@num", new OdbcParameter("num", phone.Substring(0, 7))) != null)
                        {
                            cityname = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select city from tbl_telsource where num=@num", new OdbcParameter("num", phone.Substring(0, 7))).Tables[0].Rows[0]["city"].ToString();//这是手机的归属地
                        }
                    }
                }
                else if (phone.Substring(0, 2) == "01" && phone.Substring(2, 1) != "0" && phone.Length == 12)//手机号前又加01的
                {
                    if (phone.Length > 7)
                    {
                        // Skips the leading 0 before taking 7 digits, so "013812345678" is looked
                        // up as "1381234".
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select city from tbl_telsource where num=@num", new OdbcParameter("num", phone.Substring(1, 7))) != null)
                        {
                            cityname = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select city from tbl_telsource where num=@num", new OdbcParameter("num", phone.Substring(1, 7))).Tables[0].Rows[0]["city"].ToString();//这是手机的归属地
                        }
                    }
                }
                else if (phone.Substring(0, 2) == "00")//国家编码
                {
                    if (phone.Length > 5)
                    {
                        // Tries country codes of 1 to 4 digits after "00" in a single OR query.
                        // For "0086…" the keys are "8", "86", "86x" and "86xx", and the first row
                        // returned supplies Countryname. The length test above ensures that
                        // Substring(2, 4) has enough characters.
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Countryname from TBL_Country where Ldc=@ldc1 or Ldc=@ldc2 or Ldc=@ldc3 or Ldc=@ldc4", new OdbcParameter("ldc1", phone.Substring(2, 1)), new OdbcParameter("ldc2", phone.Substring(2, 2)), new OdbcParameter("ldc3", phone.Substring(2, 3)), new OdbcParameter("ldc4", phone.Substring(2, 4))) != null)
                        {
                            cityname = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Countryname from TBL_Country where Ldc=@ldc1 or Ldc=@ldc2 or Ldc=@ldc3 or Ldc=@ldc4", new OdbcParameter("ldc1", phone.Substring(2, 1)), new OdbcParameter("ldc2", phone.Substring(2, 2)), new OdbcParameter("ldc3", phone.Substring(2, 3)), new OdbcParameter("ldc4", phone.Substring(2, 4))).Tables[0].Rows[0]["Countryname"].ToString();//这是国家名称
                        }
                    }
                }
                else if (phone.Substring(0, 1) == "0")//当是0开头的固定电话
                {
                    if (phone.Length > 3)
                    {
                        // Matches a 2- or 3-digit area code after the leading 0, so "02112345678"
                        // tries "21" and "211". The result joins Region and Cityname from the
                        // first row.
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@city2 or Citynum=@city3", new OdbcParameter("city2", phone.Substring(1, 2)), new OdbcParameter("city3", phone.Substring(1, 3))) != null)
                        {
                            cityname = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@city2 or Citynum=@city3", new OdbcParameter("city2", phone.Substring(1, 2)), new OdbcParameter("city3", phone.Substring(1, 3))).Tables[0].Rows[0]["Region"].ToString() + MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@city2 or Citynum=@city3", new OdbcParameter("city2", phone.Substring(1, 2)), new OdbcParameter("city3", phone.Substring(1, 3))).Tables[0].Rows[0]["Cityname"].ToString();//这是固话的地区
                        }
                    }
                }
                else//同一地区固定电话
                {
                    if (phone.Length > 8)
                    {
                        // Numbers of 9 or more digits without a leading 0 are read as area code
                        // plus number with no trunk prefix, so the first 2 or 3 digits are tried
                        // as Citynum.
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@city2 or Citynum=@city3", new OdbcParameter("city2", phone.Substring(0, 2)), new OdbcParameter("city3", phone.Substring(0, 3))) != null)
                        {
                            cityname = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@city2 or Citynum=@city3", new OdbcParameter("city2", phone.Substring(0, 2)), new OdbcParameter("city3", phone.Substring(0, 3))).Tables[0].Rows[0]["Region"].ToString() + MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@city2 or Citynum=@city3", new OdbcParameter("city2", phone.Substring(0, 2)), new OdbcParameter("city3", phone.Substring(0, 3))).Tables[0].Rows[0]["Cityname"].ToString();//这是固话的地区
                        }
                    }
                    else//短号前面加地区编码也能查到地区
                    {
                        // Numbers of 3 to 8 digits take their region from the enterprise's own
                        // local_ldc code, which is read again from TBL_EnterpriseU for the same
                        // session enterid and used as Citynum.
                        if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select local_ldc from TBL_EnterpriseU where id=" + Convert.ToInt32(System.Web.HttpContext.Current.Session["enterid"])) != null && MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@ldc", new OdbcParameter("ldc", MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select local_ldc from TBL_EnterpriseU where id=" + Convert.ToInt32(System.Web.HttpContext.Current.Session["enterid"])).Tables[0].Rows[0]["local_ldc"].ToString())) != null)
                        {
                            cityname = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@ldc", new OdbcParameter("ldc", MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select local_ldc from TBL_EnterpriseU where id=" + Convert.ToInt32(System.Web.HttpContext.Current.Session["enterid"])).Tables[0].Rows[0]["local_ldc"].ToString())).Tables[0].Rows[0]["Region"].ToString() + MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Cityname,Region,Area from tbl_phonesource where Citynum=@ldc", new OdbcParameter("ldc", MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select local_ldc from TBL_EnterpriseU where id=" + Convert.ToInt32(System.Web.HttpContext.Current.Session["enterid"])).Tables[0].Rows[0]["local_ldc"].ToString())).Tables[0].Rows[0]["Cityname"].ToString();//这是固话的地区
                        }
                    }
                }
            }
            if (cityname == "未知区域")
            {
                return cityname;
            }
            else
            {//当在mobile版本时方法已经更改过不在这加显示地区，而这只是拿数据库里的值
                return cityname;
            }

        }
        /// <summary>
        /// 查数据库返回呼入呼出时，显示客户名称，这里查询的是客户的工号名称
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public static String GetKhNameNum(string phone)
        {
            // Returns four or more '|'-separated fields. A contact with a name gives
            // "0|42*X|callnum|remark", where 42 is the vistorid and X the name. A contact without
            // a name gives "1|42|callnum|remark". No match or an unhandled length gives "||".
            string custname = "";
            string callnum = "";
            string remark = "";
            DataSet ds = null;

            // Numbers of 11 to 14 characters starting with 0 or 1 and numbers of exactly 7 or 8
            // characters run the same query against all four phone columns. Every other length
            // returns "||" without querying.
            if ((phone.StartsWith("0") || phone.StartsWith("1")) && phone.Length > 10 && phone.Length < 15)
            {
                string sql = "select name,vistorid,callnum,remark from tbl_vistor where Officephone = @phone or Officephone1 = @phone or Mobilephone = @phone or Mobilephone1 = @phone";
                OdbcParameter para = new OdbcParameter("phone", phone);

                ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, para);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is used when several contacts share the number, and
                        // which row comes first depends on the database.
                        custname = ds.Tables[0].Rows[0]["name"].ToString();
                        if (custname == "") custname = "1" + "|" + ds.Tables[0].Rows[0]["vistorid"].ToString();
                        else custname = "0" + "|" + ds.Tables[0].Rows[0]["vistorid"].ToString() + "*" + custname;
                        callnum = ds.Tables[0].Rows[0]["callnum"].ToString();
                        remark = ds.Tables[0].Rows[0]["remark"].ToString();
                    }
                }
                return custname + "|" + callnum + "|" + remark;
            }
            else if ((phone.Length == 7 || phone.Length == 8))
            {
                string sql = "select name,vistorid,callnum,remark from tbl_vistor where Officephone = @phone or Officephone1 = @phone or Mobilephone = @phone or Mobilephone1 = @phone";
                OdbcParameter para = new OdbcParameter("phone", phone);

                ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, para);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        custname = ds.Tables[0].Rows[0]["name"].ToString();
                        if (custname == "") custname = "1" + "|" + ds.Tables[0].Rows[0]["vistorid"].ToString();
                        else custname = "0" + "|" + ds.Tables[0].Rows[0]["vistorid"].ToString() + "*" + custname;
                        callnum = ds.Tables[0].Rows[0]["callnum"].ToString();
                        remark = ds.Tables[0].Rows[0]["remark"].ToString();
                    }
                }
                return custname + "|" + callnum + "|" + remark;
            }

            return custname + "|" + callnum + "|" + remark;
        }

        public static DataSet GetChatList(string userID, string enterID, string groupIDs, ref string times)
        {
            DataSet ds = null;

            // The SQL is left with an open parenthesis after the recipient conditions; the group
            // clause or the plain ")" below closes it before ORDER BY. Rows match when the user is
            // the recipient, or the recipient is the literal '全体工号' and someone else sent the row.
            string sql = @" select enterid,type,(select id from tbl_user where logname=TBL_EnterChatList.userid and enterid=@enterid) sendid,(select name from tbl_user where logname=TBL_EnterChatList.userid and enterid=@enterid) sendname," +
@" userid,userid1,(select id from tbl_EnterGroup where groupname = TBL_EnterChatList.Userid1) groupid,content,fontcss,chattime,logdate from TBL_EnterChatList where chattime> @times and enterid=@enterid and (userid1=@userid" +
@" or (userid1='全体工号' and userid <>@userid) ";

            List<OdbcParameter> paras = new List<OdbcParameter>();
            paras.Add(new OdbcParameter("enterid", enterID));
            // A null times or userID is sent as an empty string, so the query still runs.
            paras.Add(new OdbcParameter("times", times ?? ""));
            paras.Add(new OdbcParameter("userid", userID ?? ""));

            // groupIDs is parsed as a quoted SQL-style list, so "'A','B'" becomes the names A and
            // B. Each name gets its own parameter, @group0, @group1 and so on, instead of being
            // placed in the SQL text.
            List<string> groups = (groupIDs != null && groupIDs != "") ? SplitSqlList(groupIDs) : new List<string>();
            if (groups.Count > 0)
            {
                StringBuilder names = new StringBuilder();
                for (int g = 0; g < groups.Count; g++)
                {
                    if (g > 0) names.Append(",");
                    names.Append("@group" + g);
                    paras.Add(new OdbcParameter("group" + g, groups[g]));
                }
                // Adds rows sent to any of the listed group names by someone other than the user,
                // then closes the condition group and sorts ascending so that the last row holds
                // the newest chattime.
                sql += " or (userid1 in (" + names.ToString() + ") and userid <>@userid) ) order by chattime asc";
            }
            else
            {
                sql += ") order by chattime asc";
            }

            // A failed query returns null and leaves times as it was, so the next poll fetches
            // from the same point.
            try
            {
                ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, paras.ToArray());
            }
            catch { return null; }
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // The watermark moves to the newest returned chattime at second precision, so the
                // next call asks only for rows after it.
                times = Convert.ToDateTime(ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1]["chattime"]).ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                // When there are no rows, the watermark moves forward to the server's current
                // local time.
                times = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            return ds;
        }
        /// <summary>
        /// Splits a comma list in which single quotes group text, a doubled quote inside quotes
        /// stands for one quote, and whitespace outside quotes is dropped. For example, "'A',
        /// 'B''s' , C" gives "A", "B's" and "C". Empty input gives one empty item, and a trailing
        /// comma gives an empty last item.
        /// </summary>
        private static List<string> SplitSqlList(string list)
        {
            List<string> items = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < list.Length; i++)
            {
                char c = list[i];
                if (c == '\'')
                {
                    // A quote followed by another quote while inside quotes is read as a literal
                    // quote, and the index skips the second one; any other quote opens or closes
                    // the quoted state.
                    if (quoted && i + 1 < list.Length && list[i + 1] == '\'') { sb.Append('\''); i++; }
                    else quoted = !quoted;
                }
                else if (c == ',' && !quoted) { items.Add(sb.ToString()); sb.Length = 0; }
                else if (quoted || !char.IsWhiteSpace(c)) sb.Append(c);
            }
            // The text after the last comma is always added, so the list has one more item than
            // there are unquoted commas.
            items.Add(sb.ToString());
            return items;
        }
        /// <summary>
        /// 系统版本返回
        /// </summary>
        /// <returns></returns>
        public static string SysVersion()
        {
            // Maps the Windows major.minor version: 5.0 to Win2000, 5.1 to WinXP, 5.2 to Win2003,
            // 6.0 to WinVista and 6.1 to Win7. Every other version, including 6.2 and later, gets
            // the default text.
            System.Version version = Environment.OSVersion.Version;
            string sysVersion = "";
            if (version.Major == 5 && version.Minor == 1)
            {
                sysVersion = "WinXP";
            }
            else if (version.Major == 5 && version.Minor == 2)
            {
                sysVersion = "Win2003";
            }
            else if (version.Major == 5 && version.Minor == 0)
            {
                sysVersion = "Win2000";
            }
            else if (version.Major == 6 && version.Minor == 0)
            {
                sysVersion = "WinVista";
            }
            else if (version.Major == 6 && version.Minor == 1)
            {
                sysVersion = "Win7";
            }
            else{
            sysVersion = "未知";
            }
            return sysVersion;
        }

        /// <summary>
        /// 微信接入扣费获取成功后输出tonken和服务时长(获取access_token)
        /// </summary>
        /// <returns></returns>
        public static string GetAccess_token()
        {//微信接入的appid和secret参数传值保存在配置文件里
            // Both the appid and secret settings must be non-empty before a request is made. When
            // either is empty, and whenever the request or the read throws, the method returns "".
            string appid = "";
            string secret = "";
            if (System.Configuration.ConfigurationSettings.AppSettings["appid"] != "")
            {
                appid = System.Configuration.ConfigurationSettings.AppSettings["appid"];
            }
            if (System.Configuration.ConfigurationSettings.AppSettings["secret"] != "")
            {
                secret = System.Configuration.ConfigurationSettings.AppSettings["secret"];
            }
            if (appid != "" & secret != "")
            {
                try
                {
                    // The appid and secret are sent as query parameters of a plain GET request.
                    string url = "http://wx.renrovel.com/default.aspx?appid=" + appid + "&secret=" + secret;
                    System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                    request.Method = "GET";

                    using (System.Net.WebResponse wr = request.GetResponse())//使用get方式发生请求
                    {
                        //接收返回的html数据流
                        System.Net.HttpWebResponse myResponse = (System.Net.HttpWebResponse)request.GetResponse();
                        // The response body is read as UTF-8 and returned as it is, with no
                        // parsing, so the caller must interpret the text.
                        System.IO.StreamReader sr = new System.IO.StreamReader(myResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                        string content = sr.ReadToEnd();
                        // Only the length of the returned text is logged, not its contents.
                        MyAccess.writeLogo("重新获取微信新的Token_ID", "结果content长度=" + content.Length.ToString());
                        try
                        {
                            return content;
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
