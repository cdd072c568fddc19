/*
 * Writes the visitor's IP region and, when an "ip" query value is given, the region of that
 * address too, each followed by the HTML-encoded address.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using WebUti;

namespace PrilaRio.Tools.IPSearch
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            SelectRegionByIpAddress();
        }

        protected void SelectRegionByIpAddress() {
            string IpOrg = IPQuery.ClientIPAddress();

            Response.Write("<div id=\"myselfip\">您的IP属地：" +
                    GetIPRegion(IpOrg) + " [" + HttpUtility.HtmlEncode(IpOrg) + "]</div>");

            
            string ip = Request.QueryString["ip"];
            if (!string.IsNullOrEmpty(ip))
            {
                Response.Write("<div id=\"searchip\">IP查询结果：" +                        
                        GetIPRegion(ip) + " [" + HttpUtility.HtmlEncode(ip) + "]</div>");            
            }
        }

        /// <summary>
        /// 获取地区
        /// </summary>
        /// <param name="ipAddress">的IP</param>
        /// <returns>返回地区信息</returns>
        public static string GetIPRegion(string ipAddress)
        {
            // Null or empty input and an empty lookup result both return null, which the string
            // concatenation in the caller renders as nothing.
            if (!string.IsNullOrEmpty(ipAddress))
            {
                IPQuery query = new IPQuery(ipAddress);
                try
                {
                    string location = query.GetRegionFromIPAddress();
                    if (location != "")
                    {
                        // Whitespace and the tokens "CZ88.NET", "网通", "电信" and "网吧" are stripped
                        // case-insensitively, leaving the rest of the location text.
                        return Regex.Replace(location, @"\s+|CZ88\.NET|网通|电信|网吧", "", RegexOptions.IgnoreCase);
                    }
                }
                finally
                {
                    // The query object is disposed even when the lookup throws.
                    query.Dispose();
                }
            }
            return null;
        }
    }
}
