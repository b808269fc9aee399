/// <summary>
/// The pages' log: appends to the daily log file that ImClient.WriteLog keeps; never throws.
/// </summary>
public static class MyAccess
{
    public static void WriteLog(string title, string info, string category = "Server", string level = null)
    {
        ImClient.WriteLog(title, info, category, level);
    }

    public static void writeLogo(string title, string info)
    {
        WriteLog(title, info);
    }
}
