using System.Text;

/// <summary>
/// Text conversions of the stored data: GB2312 bytes carried as ISO-8859-1 characters and back,
/// and Base64 text.
/// </summary>
public static class MyCode
{
    private static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");
    private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

    public static string gb2312_iso8859(string str)
    {
        return str == null ? null : Latin1.GetString(Gb2312.GetBytes(str));
    }

    public static string iso8859_gb2312(string str)
    {
        return str == null ? null : Gb2312.GetString(Latin1.GetBytes(str));
    }

    public static string ConvertBaseStr(string str)
    {
        return Base64.base64code(str);
    }

    /// <summary>Decodes Base64 text; "" when the text is not Base64.</summary>
    public static string ConverStrByBaseStr(string str)
    {
        try
        {
            return Base64.base64decode(str);
        }
        catch (System.FormatException)
        {
            return "";
        }
    }
}
