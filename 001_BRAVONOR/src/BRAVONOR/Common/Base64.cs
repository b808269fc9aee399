using System;
using System.Text;

/// <summary>
/// Base64 of UTF-8 text, as file names travel in upload and download links.
/// </summary>
public static class Base64
{
    public static string base64code(string str)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
    }

    /// <summary>A '+' that came through URL decoding as a space counts as '+'.</summary>
    public static string base64decode(string str)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(str.Replace(' ', '+')));
    }
}
