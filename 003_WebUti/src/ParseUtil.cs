/*
 * Turns request data and loose input values into strings or checks: server paths, SQL condition
 * text, user agent details, inline CSS styles, domain URLs and IPv4 addresses. Every method is
 * static and stands alone, and none of them keeps state between calls. Path,
 * AnalysisOperatingSystemInfo and GetOperatingSystemInfo read the current request through
 * HttpContext when they need server or header data, so those calls must run inside a request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Text;

namespace WebUti
{
    /// <summary>
    /// 转换工具
    /// </summary>
    public class ParseUtil
    {
        /// <summary>
        /// http请求上下文
        /// </summary>
        public static System.Web.HttpContext Context
        {
            get
            {
                return System.Web.HttpContext.Current;
            }
        }
        /// <summary>
        /// 判断路径是否为本地路径，如果不是则使用服务器虚拟路径转换为本地路径 
        /// </summary>
        /// <param name="path">服务器路径</param>
        /// <returns>本地文件使用的路径</returns>
        public static string Path(string path)
        {
            // A drive-letter path such as "C:\data", or one under the site's own folder or the temp folder, counts as local;
            // anything else, including a UNC path, is mapped through the current request's server.
            if (!Regex.IsMatch(path, @"^[A-Za-z]:\\") && !path.StartsWith(System.Web.HttpRuntime.AppDomainAppPath) && !path.StartsWith(System.IO.Path.GetTempPath()))//是否是本地文件路径?
                path = System.Web.HttpContext.Current.Server.MapPath(path);
            // A path that already counts as local is returned unchanged.
            return path;
        }
        /// <summary>
        /// 追加sql条件语句中的and查询
        /// </summary>
        /// <param name="old_query">旧语句</param>
        /// <param name="new_query">追加的语句</param>
        /// <returns>合并后的sql字符串</returns>
        public static string SqlQuery(string old_query, string new_query)
        {
            // Null also counts as empty. SqlQuery("", "a=1") gives "a=1", and SqlQuery("a=1",
            // "b=2") gives "a=1 AND b=2". Both parts are joined as plain text.
            if (string.IsNullOrEmpty(old_query))
                return new_query;
            else
                return old_query + " AND " + new_query;
        }
        /// <summary>
        /// 解析操作系统信息
        /// </summary>
        /// <param name="browser">IE浏览器版本</param>
        /// <param name="system">操作系统的名称和版本</param>
        /// <param name="screenSize">屏幕宽度和高度得分辨率</param>
        /// <param name="dotNetCLRs">.NET CLR运行库的版本</param>
        /// <param name="userAgentObject">相应浏览器的基本信息</param>
        public static void AnalysisOperatingSystemInfo(out string browser, out string system, out string screenSize, out string dotNetCLRs, object userAgentObject)
        {
            // Every out value starts as null, so a branch that finds no match leaves that value
            // null. For example, "MSIE" followed by text the version pattern cannot match leaves
            // browser null.
            browser = null;
            system = null;
            screenSize = null;
            dotNetCLRs = null;
            // A null argument or one that is not a string becomes null here, which makes the
            // method fall back to the current request's User-Agent header.
            string userAgent = userAgentObject as string;
            if (string.IsNullOrEmpty(userAgent))
                userAgent = (Context.Request.ServerVariables["Http_User_Agent"] ?? "").Trim();
            MatchCollection m = null;
            // Only the first browser test that matches is used, and the tests are case-sensitive,
            // so an agent that contains both "MSIE" and "Firefox" counts as MSIE.
            if (Regex.IsMatch(userAgent, "MSIE"))
            {
                m = new System.Text.RegularExpressions.Regex(@"MSIE \w\.(\w+)").Matches(userAgent);
                // The loop keeps only the last match. Groups[0] is the whole match, for example
                // "MSIE 8.0" from "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 5.1)".
                foreach (Match item in m)
                    browser = item.Groups[0].Value;
                if (!string.IsNullOrEmpty(browser))
                {
                    // A version not listed here, such as "MSIE 9.0", keeps the raw matched text.
                    switch (browser)
                    {
                        case "MSIE 8.0": browser = "Internet Explorer 8.0"; break;
                        case "MSIE 7.0": browser = "Internet Explorer 7.0"; break;
                        case "MSIE 6.0": browser = "Internet Explorer 6.0"; break;
                        case "MSIE 6D.0": browser = "Internet Explorer 6.0b"; break;
                        case "MSIE 5.5": browser = "Internet Explorer 5.5"; break;
                        case "MSIE 5.01": browser = "Internet Explorer 5.01"; break;
                        case "MSIE 5.0": browser = "Internet Explorer 5.0"; break;
                        case "MSIE 4.0": browser = "Internet Explorer 4.0"; break;
                    }
                }
            }
            else if (Regex.IsMatch(userAgent, "NetCaptor"))
            {
                // The dot before \w+ is not escaped, so it matches any one character.
                m = new System.Text.RegularExpressions.Regex(@"(NetCaptor \d\.\d.\w+)").Matches(userAgent);
                foreach (Match item in m)
                    browser = item.Groups[0].Value;
            }
            else if (Regex.IsMatch(userAgent, "MyIe"))
            {
                m = new System.Text.RegularExpressions.Regex(@"(MyIe \w+\.\w+)").Matches(userAgent);
                foreach (Match item in m)
                    browser = item.Groups[0].Value;
            }
            else if (Regex.IsMatch(userAgent, "Firefox"))
            {
                m = new System.Text.RegularExpressions.Regex(@"(Firefox\/[\.\w]+)").Matches(userAgent);
                foreach (Match item in m)
                    browser = item.Groups[0].Value;
            }
            else if (Regex.IsMatch(userAgent, "Netscape"))
            {
                // For Netscape and Mozilla, only a fixed name is set and no version is pulled out.
                browser = "Netscape";
            }
            else if (Regex.IsMatch(userAgent, "rv:"))
            {
                browser = "Mozilla";
            }
            else
            {
                browser = "Unknown";
            }
            if (Regex.IsMatch(userAgent, @"Windows NT \d+\.\d+"))
            {
                // The match keeps only the "NT x.y" part. For example, "Windows NT 5.1" gives "NT
                // 5.1".
                m = new System.Text.RegularExpressions.Regex(@"(NT \d+\.\d+)").Matches(userAgent);
                foreach (Match item in m)
                    system = item.Groups[0].Value;
                // The mapping runs only when browser is not null or empty. Otherwise, and for any
                // number not listed, system keeps the raw "NT x.y" text.
                if (!string.IsNullOrEmpty(browser))
                {
                    switch (system)
                    {
                        case "NT 5.1": system = "Windows XP"; break;
                        case "NT 6.1": system = "Windows Server 2008"; break;
                        case "NT 7.1": system = "Windows Server 2012"; break;
                        case "NT 6.0": system = "Windows Vista"; break;
                        case "NT 5.2": system = "Windows Server 2003"; break;
                        case "NT 5.0": system = "Windows 2000"; break;
                    }
                }
            }
            else if (Regex.IsMatch(userAgent, "Tel"))
            {
                // These tests are case-sensitive, so "linux" and "unix" match only lower-case
                // text, and only the first test that matches sets system.
                system = "Telport";
            }
            else if (Regex.IsMatch(userAgent, "webzip"))
            {
                system = "webzip";
            }
            else if (Regex.IsMatch(userAgent, "flashget"))
            {
                system = "flashget";
            }
            else if (Regex.IsMatch(userAgent, "offline"))
            {
                system = "offline";
            }
            else if (Regex.IsMatch(userAgent, "unix"))
            {
                system = "Unix";
            }
            else if (Regex.IsMatch(userAgent, "linux"))
            {
                system = "Linux";
            }
            else if (Regex.IsMatch(userAgent, "SunOS"))
            {
                system = "SunOS";
            }
            else if (Regex.IsMatch(userAgent, "BSD"))
            {
                system = "BSD";
            }
            else if (Regex.IsMatch(userAgent, "Mac"))
            {
                system = "Mac";
            }
            else
            {
                system = "Unknown";
            }
            // Each ".NET CLR" entry is wrapped in its own div, and the divs are joined in the
            // order they appear. With no entry, dotNetCLRs stays null.
            if (Regex.IsMatch(userAgent, @"\.NET CLR ([\w\.]+)"))
            {
                m = new System.Text.RegularExpressions.Regex(@"\.NET CLR ([\w\.]+)").Matches(userAgent);
                foreach (Match item in m)
                    dotNetCLRs = dotNetCLRs + "<div class=\"dotNetCLR\">" + item.Groups[0].Value + "</div>";
            }
            // screenSize receives the text before the first ';'. For "Mozilla/4.0 (compatible;
            // MSIE 8.0)" that is "Mozilla/4.0 (compatible", and an agent with no ';' is returned
            // whole.
            screenSize = userAgent.Split(';')[0];
        }
        /// <summary>
        /// 获取操作系统信息
        /// </summary>
        /// <param name="userAgent">当前请求的浏览器信息</param>
        /// <returns>返回浏览器信息字符串</returns>
        public static string GetOperatingSystemInfo(string userAgent)
        {
            // The OS name is worked out only when no agent is passed, from the request's agent, and
            // returned; a given agent string is returned as it is.
            if (string.IsNullOrEmpty(userAgent))
            {
                StringBuilder oString = new StringBuilder();
                // The name is taken from the request's header, not from the parameter, and a
                // missing header becomes "".
                userAgent = (Context.Request.ServerVariables["Http_User_Agent"] ?? "").Trim();
                // Only the first test that matches appends a name, and the tests are
                // case-sensitive. For example, "Windows NT 5.2" yields "Windows 2003".
                if (Regex.IsMatch(userAgent, @"NT 5\.1"))
                    oString.Append("Windows XP");
                else if (Regex.IsMatch(userAgent, @"NT 5\.2"))
                    oString.Append("Windows 2003");
                else if (Regex.IsMatch(userAgent, @"NT 5\.0"))
                    oString.Append("Windows 2000");
                else if (Regex.IsMatch(userAgent, @"NT 4\.0"))
                    oString.Append("Windows NT");
                else if (Regex.IsMatch(userAgent, @"9x"))
                    oString.Append("Win32");
                else if (Regex.IsMatch(userAgent, @"Linux"))
                    oString.Append("Linux");
                else if (Regex.IsMatch(userAgent, @"SunOS"))
                    oString.Append("SunOS");
                else if (Regex.IsMatch(userAgent, @"Mac"))
                    oString.Append("Mac");
                else if (Regex.IsMatch(userAgent, @"Linux"))
                    oString.Append("Linux");
                // When the first tests find no name, the second ones give it, so the text holds
                // one name.
                else if (Regex.IsMatch(userAgent, @"MSIE 7\.0"))
                    oString.Append("Windows XP");
                else if (Regex.IsMatch(userAgent, @"NT 4.0"))
                    oString.Append("Windows NT");
                else if (Regex.IsMatch(userAgent, @"NT 5.0"))
                    oString.Append("Windows 2000");
                else if (Regex.IsMatch(userAgent, @"9x"))
                    oString.Append("Win32");
                else if (Regex.IsMatch(userAgent, @"Linux"))
                    oString.Append("Linux");
                else if (Regex.IsMatch(userAgent, @"SunOS"))
                    oString.Append("SunOS");
                else if (Regex.IsMatch(userAgent, @"Mac"))
                    oString.Append("Mac");
                else if (Regex.IsMatch(userAgent, @"Linux"))
                    oString.Append("Linux");
                else
                    oString.Append("unknown");
                return oString.ToString();
            }
            // A non-empty argument is returned exactly as it was passed in.
            return userAgent;
        }
        /// <summary>
        /// 解析字符的样式,返回形如 style="font-size:14px;font-family:微软雅黑;"的字符串
        /// </summary>
        /// <param name="foreColor">前景色</param>
        /// <param name="backColor">背景色</param>
        /// <param name="fontBold">字体是否加粗</param>
        /// <param name="cssText">自定义的样式</param>
        /// <returns></returns>
        public static string ParseCustomizeFontStyle(string foreColor, string backColor, bool fontBold, string cssText)
        {
            bool isExistSetting = false;
            // The colour parts are compared with "" and not with null. A null colour therefore
            // produces "color:;", and a null cssText throws at the Trim call below.
            string[] settings = new string[] {
                foreColor != "" ? "color:" + foreColor + ";" : "",
                backColor != "" ? "background-color:" + backColor + ";" : "",
                fontBold ? "font-weight:bold;" : "",
                cssText
            };
            foreach (string str in settings)
            {
                // An entry that is only whitespace does not count, so a blank cssText on its own
                // produces no style attribute.
                if (!str.Trim().Equals(""))
                {
                    isExistSetting = true;
                    break;
                }
            }
            // ("red", "", true, "") gives ` style="color:red;font-weight:bold;"`. The leading
            // space lets the result be appended straight after a tag name.
            return isExistSetting ? " style=\"" + string.Join("", settings) + "\"" : "";
        }

        /// <summary>
        /// 域名过滤
        /// </summary>
        /// <param name="domain">要过滤的域名源</param>
        /// <returns>过滤后的域名</returns>
        public static string ParseDomain(object domain)
        {
            // The input is lower-cased, trimmed and stripped of apostrophes before any test. A
            // null domain throws here, outside the try block.
            string domainUrl = domain.ToString().ToLower().Trim().Replace("'", "");
            try
            {
                if (!Regex.IsMatch(domainUrl, @"^(https?|ftp|news)://.+", RegexOptions.IgnoreCase))
                    domainUrl = "http://" + domainUrl;
                // A URL with no host text between "://" and the first slash is cleared here.
                if (!Regex.IsMatch(domainUrl, @"^(https?|ftp|news)://(?<domain>[^/]+)(/|$)", RegexOptions.IgnoreCase))
                    domainUrl = "";
                if (domainUrl.Length > 11)
                {
                    string scheme = domainUrl.Substring(0, domainUrl.IndexOf("://") + 3); //保留原协议 (http/https/ftp/news)
                    domainUrl = domainUrl.Substring(scheme.Length);
                    if (domainUrl.IndexOf("/") > -1)  //截取url
                        domainUrl = domainUrl.Split('/')[0];
                    domainUrl = scheme + domainUrl;
                    if (!Regex.IsMatch(domainUrl, @"^(https?|ftp|news):\/\/(.+?)\.(com(\.cn)?|cn|net(\.cn)?|org(\.cn)?|gov\.cn|com\.cn|cc|info|biz|mobi|asia|中国|公司|网络)", RegexOptions.IgnoreCase))
                        domainUrl = "";//无效地址
                }
                else
                    domainUrl = "";
            }
            catch
            {
                // Any exception thrown inside the try block turns the result into "".
                domainUrl = "";
            }
            return domainUrl.Trim();
        }
        /// <summary>
        /// ip地址合法性
        /// </summary>
        /// <param name="ipAddress">ip地址</param>
        /// <returns>是则返回true,否则返回false</returns>
        public static bool IsValidIpAddress(object ipAddress)
        {
            return Regex.IsMatch(ipAddress.ToString(), @"^(([0-1]?[0-9]{1,2}\.)|(2[0-4][0-9]\.)|(25[0-5]\.)){3}(([0-1]?[0-9]{1,2})|(2[0-4][0-9])|(25[0-5]))$");
        }
        /// <summary>
        /// 文本样式化
        /// </summary>
        /// <param name="title">样式化的文本</param>
        /// <param name="oForeColor">前景色</param>
        /// <param name="oBackColor">背景色</param>
        /// <param name="oFontBold">是加粗</param>
        /// <param name="oCssText">扩展的自定义样式</param>
        /// <returns>放回样式化后的文本</returns>
        public static string ParseTextStyleSheet(string title, object oForeColor, object oBackColor, object oFontBold, object oCssText)
        {
            // oFontBold must be a boxed bool, or the cast throws. The three other objects must not
            // be null, because ToString is called on each of them.
            bool fontBold = (bool)oFontBold;
            string foreColor = oForeColor.ToString().Trim(), backColor = oBackColor.ToString().Trim(), cssText = oCssText.ToString().Trim();
            // style stays null until a part is added, and += on a null string adds to an empty
            // one. A back colour alone therefore gives "background-color:x;".
            string style = null;
            if ("" != foreColor) style = "color:" + foreColor + ";";
            if ("" != backColor) style += "background-color:" + backColor + ";";
            if (fontBold) style += "font-weight:bold;";
            if ("" != cssText) style += cssText;
            // With no style parts at all, the title is returned unwrapped. In both cases the title
            // is inserted without HTML encoding.
            if (null != style)
                return "<span style=\"" + style + "\">" + title + "</span>";
            else
                return title;
        }
    }
}
