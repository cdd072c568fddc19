/*
 * Builds a per-request view of the current visitor and site from the live HTTP request and its
 * cookies. The constructor starts a timer and then runs Initialize, which derives the URL, host
 * and root domain, issues a guest cookie if one is missing, and loads the signed-in user's fields
 * from cookies. It also sends visitors without permission 1 or 2 on "_sa" paths to the sign-in
 * page. The static fields hold site-wide settings shared by every instance.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using System.Web.Configuration;

namespace WebUti
{
    public class Kernel
    {
        public const int CITY_COOKIE_EXPIRES = 365;
        public static string LogoSrc = "/ig/logo.gif";

        public static string ICP = null;
        public static string HomePageTitle = null;
        public static string SiteName = null;
        public static string HostName = null;
        public static string HeadKeywords = null;
        public static string HeadDescription = null;
        public static string UploadFilesFormat = "gif|jpg|bmp|png|doc|xls|mdb|ppt|rar|zip|txt|swf";

        private string m_GuestId;
        #region public string GuestId
        public string GuestId
        {
            get { return m_GuestId; }
        }
        #endregion

        private Uri m_Uri;
        #region public Uri URI
        public Uri URI
        {
            get { return m_Uri; }
            set { m_Uri = value; }
        }
        #endregion

        private string m_Host;
        #region public string Host
        public string Host
        {
            get { return m_Host; }
            set { m_Host = value; }
        }
        #endregion

        private string m_Url;
        #region public string Url
        public string Url
        {
            get { return m_Url; }
            set { m_Url = value; }
        }
        #endregion

        private string m_RootDomain;
        #region public string RootDomain
        public string RootDomain
        {
            get { return m_RootDomain; }
            set { m_RootDomain = value; }
        }
        #endregion

        private int m_UserId;
        #region public int UserId
        public int UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        }
        #endregion

        private string m_Nickname = null;
        #region public string Nickname
        public string Nickname
        {
            get { return m_Nickname; }
            set { m_Nickname = value; }
        }
        #endregion

        private string m_Gender = null;
        #region public string Gender
        public string Gender
        {
            get { return m_Gender; }
            set { m_Gender = value; }
        }
        #endregion

        private string m_Permission = null;
        #region public string Permission
        /// <summary>
        /// 对比操作优先级
        /// </summary>
        public string Permission
        {
            get { return m_Permission; }
            set { m_Permission = value; }
        }
        #endregion

        private string m_Groups = null;
        #region public string Groups
        public string Groups
        {
            get { return m_Groups; }
            set { m_Groups = value; }
        }
        #endregion

        private int m_LogonCount = 0;
        #region public int LogonCount
        public int LogonCount
        {
            get { return m_LogonCount; }
            set { m_LogonCount = value; }
        }
        #endregion

        private int m_Points = 0;
        #region public int Points
        public int Points
        {
            get { return m_Points; }
            set { m_Points = value; }
        }
        #endregion

        public StopWatch stopWatch;
        #region public Kernel()
        /// <summary>
        /// Needs HttpContext.Current to be set, so it can only be built inside a request. The timer
        /// starts before Initialize, so any elapsed time it reports includes cookie loading.
        /// </summary>
        public Kernel()
        {
            stopWatch = new StopWatch();
            stopWatch.Start();

            Initialize();
        }
        #endregion

        #region private void Initialize()
        private void Initialize()
        {
            // The whole URL, query included, is lowercased, so the later path checks and the
            // "done" redirect target see lowercase text.
            this.m_Url = HttpContext.Current.Request.Url.ToString().ToLower();
            this.m_Uri = new Uri(this.m_Url);
            this.m_Host = this.m_Uri.Host;

            try
            {
                string path = this.m_Uri.AbsolutePath;
                string[] topparts = this.m_Host.Split('.');
                int topnamelen = topparts[0].Length;
                this.m_RootDomain = topparts.Length > 1 ? this.m_Host.Substring(topnamelen + 1, (this.m_Host.Length - topnamelen) - 1) : this.m_Host; // 无点的主机 (如 localhost) 本身即根域

                // GuestId holds this cookie's value. When the cookie is missing, a new one is
                // created with the root domain as name and value, but GuestId stays empty for the
                // current request.
                this.m_GuestId = CookieUtil.GetCookieStr(m_RootDomain);
                if(String.IsNullOrEmpty(this.m_GuestId)) CookieUtil.CreateSingleCookie(m_RootDomain, m_RootDomain, m_RootDomain, CITY_COOKIE_EXPIRES);

                // A missing or non-positive value counts as a guest, and the remaining user fields
                // then keep their null or zero defaults.
                this.m_UserId = CookieUtil.GetCookieInt32(CookieUtil.CookieNames[0]);
                if (this.m_UserId > 0)
                {
                    this.m_Groups = CookieUtil.GetCookieStr(CookieUtil.CookieNames[1]);
                    this.m_Permission = CookieUtil.GetCookieStr(CookieUtil.CookieNames[2]);
                    this.m_Nickname = CookieUtil.GetCookieStr(CookieUtil.CookieNames[3]);
                    this.m_Gender = CookieUtil.GetCookieStr(CookieUtil.CookieNames[4]);
                    this.m_Points = CookieUtil.GetCookieInt32(CookieUtil.CookieNames[5]);
                }
                else
                {
                    if (Regex.IsMatch(path, @"\/(_su)"))
                    {
                    }
                }

                // Users whose permission list has neither "1" nor "2", including all guests, are
                // sent to sign-in from any path containing "/_sa". The original lowercased URL is
                // passed back as "done".
                if (!this.IsPermissions(1,2))
                {
                    if (Regex.IsMatch(path, @"\/(_sa)"))
                    {
                        // Passing true ends the response, so nothing after this runs for the
                        // request.
                        HttpContext.Current.Response.Redirect("/signin.html?done=" + this.m_Url, true);
                    }
                }
            }
            catch (ArgumentOutOfRangeException) //非法：不授予任何权限
            {
                // After any ArgumentOutOfRangeException, the permission list is cleared, so
                // IsPermissions returns false for the rest of this instance's life.
                this.m_Permission = null;
            }
        }
        #endregion

        #region public bool IsPermissions(params int[] priorities)
        /// <summary>
        /// 权限验证
        /// </summary>
        public bool IsPermissions(params int[] priorities)
        {
            // Returns false when the permission list is null or empty, or when no priorities are
            // given.
            if (!String.IsNullOrEmpty(this.m_Permission) && priorities.Length > 0)
            {
                string[] permissions = this.m_Permission.Split(',');
                for (int i = 0; i < priorities.Length; i++)
                {
                    for (int j = 0; j < permissions.Length; j++)
                    {
                        // Compares as exact strings, so surrounding spaces block a match. With
                        // Permission "1,3", IsPermissions(1, 2) matches "1" and returns true,
                        // while with " 2" and (2) it returns false.
                        if (permissions[j].ToString() == priorities[i].ToString())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
