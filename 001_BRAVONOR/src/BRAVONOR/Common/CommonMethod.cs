using System;
using System.Data;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MySql.Data.MySqlClient;

/// <summary>
/// Shortcuts of the pages: SQL through MyEnum.DBDB, an HTTP GET, and small conversions.
/// </summary>
public static class CommonMethod
{
    public static DataSet ExecuteDataSet(string sql)
    {
        return MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql);
    }

    public static DataSet ExecuteDataSetnew(string sql, params MySqlParameter[] parms)
    {
        return MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, parms);
    }

    public static int EexcuteSql(string sql)
    {
        return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql);
    }

    public static DataTable GetDataTable(string sql)
    {
        return ExecuteDataSet(sql).Tables[0];
    }

    public static DataTable GetDataTable_Parms(string sql, MySqlParameter[] parms)
    {
        return ExecuteDataSetnew(sql, parms).Tables[0];
    }

    /// <summary>GETs url and decodes the body with the named charset.</summary>
    public static string httpgetjson(string url, string encoding)
    {
        using (WebClient client = new WebClient())
        {
            client.Encoding = Encoding.GetEncoding(encoding);
            return client.DownloadString(url);
        }
    }

    public static string DecryptText(string strText)
    {
        return new BRAVONOR.sendmsg().DecryptText(strText);
    }

    public static string HashMD5(string str)
    {
        return BRAVONOR.HttpUtils.HttpUtils.GetMD5(str);
    }

    public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
        return true;
    }

    /// <summary>Unix time in seconds, as a string, to local time.</summary>
    public static DateTime ConvertStringToDateTime(string timeStamp)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(long.Parse(timeStamp)).ToLocalTime();
    }

    /// <summary>Unix time of a date: 13 digits gives milliseconds, otherwise seconds.</summary>
    public static long ConvertDateTimeToInt(DateTime time, int length)
    {
        return length == 13 ? BRAVONOR.Common.Com.DateTimeToLongTimeStamp(time) : BRAVONOR.Common.Com.DateTimeToTimeStamp(time);
    }
}
