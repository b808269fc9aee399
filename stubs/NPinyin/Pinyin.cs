// Stand-in for the NPinyin package (not served here): only GetInitials, which AppGeTuiHelper calls.
// It maps each GB2312 level-1 Chinese character to its pinyin initial by the character's place
// in the GB2312 table (sorted by pinyin); other characters are kept, letters upper-cased.
using System.Text;

namespace NPinyin
{
    public static class Pinyin
    {
        private static readonly int[] Starts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public static string GetInitials(string text)
        {
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? "")
            {
                byte[] b = gb2312.GetBytes(c.ToString());
                int code = b.Length == 2 ? b[0] * 256 + b[1] : 0;
                int i = Starts.Length - 1;
                while (i > 0 && code < Starts[i - 1])
                    i--;
                sb.Append(code >= Starts[0] && code < Starts[Starts.Length - 1] ? Letters[i - 1] : char.ToUpperInvariant(c));
            }
            return sb.ToString();
        }
    }
}
