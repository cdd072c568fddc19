/*
 * Lists the contents of the ASP.NET application cache, the request's cookies or the current
 * session as HTML table rows, and clears cache entries on request. Page_Load stores the act query
 * value in m_Action and, for any non-empty value, calls DeleteAllCache, which only acts on
 * delAllCache and delSingleCache. DataListShow then reads the same m_Action to choose which list
 * to write, so Page_Load must run first. Each list method writes raw <tr> markup into the response
 * with HTML-encoded values. The cache list links each entry back to this page with
 * act=delSingleCache.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using WebUti;

namespace PrilaRio._SA.MgmtBasicinfo
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Raw act query value. It is null when the parameter is absent, and DataListShow treats
        /// that like any unknown value.
        /// </summary>
        private string m_Action;

        protected void Page_Load(object sender, EventArgs e)
        {
            m_Action = Request.QueryString["act"];
            
            if (!string.IsNullOrEmpty(m_Action))
            {
                DeleteAllCache();
            }
        }

        /// <summary>
        /// Anything other than cookielist or sessionlist falls back to the cache list, including
        /// the delete actions and a missing act.
        /// </summary>
        protected void DataListShow()
        {
            switch (m_Action)
            {
                case "cookielist":
                    CookieList();
                    break;
                case "sessionlist":
                    SessionList();
                    break;
                default:
                    CacheList();
                    break;
            }
        }

        private void DeleteAllCache()
        {
            // Other non-empty act values, such as cookielist, leave this method without output or
            // message.
            if ("delAllCache" == m_Action || "delSingleCache" == m_Action)
            {
                string message = "参数无效";
                if ("delAllCache" == m_Action)
                {
                    int RemovedCount = 0;
                    foreach (DictionaryEntry DE in Cache)
                    {
                        string KeyName = DE.Key.ToString();
                        // The RewriterConfig entry is skipped in both delete paths, so a bulk
                        // delete never removes it.
                        if (KeyName == "RewriterConfig") continue;
                        Cache.Remove(KeyName);
                        RemovedCount++;
                    }
                    // Cache.Count is read after the loop, so it reports the entries left over.
                    // With five entries including RewriterConfig and nothing added meanwhile,
                    // RemovedCount is 4 and the count shown is 1.
                    message = "合计 " + Cache.Count + " 个缓存，共删除了 " + RemovedCount + " 个缓存";
                }
                else if ("delSingleCache" == m_Action)
                {
                    // A request without a key parameter makes Trim throw on the null value. A
                    // request naming RewriterConfig returns before any message is shown.
                    string KeyName = Request.QueryString["key"].Trim();
                    if (KeyName == "RewriterConfig") return;
                    Cache.Remove(KeyName);
                    message = "缓存 " + HttpUtility.HtmlEncode(KeyName) + " 已删除。";
                }
                MessageUtil.Warning(message, message, "?Delete=Succeeded", 0);
            }
        }

        private void CacheList()
        {
            Response.Write("<tr align=\"center\" style=\"color:#FFFFCC;background-color:#799AE1;font-weight:bold;\">");
            Response.Write("<td>缓存名称</td>");
            Response.Write("<td>缓存大小</td>");
            Response.Write("<td>缓存时间</td>");
            Response.Write("<td>清除缓存</td>");
            Response.Write("</tr>");
            
            int intMainCacheExpires = CacheUtil.MainCacheExpires;

            foreach (DictionaryEntry DE in Cache)
            {
                string KeyName = DE.Key.ToString();
                int KeyValueSize = DE.Value.ToString().Length;

                Response.Write("<tr>");
                Response.Write("<td>" + HttpUtility.HtmlEncode(KeyName) + "</td>");
                // Both figures come from the character length of the value's string form, using
                // integer division: a 1500-character string shows 1 and 1500.
                Response.Write("<td>" + (KeyValueSize/1024) + "MB / " + KeyValueSize + "KB</td>");
                Response.Write("<td>" + intMainCacheExpires + " 秒</td>");
                // The key is URL-encoded for the query string and then attribute-encoded for the
                // href, so delSingleCache gets the original key back from Request.QueryString.
                Response.Write("<td><a href=\"?act=delSingleCache&key=" + HttpUtility.HtmlAttributeEncode(Server.UrlEncode(KeyName)) + "\">删除</a></td>");
                Response.Write("</tr>"); 
            }
        }

        private void CookieList()
        {
            Response.Write("<tr align=\"center\" style=\"color:#FFFFCC;background-color:#799AE1;font-weight:bold;\">");
            Response.Write("<td>Name</td>");
            Response.Write("<td>Value</td>");
            Response.Write("<td>Expires</td>");
            Response.Write("<td>Domain</td>");
            Response.Write("<td title=\"是否具有子键\">HasKeys</td>");
            Response.Write("<td title=\"是否可通过客户端脚本访问\">HttpOnly</td>");
            Response.Write("<td>Path</td>");
            Response.Write("<td title=\"获取单个 Cookie 对象所包含的键值对的集合\">Values</td>");
            Response.Write("<td title=\"是否使用安全套接字层(SSL，即通过HTTPS) 传输 Cookies\">Secure</td>");
            Response.Write("</tr>");

            HttpCookieCollection HCC = Request.Cookies;
            int CookieCount = HCC.Count;

            for (int i = 0; i < CookieCount; i++)
            {
                Response.Write("<tr>");
                Response.Write("<td>"+HttpUtility.HtmlEncode(HCC[i].Name)+"</td>");
                // The cookie value is URL-decoded before HTML encoding, so percent-escaped text is
                // shown in readable form.
                Response.Write("<td>"+HttpUtility.HtmlEncode(Server.UrlDecode(HCC[i].Value))+"</td>");
                Response.Write("<td>"+HCC[i].Expires+"</td>");
                Response.Write("<td>"+HttpUtility.HtmlEncode(HCC[i].Domain)+"</td>");
                Response.Write("<td>"+HCC[i].HasKeys+"</td>");
                Response.Write("<td>"+HCC[i].HttpOnly+"</td>");
                Response.Write("<td><a href=\"" + HttpUtility.HtmlAttributeEncode(HCC[i].Path) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(HCC[i].Path) + "</a></td>");
                Response.Write("<td>"+HCC[i].Values.Count+"</td>");
                Response.Write("<td>"+HCC[i].Secure+"</td>");
                Response.Write("</tr>");  
            }
        }

        private void SessionList()
        {
            Response.Write("<tr align=\"center\" style=\"color:#FFFFCC;background-color:#799AE1;font-weight:bold;\">");
            Response.Write("<td>Session Key</td>");
            Response.Write("<td>Session Value</td>");
            Response.Write("</tr>");

            foreach (string Key in Session.Keys)
            {
                Response.Write("<tr>");
                Response.Write("<td>"+HttpUtility.HtmlEncode(Convert.ToString(Key))+"</td>");
                // Convert.ToString turns a null session value into an empty string, so HtmlEncode
                // gets a string here.
                Response.Write("<td>"+HttpUtility.HtmlEncode(Convert.ToString(Session[Key]))+"</td>");
                Response.Write("</tr>");
            }
        }
    }
}
