// 替身 (stand-in): Microsoft.JScript.GlobalObject, which Mono does not ship.
// Only the member the site calls: encodeURIComponent, as JScript's global function does it
// (UTF-8 bytes; letters, digits and - _ . ! ~ * ' ( ) stay, every other byte becomes %XX).
using System.Text;

namespace Microsoft.JScript
{
    public class GlobalObject
    {
        public static string encodeURIComponent(object uriString)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(uriString == null ? "undefined" : uriString.ToString()))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!~*'()".IndexOf(c) >= 0)
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
