/*
 * Wraps HttpWebRequest for simple GET and form-encoded POST calls, each returning the response
 * body as UTF-8 text, and adds two signing helpers. StortJson flattens a JSON object into
 * key=value pairs in sorted key order, skips sign, and appends a key read from the VisitorToken
 * app setting. GetMD5 hashes a string to lowercase hex. Get lets exceptions reach its caller,
 * while Post logs every failure and returns an empty string, so callers of Post must treat "" as
 * failure.
 */
using BRAVONOR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace BRAVONOR.HttpUtils
{
    public class HttpUtils
    {
        /// <summary>
        /// get请求
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        public static string Get(string Url)
        {
            //请求地址
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            // Without a proxy, requests go straight to the host even when a system proxy is
            // configured.
            request.Proxy = null;
            request.KeepAlive = false;
            request.Method = "GET";
            request.ContentType = "application/json; charset=UTF-8";
            // Only gzip bodies are decompressed automatically; any other content encoding is read
            // as raw bytes.
            request.AutomaticDecompression = DecompressionMethods.GZip;
            // GetResponse throws WebException on a connection failure or a non-success status, and
            // Get does not catch it, so the caller receives the exception.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            //请求数据流
            #region
            Stream stream = response.GetResponseStream();
            //请求的数据
            StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
            var json = streamReader.ReadToEnd();
            streamReader.Close();
            stream.Close();

            if (response != null)
            {
                response.Close();
            }
            if (request != null)
            {
                request.Abort();
            }
            return json;
            #endregion
        }
        /// <summary>
        /// post方式http请求
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="Data"></param>
        /// <param name="timeoutMs"></param>
        /// <returns></returns>
        public static string Post(string Url, string Data, int timeoutMs = 10000)
        {
            
            HttpWebRequest request = null;
            // Started before the request so that the failure log can report how long the call ran,
            // including any time spent waiting for a timeout.
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                //请求地址
                request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Proxy = null;    // 取消代理
                // Turns off the Expect: 100-continue handshake, so the body is sent with the
                // headers instead of after a go-ahead from the server.
                request.ServicePoint.Expect100Continue = false;
                // Timeout covers obtaining the request stream and the response, and
                // ReadWriteTimeout covers each stream read or write. Both default to 10000 ms,
                // which is 10 seconds.
                request.Timeout = timeoutMs;    // 设置连接超时
                request.ReadWriteTimeout = timeoutMs;   // 设置写入/读取超时
                request.KeepAlive = true;
                //请求数据
                byte[] tmpBytes = Encoding.UTF8.GetBytes(Data);
                // ContentLength must be the UTF-8 byte count, not Data.Length. For example, four
                // Chinese characters take three bytes each, so they produce 12 bytes.
                request.ContentLength = tmpBytes.Length;
                //将请求数据写入流
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(tmpBytes, 0, tmpBytes.Length);
                }
                //响应数据
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                // Timeouts, non-success statuses and a null Data all end up here. Each is logged
                // with the URL and the elapsed time and becomes an empty string.
                MyAccess.WriteLog("——Post()异常——", "——Url：" + Url + "——耗时：" + sw.ElapsedMilliseconds + "ms——原因：" + ex.Message, "Server", null);
                return "";
            }
            finally
            {
                if (request != null)
                {
                    // Runs on both paths; on success the body has already been fully read by this
                    // point.
                    request.Abort();
                }
            }
        }



        //将原Json数据按字典排序拼接
        public static string StortJson(string json)
        {
            // Values are read as strings, so nested objects or arrays make this throw. Keys come
            // out sorted, for example {"b":"2","a":"1","sign":"x"} gives a=1&b=2& before the key
            // pair.
            var dictPara = JsonConvert.DeserializeObject<SortedDictionary<string, string>>(json);

            string str = string.Empty;
            foreach (KeyValuePair<string, string> d in dictPara)
            {
                if (d.Key != "sign")
                {
                    str += d.Key + "=" + d.Value + "&";
                }

            }
            // A missing VisitorToken setting throws NullReferenceException at ToString. The key
            // pair is always last and has no trailing &, while every earlier pair keeps its &.
            str += "key=" + ConfigurationManager.AppSettings["VisitorToken"].ToString();

            return str;
        }
        public static string GetMD5(string myString)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] byteArrayData = System.Text.Encoding.UTF8.GetBytes(myString);
            byte[] targetData = md5.ComputeHash(byteArrayData);
            // Starts as null; concatenating null with a string yields that string, so the first
            // byte is appended normally.
            string byte2String = null;

            for (int i = 0; i < targetData.Length; i++)
            {
                // Each of the 16 MD5 bytes becomes two lowercase hex digits, so the result always
                // has 32 characters.
                byte2String += targetData[i].ToString("x2");
            }
            return byte2String;
        }
    }
}
