/*
 * Handles the QQ Connect OAuth 1.0 callback: it exchanges the returned request token and verifier
 * for an access token, fetches the user's profile as XML, and signs the user up or in through a
 * stored procedure. Control flows from Page_Load to QZoneoauth_Access_Token, then GetUserInfo,
 * then ReadXmlUserInfo. The openid is kept in m_OpenId between the exchange and the database call.
 * Signing, app credentials and HTTP reads come from OAuthBaseClass. On success the user cookie is
 * set, a per-user folder tree is created and the browser is redirected to the site root.
 */
namespace PrilaRio.OAuth.QZone
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Xml;
    using System.Xml.Xsl;
    using WebUti;

    /// <summary>
    /// QQ互联用户信息回调处理类
    /// </summary>
    public class Get_Access_Token : OAuthBaseClass
    {
        protected StringBuilder SB = new StringBuilder();
        private string m_OpenId;
        private string m_OAuth_Token;
        private string m_OAuth_Signature;
        private string m_OAuth_VeriCode;
        private string m_Timestamp;

        /// <summary>
        /// The base Page_Load runs first. Any exception from the exchange is passed as text to
        /// MessageUtil.Terminator.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);
                this.m_OpenId = Request.QueryString["openid"];
                this.m_OAuth_Token = Request.QueryString["oauth_token"];
                this.m_OAuth_VeriCode = Request.QueryString["oauth_vericode"];
                this.m_OAuth_Signature = Request.QueryString["oauth_signature"];
                this.m_Timestamp = Request.QueryString["timestamp"];
                QZoneoauth_Access_Token();
            }
            catch (Exception ex)
            {
                WebUti.MessageUtil.Terminator(ex.ToString());
            }
        }

        /// <summary>
        /// QQ互联用户信息回调方法
        /// </summary>
        protected override void QZoneoauth_Access_Token()
        {
            // Parameters are added in ascending key order. The token and verifier are the ones
            // captured from the callback query string.
            Dictionary<string, string> _oauthParams = new Dictionary<string, string>();
            _oauthParams.Add("oauth_consumer_key", AppId);
            _oauthParams.Add("oauth_nonce", OAuth_Nonce.ToString());
            _oauthParams.Add("oauth_signature_method", Signature_Method);
            _oauthParams.Add("oauth_timestamp", OAuth_Timestamp.ToString());
            _oauthParams.Add("oauth_token", this.m_OAuth_Token);
            _oauthParams.Add("oauth_vericode", this.m_OAuth_VeriCode);
            _oauthParams.Add("oauth_version", Version);

            // In OAuth 1.0 the signing key is the consumer secret and the token secret joined by
            // "&".
            string secret = AppKey + "&" + OAuth_Token_Secret;

            string requestUrl = Create_Request_Token_Url(Access_Token_Url, _oauthParams, secret);

            string CacheData = ReadWebData(requestUrl);
            string openid = null;
            // Only a response containing "oauth_signature" in any case is treated as a successful
            // token reply and parsed as a query string. Otherwise the raw reply goes to
            // ReadXmlUserInfo, which shows a failure page for an "error_code=" reply.
            if (!string.IsNullOrEmpty(CacheData) && CacheData.ToLower().IndexOf("oauth_signature") > -1)
            {
                NameValueCollection q = HttpUtility.ParseQueryString(CacheData);
                openid = q["openid"];
                CacheData = GetUserInfo(q["oauth_token"], openid, q["oauth_token_secret"]);
            }
            // This replaces the openid taken from the callback query with the one from the token
            // reply, or with null if the exchange failed.
            this.m_OpenId = openid;
            ReadXmlUserInfo(CacheData);
        }

        /// <summary>
        /// 用户登入页面回调处理
        /// </summary>
        /// <param name="xmlUserInfoCacheData">用户类型XML数据</param>
        private void ReadXmlUserInfo(string xmlUserInfoCacheData)
        {
            // A null reply throws here, and the exception reaches Page_Load's catch.
            if (xmlUserInfoCacheData.StartsWith("error_code="))
            {
                Response.Write("<html><head><title>QQ登录失败，请在本系统从新登录</title></head><body style=\"font-size:14px;\">");
                Response.Write("<dl><dt>错误代码：</td><dd>" + xmlUserInfoCacheData + "</dd></dl>");
                Response.Write("<dl><dt>登录入口：</td><dd><a href=\"/signin.html\" style=\"font-size:14px;\">重新登录</a></dd></dl>");
                Response.Write("</body></html>");
                return;
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities in the reply are never fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlUserInfoCacheData);//加载xml数据到xmlDoc内存中
                XmlNode xmlNode = xmlDoc.DocumentElement;//读跟节点
                string nickname = xmlNode["nickname"].InnerText.Trim();
                // Only the exact gender text "男" maps to "1"; anything else is stored as "0". A
                // missing nickname, gender or figureurl element throws and is reported by the
                // catch below.
                string gender = xmlNode["gender"].InnerText.Trim() == "男" ? "1" : "0";
                string figureurl = xmlNode["figureurl"].InnerText;
                string ip = WebUti.NetUtil.IPAddress;
                string chn = WebUti.IPQuery.GetIPRegionAddress();
                string sysinfo = WebUti.NetUtil.SystemInfo;

                string query = "sp_QQ_OAuth_SignUpAndSignIn";
                string[] plist = new string[] { "qq_openid", "ip", "iplocation", "sysinfo", "nickname", "gender", "figureurl" };
                object[] pvalues = new object[] { this.m_OpenId, ip, chn, sysinfo, nickname, gender, figureurl };
                // Sizes and types are matched to plist by position, so all four arrays must stay
                // in step.
                int[] psizes = new int[] { 32, 15, 20, 255, 50, 1, 255 };
                SqlDbType[] pdbType = new SqlDbType[] { SqlDbType.Char, SqlDbType.VarChar, SqlDbType.NVarChar, SqlDbType.VarChar, SqlDbType.NVarChar, SqlDbType.Char, SqlDbType.NVarChar };
                DataTable t = WebUti.SqlDatabase.UpdateReturnDataSet(query, plist, pvalues, psizes, pdbType).Tables[0];
                bool locked = (bool)t.Rows[0]["locked"];
                if (locked) WebUti.MessageUtil.Terminator("抱歉，您的帐户暂时被管理员冻结了！");
                int userid = (int)t.Rows[0]["userid"];

                Uri uri = new Uri(Request.Url.ToString());
                WebUti.CookieUtil.CreateUserCookie(t, uri, Request.Form["memory"]);

                // The userid is read back through the cookie collection after CreateUserCookie, so
                // the login only proceeds when that cookie holds a positive id.
                userid = Int32.Parse(Request.Cookies["userid"].Value.Trim());
                if (userid < 1)
                    WebUti.MessageUtil.Terminator("登录失败！" + userid);

                Session.Remove("sn");

                // The folder /o/{userid} and its subfolders 0–19 are created only on the first
                // login; later logins find the folder and skip this.
                string folder = Server.MapPath("/o/" + userid);
                if (!Directory.Exists(folder))
                {
                    WebUti.FileUtil.CreateDirectory(folder);
                    int iRepeat = 0;
                    for (; iRepeat < 20; iRepeat++)
                        WebUti.FileUtil.CreateDirectory(folder + "\\" + iRepeat);
                }

                // The redirect goes to the site root on the same host the callback used.
                Response.Redirect("http://" + uri.Host, true);
            }
            catch (Exception ex)
            {
                Response.Write("ReadXmlUserInfo(" + xmlUserInfoCacheData + ")<br />" + ex.ToString());
            }
        }

        private string GetUserInfo(string oauth_token, string openid, string oauth_token_secret)
        {
            // The profile is requested as XML because ReadXmlUserInfo parses it with XmlDocument.
            // The keys are again added in ascending order.
            Dictionary<string, string> _oauthArgs = new Dictionary<string, string>();
            _oauthArgs.Add("format", "xml");
            _oauthArgs.Add("oauth_consumer_key", AppId);
            _oauthArgs.Add("oauth_nonce", OAuth_Nonce.ToString());
            _oauthArgs.Add("oauth_signature_method", Signature_Method);
            _oauthArgs.Add("oauth_timestamp", OAuth_Timestamp.ToString());
            _oauthArgs.Add("oauth_token", oauth_token);
            _oauthArgs.Add("oauth_version", Version);
            _oauthArgs.Add("openid", openid);

            // Signed with the access token secret from the token reply, not the request token
            // secret.
            string secret = AppKey + "&" + oauth_token_secret;

            string requestUrl = Create_Request_Token_Url(Get_User_Info_Url, _oauthArgs, secret);
            return ReadWebData(requestUrl);
        }
    }
}
