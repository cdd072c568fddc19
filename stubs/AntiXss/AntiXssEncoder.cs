// 替身 (stand-in): System.Web.Security.AntiXss.AntiXssEncoder, absent from Mono's System.Web.
// Compiled into Site.dll, where it takes the place of the framework type (warning CS0436).
// Only the member the site calls: CssEncode. Letters and digits stay; every other character
// becomes a CSS escape: a backslash and six hex digits.
using System.Text;

namespace System.Web.Security.AntiXss
{
    public class AntiXssEncoder
    {
        public static string CssEncode(string input)
        {
            if (string.IsNullOrEmpty(input)) return string.Empty;
            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                    sb.Append(c);
                else
                    sb.Append('\\').Append(((int)c).ToString("X6"));
            }
            return sb.ToString();
        }
    }
}
