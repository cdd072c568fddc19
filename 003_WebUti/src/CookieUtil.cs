/*
 * Reads, writes and deletes browser cookies for the current ASP.NET request through
 * HttpContext.Current. Values are URL-encoded on write and URL-decoded as UTF-8 on read, so
 * GetCookieStr returns what the create methods stored. Most writers derive the cookie domain by
 * dropping the host's first label. The removal methods repeat that same derivation so that an
 * expiring cookie targets the domain the original was set on. The create methods that take a Uri
 * also copy each cookie into the request collection, so it can be read later in the same request.
 */
using System;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;

namespace WebUti
{
    public class CookieUtil
    {
        /// <summary>
        /// Every method goes through this property, so each needs a live request. Outside one,
        /// HttpContext.Current is null and any member that touches Request or Response throws.
        /// </summary>
        public static HttpContext Context
        {
            get
            {
                return HttpContext.Current;
            }
        }

        /// <summary>
        /// Cookie名称集
        /// </summary>
        public static string[] CookieNames = new string[] { "userid", "usergroups", "permission", "nickname", "gender", "points" };

        /// <summary>
        /// 取cookie数据，文本型
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        public static string GetCookieStr(string sName)
        {
            // A missing cookie yields an empty string, never null. A present one is trimmed before
            // it is decoded.
            string str = Context.Request.Cookies[sName] != null ? HttpUtility.UrlDecode(Context.Request.Cookies[sName].Value.Trim(), Encoding.UTF8) : "";
            return str;
        }

        /// <summary>
        /// 取cookie数据，int32型
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        public static Int32 GetCookieInt32(string sName)
        {
            try
            {
                // The parameter is reused to hold the cookie's text. A missing cookie, an empty
                // value, or text that int.Parse rejects (such as "abc" or a number beyond the
                // Int32 range) all end at the return 0 below.
                sName = GetCookieStr(sName);
                if (!string.IsNullOrEmpty(sName)) return int.Parse(sName);
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// 针对二级域名的，沿用一级域名的cookie，使用这个方法建立这个cookie
        /// </summary>
        /// <param name="cookie"></param>
        public static void ConfigDomainForSecondDomain(HttpCookie cookie)
        {
            // Takes the Host header, lowercases it and cuts off any port, so "Sub.Name.Tld:8080"
            // becomes "sub.name.tld".
            string host = Context.Request.ServerVariables["HTTP_HOST"].ToLower().Trim().Split(':')[0];
            if (host.IndexOf("localhost") == -1)
            {
                // Drops the first label but keeps its dot, so "sub.name.tld" gives ".name.tld" and
                // sibling subdomains share the cookie. Hosts containing "localhost" keep the
                // default domain.
                cookie.Domain = host.Substring(host.Split('.')[0].Length);
            }
        }

        /// <summary>
        /// 创建Cookie
        /// </summary>
        /// <param name="cookieNames">关键字数组</param>
        /// <param name="cookieValues">值数组</param>
        /// <param name="uri">地址</param>
        /// <param name="maxDaysForRememberMe">是否永久保存免登录</param>
        public static void CreateUserCookie(string[] cookieNames, object[] cookieValues, Uri uri, string maxDaysForRememberMe)
        {
            string host = uri.Host;
            string domain = null;
            // Hosts matching this dotted-number pattern get no Domain. Any other host loses its
            // first label, so "sub.name.tld" gives ".name.tld".
            if (!Regex.IsMatch(host, @"^\d{2,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
            {
                string head = host.Split('.')[0];
                domain = host.Substring(head.Length, host.Length - head.Length);
            }

            // Only used when remembering, in which case each cookie lives 365 days. Otherwise no
            // Expires is set and the browser keeps it as a session cookie.
            int maxDayExpires = 365;
            HttpCookie userCookie;
            // Names and values pair by index and the loop runs over the values, so cookieNames
            // must be at least as long as cookieValues or the name lookup throws.
            for (int x = 0; x < cookieValues.Length; x++)
            {
                userCookie = new HttpCookie(cookieNames[x]);
                userCookie.Value = HttpUtility.UrlEncode(cookieValues[x].ToString().Trim());
                if (domain != null) userCookie.Domain = domain;
                userCookie.Path = "/";
                // Only the presence of maxDaysForRememberMe matters; its text is never parsed as a
                // number of days.
                if (!string.IsNullOrEmpty(maxDaysForRememberMe)) userCookie.Expires = DateTime.Now.Add(new TimeSpan(maxDayExpires, 0, 0, 0));
                Context.Response.Cookies.Add(userCookie);
                // Without this line, GetCookieStr called later in the same request would still see
                // the old request cookies.
                Context.Request.Cookies.Set(userCookie); // 与 .NET 一样，本次请求随即可读到新 Cookie (Mono 不同步)
            }
            
        }

        /// <summary>
        /// Writes one cookie per column of the table's first row, using the column name as the
        /// cookie name. Other rows are ignored, and a table with no rows throws at Rows[0].
        /// </summary>
        public static void CreateUserCookie(DataTable t, Uri uri, string maxDaysForRememberMe)
        {
            string host = uri.Host;
            string domain = null;
            if (!Regex.IsMatch(host, @"^\d{2,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
            {
                string head = host.Split('.')[0];
                domain = host.Substring(head.Length, host.Length - head.Length);
            }

            int maxDayExpires = 365;
            HttpCookie userCookie;
            string n, v;
            for (int i = 0; i < t.Columns.Count; i++)
            {
                n = t.Columns[i].ColumnName;
                // The locked column is skipped in any letter case, so it never reaches the
                // browser.
                if (n.ToLower() == "locked") continue;
                v = t.Rows[0][i].ToString().Trim();
                userCookie = new HttpCookie(n);
                userCookie.Value = HttpUtility.UrlEncode(v);
                if (domain != null) userCookie.Domain = domain;
                userCookie.Path = "/";
                if (!string.IsNullOrEmpty(maxDaysForRememberMe)) userCookie.Expires = DateTime.Now.Add(new TimeSpan(maxDayExpires, 0, 0, 0));
                Context.Response.Cookies.Add(userCookie);
                Context.Request.Cookies.Set(userCookie); // 与 .NET 一样，本次请求随即可读到新 Cookie (Mono 不同步)
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        public static void Logout(string[] cookieNames, string domain)
        {
            // A caller-supplied domain is used exactly as given. Only null triggers derivation
            // from the current request URL, using the same first-label rule as CreateUserCookie.
            if (domain == null)
            {
                Uri uri = new Uri(Context.Request.Url.ToString());
                string host = uri.Host;
                if (!Regex.IsMatch(host, @"^\d{2,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
                {
                    string head = host.Split('.')[0];
                    domain = host.Substring(head.Length, host.Length - head.Length);
                }
            }

            for (int i = 0; i < cookieNames.Length; i++)
            {
                // Each removal is isolated, so a failure on one name does not stop the remaining
                // names from being expired.
                try
                {
                    RemoveSingleCookie(cookieNames[i], domain);
                }
                catch { }
            }

        }

        /// <summary>
        /// 退出
        /// </summary>
        public static void Logout(string[] cookieNames, Uri uri)
        {

            // Derives the domain from the given Uri instead of the current request; otherwise this
            // matches the other Logout.
            string host = uri.Host;
            string domain = null;
            if (!Regex.IsMatch(host, @"^\d{2,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
            {
                string head = host.Split('.')[0];
                domain = host.Substring(head.Length, host.Length - head.Length);
            }

            for (int i = 0; i < cookieNames.Length; i++)
            {
                try
                {
                    RemoveSingleCookie(cookieNames[i], domain);
                }
                catch { }
            }

        }

        public static void CreateSingleCookie(string cookieName, string cookieValue, string domain, int maxDayExpires)
        {
            // Unlike the other writers, the derived domain has its leading dot trimmed, so
            // "sub.name.tld" gives "name.tld".
            if (string.IsNullOrEmpty(domain))
            {
                Uri uri = new Uri(Context.Request.Url.ToString());
                string host = uri.Host;
                string head = host.Split('.')[0];
                domain = host.Substring(head.Length).TrimStart('.');
            }

            HttpCookie c = new HttpCookie(cookieName);
            c.Value = HttpUtility.UrlEncode(cookieValue);
            c.Domain = domain;
            c.Path = "/";
            // Zero or a negative count leaves Expires unset, which produces a session cookie.
            if (maxDayExpires > 0) c.Expires = DateTime.Now.Add(new TimeSpan(maxDayExpires, 0, 0, 0));
            // The cookie is added to the response only, so GetCookieStr in this same request does
            // not see the new value.
            Context.Response.Cookies.Add(c);
        }

        /// <summary>
        /// 清掉cookie，cookieName为cookie名
        /// </summary>
        /// <param name="cookieName"></param>
        public static void RemoveSingleCookie(string cookieName)
        {
            Uri uri = new Uri(Context.Request.Url.ToString());
            string host = uri.Host;
            string domain = null;
            if (!Regex.IsMatch(host, @"^\d{2,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
            {
                string head = host.Split('.')[0];
                domain = host.Substring(head.Length, host.Length - head.Length);
            }

            // Deletion works by sending a cookie with the same name, no value and an Expires one
            // day in the past, which makes the browser discard its copy. The Domain must match the
            // one the cookie was set with, hence the same derivation as in the create methods.
            HttpCookie cookie = new HttpCookie(cookieName, null);
            if (domain != null) cookie.Domain = domain;
            cookie.Expires = DateTime.Now.Add(new TimeSpan(-1, 0, 0, 0));
            Context.Response.Cookies.Add(cookie);
        }

        public static void RemoveSingleCookie(string cookieName, string domain)
        {
            // Only a null domain is derived from the current request; any other value is used as
            // given.
            if (domain == null)
            {
                Uri uri = new Uri(Context.Request.Url.ToString());
                string host = uri.Host;
                if (!Regex.IsMatch(host, @"^\d{2,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
                {
                    string head = host.Split('.')[0];
                    domain = host.Substring(head.Length, host.Length - head.Length);
                }
            }

            HttpCookie cookie = new HttpCookie(cookieName, null);
            if (domain != null) cookie.Domain = domain;
            cookie.Expires = DateTime.Now.Add(new TimeSpan(-1, 0, 0, 0));
            Context.Response.Cookies.Add(cookie);
        }

        public static void RemoveSingleCookie(string cookieName, Uri uri)
        {
            // Uses the same expiry technique as the single-argument overload, with the domain
            // taken from the given Uri.
            string host = uri.Host;
            string domain = null;
            if (!Regex.IsMatch(host, @"^\d{2,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$"))
            {
                string head = host.Split('.')[0];
                domain = host.Substring(head.Length, host.Length - head.Length);
            }

            HttpCookie cookie = new HttpCookie(cookieName, null);
            if (domain != null) cookie.Domain = domain;
            cookie.Expires = DateTime.Now.Add(new TimeSpan(-1, 0, 0, 0));
            Context.Response.Cookies.Add(cookie);
        }

    }
}
