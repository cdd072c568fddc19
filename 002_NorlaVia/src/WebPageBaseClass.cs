/*
 * Base page that, on every load, reads the city spell and the request URL into shared fields. On a
 * non-postback it then calls Initialize and Startup, and Startup writes head, body and foot in
 * that order. Subclasses override GetPageHead, GetPageBody and GetPageFoot, while GetHeadData,
 * GetBodyData and GetFootData return text templates filled from the Cfgs rows and the query
 * statistics. Cfgs must be assigned before any of the Get…Data methods run, because they index its
 * rows directly. A request for /default.aspx builds the cities page and is redirected to the site
 * root.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
namespace NorlaVia
{
    public class WebPageBaseClass : System.Web.UI.Page
    {
        #region " 全局属性、变量 "

        bool m_StaticMode;
        byte m_PagingMode;
        byte m_DetailMode;
        string m_PageTitle;
        string m_BodyTplsPath;
        /// <summary>
        /// Default root folder. Page_Load always overwrites it from the request path, and sets it
        /// to null for a path with only one segment.
        /// </summary>
        string m_RootDirectory = "home";
        string m_HeadScripts;
        string m_HeadStyles;
        string m_Keywords;
        string m_Description;
        /// <summary>
        /// Default navigation text. GetHeadData replaces it with Cfgs row 8 when neither Keywords
        /// nor Description is set.
        /// </summary>
        string m_Navigate = "中国最领先——服务最优质的网站建设单位！";
        string m_Title;
        string m_Content;
        string m_ATit, m_BTit, m_CTit;
        string m_MiddleToolBar;

        int m_AId, m_BId, m_CId, m_Id;
        string m_Word;
        string m_Action;
        string m_RawUrl, m_Host;
        string m_CurrentPageName;
        /// <summary>
        /// Configuration rows read by position: column 1 of rows 2, 3, 4 and 8 supplies the site
        /// name, keywords, description and navigation text used by GetHeadData and GetBodyData.
        /// </summary>
        DataRowCollection m_Cfgs;
        string m_CityURL;
        string m_Spell;
        public bool IsBuildHtmlPage
        {
            get { return m_IsBuildHtmlPage; }
            set { m_IsBuildHtmlPage = value; }
        }
        public bool StaticMode
        {
            get { return m_StaticMode; }
            set { m_StaticMode = value; }
        }
        public bool DebugerMode
        {
            get { return m_DebugerMode; }
            set { m_DebugerMode = value; }
        }
        public byte PagingMode
        {
            get { return m_PagingMode; }
            set { m_PagingMode = value; }
        }
        public byte DetailMode
        {
            get { return m_DetailMode; }
            set { m_DetailMode = value; }
        }
        public string PageTitle
        {
            get { return m_PageTitle; }
            set { m_PageTitle = value; }
        }
        public string BodyTplsPath
        {
            get { return m_BodyTplsPath; }
            set { m_BodyTplsPath = value; }
        }
        public string RootDirectory
        {
            get { return m_RootDirectory; }
            set { m_RootDirectory = value; }
        }
        /// <summary>
        /// Converts the assigned text into script markup before storing it. Text that looks like a
        /// path to a .js file is split on '|' into a list of script URLs; anything else becomes one
        /// inline script. Null or empty is stored unchanged.
        /// </summary>
        public string HeadScripts
        {
            get { return m_HeadScripts; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Matches a slash, word characters and .js anywhere in the value, so
                    // "/js/a.js|/js/b.js" yields two script tags with src attributes, while
                    // "alert(1)" is wrapped in a single inline script element.
                    if (Regex.IsMatch(value, @"\/\w+\.js", RegexOptions.IgnoreCase))
                    {
                        string[] arrJSFilesPath = value.Split('|');
                        int i, len = arrJSFilesPath.Length;
                        string[] arrJSElements = new string[len];
                        for (i = 0; i < len; i++)
                            arrJSElements[i] = "<script type=\"text/javascript\" src=\"" + arrJSFilesPath[i] + "\"></script>";
                        value = string.Join("", arrJSElements);
                    }
                    else
                        value = "<script type=\"text/javascript\">" + value + "</script>";
                }
                m_HeadScripts = value;
            }
        }
        /// <summary>
        /// Always treats the value as '|'-separated stylesheet URLs, producing one link element
        /// each; for example "/css/a.css|/css/b.css" becomes two link tags. Null or empty is stored
        /// unchanged.
        /// </summary>
        public string HeadStyles
        {
            get { return m_HeadStyles; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    string[] arrCSSFilesPath = value.Split('|');
                    int i, len = arrCSSFilesPath.Length;
                    string[] arrCSSLinks = new string[len];
                    for (i = 0; i < len; i++)
                        arrCSSLinks[i] = "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + arrCSSFilesPath[i] + "\" />";
                    value = string.Join("", arrCSSLinks);
                }
                m_HeadStyles = value;
            }
        }
        public string Keywords
        {
            get { return m_Keywords; }
            set { m_Keywords = value; }
        }
        public string Navigate
        {
            get { return m_Navigate; }
            set { m_Navigate = value; }
        }
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }
        protected string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }
        protected string Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }
        protected string ATit
        {
            get { return m_ATit; }
            set { m_ATit = value; }
        }
        protected string BTit
        {
            get { return m_BTit; }
            set { m_BTit = value; }
        }
        protected string CTit
        {
            get { return m_CTit; }
            set { m_CTit = value; }
        }
        protected string MiddleToolBar
        {
            get { return m_MiddleToolBar; }
            set { m_MiddleToolBar = value; }
        }
        public int AId
        {
            get { return m_AId; }
            set { m_AId = value; }
        }
        public int BId
        {
            get { return m_BId; }
            set { m_BId = value; }
        }
        public int CId
        {
            get { return m_CId; }
            set { m_CId = value; }
        }
        /// <summary>
        /// Backed by m_Id. Default.ShowPaging lists only this record when it is greater than zero.
        /// </summary>
        public int PrimaryKey
        {
            get { return m_Id; }
            set { m_Id = value; }
        }
        public string Word
        {
            get { return m_Word; }
            set { m_Word = value; }
        }
        public string Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }
        public string RawUrl
        {
            get { return m_RawUrl; }
            set { m_RawUrl = value; }
        }
        public string Host
        {
            get { return m_Host; }
            set { m_Host = value; }
        }
        public string CurrentPageName
        {
            get { return m_CurrentPageName; }
            set { m_CurrentPageName = value; }
        }
        public System.Data.DataRowCollection Cfgs
        {
            get { return m_Cfgs; }
            set { m_Cfgs = value; }
        }
        /// <summary>
        /// Read-only; Page_Load rebuilds it from Spell and Host on every load.
        /// </summary>
        protected string CityURL
        {
            get { return m_CityURL; }
        }

        protected string Spell
        {
            get { return m_Spell; }
            set { m_Spell = value; }
        }
        protected WebUti.Kernel o = new WebUti.Kernel();
        #endregion

        #region " 虚拟化事件方法: 包括页面初始化、静态模板、动态模板、异常处理等 "
        /// <summary>
        /// 页面加载事件
        /// </summary>
        protected virtual void Page_Load(object sender, System.EventArgs e)
        {
            // The city spell comes from the request's spell value and falls back to bj when it is
            // absent or empty.
            m_Spell = Request["spell"];
            if (string.IsNullOrEmpty(m_Spell)) { m_Spell = "bj"; }
            m_Host = o.URI.Host.Replace("www", "");
            m_RawUrl = Request.RawUrl;
            // Splitting the raw URL on '/' gives an empty first element. "/news/list.aspx" yields
            // ["", "news", "list.aspx"], so length 3 makes RootDirectory "news"; "/default.aspx"
            // has length 2 and leaves it null.
            string[] arr = m_RawUrl.Split('/');
            m_CurrentPageName = arr[arr.Length - 1];
            m_CityURL = "http://" + m_Spell + m_Host;
            if (arr.Length > 2) m_RootDirectory = arr[1]; else m_RootDirectory = null;
            // Overwrites the name taken from the raw URL, which can still carry a query string,
            // with the last URI path segment minus .aspx, e.g. "list".
            m_CurrentPageName = o.URI.Segments[o.URI.Segments.Length - 1].Replace(".aspx", null);

            // Exact lower-case comparison, so /default.aspx followed by a query string does not
            // match.
            if (m_RawUrl.ToLower() == "/default.aspx")
            {
                try
                {
                    Components.PageWriter.BuildCitiesPage("生成静态页面后重定向至静态首页");
                    // Redirect with endResponse true ends the request by throwing
                    // ThreadAbortException. The first catch swallows it, so only real failures
                    // reach MessageUtil.Terminator.
                    Response.Redirect("/", true);
                }
                catch (System.Threading.ThreadAbortException) { }
                catch (Exception ex) { WebUti.MessageUtil.Terminator(ex.ToString()); }
            }
            // Rendering runs only on a non-postback request, and Initialize always precedes
            // Startup so overrides can prepare fields before any output.
            if (!this.Page.IsPostBack) { Initialize(); Startup(); }
        }

        /// <summary>
        /// 页面错误事件
        /// </summary>
        protected virtual void Page_Error(object sender, System.EventArgs e)
        {
            Exception ex = Server.GetLastError();
            if (ex is HttpRequestValidationException)
            {
            }
        }
        /// <summary>
        /// 获取服务器缓存
        /// </summary>
        protected object GetCacheData(string cacheName, object cacheValue)
        {
            // Returns the cached object when present. On a miss, cacheValue is passed to
            // CacheUtil.GetNewCache with MainCacheExpires and that result is returned, so
            // cacheValue matters only on a miss.
            object Packet = this.Page.Cache[cacheName];
            if (Packet == null) Packet = WebUti.CacheUtil.GetNewCache(cacheName, cacheValue, WebUti.CacheUtil.MainCacheExpires);
            return Packet;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected internal virtual void Initialize() { }

        /// <summary>
        /// 获取首页静态化素材
        /// </summary>
        protected internal virtual string[] GetHomePageCache()
        {
            // Holds the same three parts Startup writes, as strings instead of response output:
            // index 0 head, 1 body, 2 foot.
            string[] arrCache = new string[3];
            arrCache[0] = GetPageHead();
            arrCache[1] = GetPageBody();
            arrCache[2] = GetPageFoot();
            return arrCache;
        }
        /// <summary>
        /// 动态生成整个页面 html, head, body, foot
        /// </summary>
        protected internal virtual void Startup()
        {
            // Head, body and foot are written one after another into a single response, so this
            // order must be kept.
            Response.Write(GetPageHead());
            Response.Write(GetPageBody());
            Response.Write(GetPageFoot());
        }
        /// <summary>
        /// 返回静态化头部
        /// </summary>
        /// <returns></returns>
        protected virtual string GetPageHead() { return null; }
        /// <summary>
        /// 返回动态网页的头部数据
        /// </summary>
        protected virtual string GetHeadData()
        {
            string tplHead = WebUti.FileUtil.ReadFileToEnd("/tpls/head.txt");
            // Wraps the tool bar in the middlebox div by changing the field itself rather than a
            // local copy.
            if (!string.IsNullOrEmpty(m_MiddleToolBar)) m_MiddleToolBar = "<div class=\"u w t\" id=\"middlebox\">" + m_MiddleToolBar + "</div>";
            // Cfgs defaults are used only when both Keywords and Description are empty. If either
            // is set, all three fields are kept, Navigate included.
            if (string.IsNullOrEmpty(m_Keywords) && string.IsNullOrEmpty(m_Description))
            {
                m_Keywords = m_Cfgs[3][1].ToString();
                m_Description = m_Cfgs[4][1].ToString();
                m_Navigate = m_Cfgs[8][1].ToString();
            }
            // Only [@SiteName] and [@Clock] are replaced in the template; the keyword, description
            // and navigation values stay in their fields.
            tplHead = tplHead.Replace("[@SiteName]", m_Cfgs[2][1].ToString());
            return tplHead.Replace("[@Clock]", WebUti.DateTimeUtil.ToLocaleDateString(DateTime.Now));
        }
        /// <summary>
        /// 返回静态化body
        /// </summary>
        /// <returns></returns>
        protected virtual string GetPageBody() { return null; }
        /// <summary>
        /// 返回动态网页的body数据
        /// </summary>
        protected virtual string GetBodyData()
        {
            string tplBody = WebUti.FileUtil.ReadFileToEnd("/tpls/body.txt");
            // The body template gets the same site name as the head, from Cfgs row 2.
            tplBody = tplBody.Replace("[@SiteName]", m_Cfgs[2][1].ToString());
            return tplBody;
        }
        /// <summary>
        /// 返回静态化脚部
        /// </summary>
        /// <returns></returns>
        protected virtual string GetPageFoot() { return null; }
        ///<summary>
        /// 获取动态foot
        ///</summary>
        protected virtual string GetFootData()
        {
            string tplFoot = WebUti.FileUtil.ReadFileToEnd("/tpls/foot.txt");
            // Reports the static query counter and o.stopWatch.Elapsed() in the foot's
            // [@@DynamicStatistic] placeholder.
            string QueryAnalyzer = "Sql Query:<span>"
                                         + WebUti.AccDatabase.AccQueryAnalyzer
                                         + "</span>　Load Time:<span>"
                                         + o.stopWatch.Elapsed() + "</span>";
            tplFoot = tplFoot.Replace("[@@DynamicStatistic]", QueryAnalyzer);
            // Resets the static counter after it is reported, so the next page's figure starts
            // from zero.
            WebUti.AccDatabase.AccQueryAnalyzer = 0;
            return tplFoot;
        }
        /// <summary>
        /// Build-HTML mode starts off and debugger mode starts on until a page sets them.
        /// </summary>
        private bool m_IsBuildHtmlPage = false;
        private bool m_DebugerMode = true;
        #endregion
    }
}
