using System.Text;

/// <summary>
/// Writes text as HTML numeric character references, so it survives inside the widgets' script strings.
/// </summary>
public static class CoderUtils
{
    public static string string2ASCII(string str)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in str ?? "")
            sb.Append("&#").Append((int)c).Append(';');
        return sb.ToString();
    }
}
