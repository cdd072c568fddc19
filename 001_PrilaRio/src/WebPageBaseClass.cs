/*
 * Serves as the shared base for the site's ASP.NET pages. It works out the visiting city from the
 * request host, loads site settings and city lists through the page cache, and builds the response
 * from head, body and foot templates whose placeholders it replaces. Page_Load runs
 * AjaxSubmit_Click first. It then fills Spell, Domain, the city id and name, CurrentDirectory and
 * Cfgs, and on a first request calls Initialize and then Startup. Startup joins GetPageHead,
 * GetPageBody and GetPageFoot, and each of these reads Cfgs by row index, so Cfgs must be loaded
 * before any of them runs. The class also holds per-listing fields and helpers that delete a
 * listing's row and image files or refresh its pubdate.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Data;
using System.Web;
using System.Threading;
using System.Text.RegularExpressions;
using WebUti;

namespace PrilaRio
{
    /// <summary>
    /// All state lives in instance fields for one request. CurrentDirectory, RawUrl, Keywords,
    /// Description and Navigate get their defaults only while still empty, so a subclass can preset
    /// them before Page_Load or GetPageHead runs and keep its own values.
    /// </summary>
    public class WebPageBaseClass : Page
    {
        #region Submit
        /// <summary>
        /// Answers a city-guessing post. It needs at least two form fields plus non-empty cityName
        /// and citySpell; otherwise it returns without writing anything and normal page processing
        /// goes on.
        /// </summary>
        protected virtual void AjaxSubmit_Click()
        {
            if (Request.Form.Count < 2) return;

            string city = Request.Form["cityName"];
            if (string.IsNullOrEmpty(city)) return;

            string spell = Request.Form["citySpell"];
            if (string.IsNullOrEmpty(spell)) return;
            try
            {
                // The region text for the caller's IP is searched for city names by substring. If
                // the submitted city already appears in it, the submitted pair is sent back as
                // city|spell, HTML-encoded.
                string region = IPQuery.GetIPRegionAddress();
                if (region.IndexOf(city) > -1) MessageUtil.Terminator(Server.HtmlEncode(city) + "|" + Server.HtmlEncode(spell));

                // Subdomains is filled here on demand because this method runs at the start of
                // Page_Load, before Page_Load assigns it.
                if (Subdomains == null) Subdomains = GetArea_City();
                DataRowCollection subs = Subdomains;
                int count = subs.Count;
                string cityname;
                // Takes the first subdomain row whose trimmed column 1 name occurs in the region
                // text and swaps in that row's name and its column 2 spell. When no row matches,
                // the submitted values are kept.
                for (int i = 0; i < count; i++)
                {
                    cityname = subs[i][1].ToString().Trim();
                    if (region.IndexOf(cityname) > -1)
                    {
                        city = cityname;
                        spell = subs[i][2].ToString();
                        break;
                    }
                }
                // The spell is trimmed and lowercased on this path. For example, a matched row
                // spell of " AB " is sent as ab.
                MessageUtil.Terminator(Server.HtmlEncode(city) + "|" + Server.HtmlEncode(spell.Trim().ToLower()));
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // A ThreadAbortException is caught on its own above, so it never reaches this
                // handler. Any other exception has its full text sent as the response.
                MessageUtil.Terminator(ex.ToString());
            }
        }

        /// <summary>
        /// Deletes one listing from the table named by CurrentDirectory, together with its files.
        /// id must be at least 1 and AId must be set; otherwise Terminator is called with an error
        /// text. Passing content avoids reading it from the database, while null makes the method
        /// load it.
        /// </summary>
        protected void Remove_Click(int id, string content, bool isResponseEnd)
        {
            try
            {
                if (id < 1) MessageUtil.Terminator("invalid id");
                if (m_AId < 1) MessageUtil.Terminator("aid is null");
                string physicalPath = null;

                // Each row of the matching <dir>_Images table with this id holds a site-relative
                // image path, which is mapped to disk and deleted if the file exists. For example,
                // CurrentDirectory realty reads [realty_Images].
                DataTable dt = SqlDatabase.GetDataSet("SELECT src FROM [" + SafeTableName(m_CurrentDirectory) + "_Images] WHERE id=" + id).Tables[0];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    physicalPath = Server.MapPath(dt.Rows[i][0].ToString().Trim());
                    if (File.Exists(physicalPath)) File.Delete(physicalPath);
                }

                // Only null triggers the lookup. An empty string counts as no content and skips
                // the image scan below.
                if (content == null)
                    content = (SqlDatabase.ExecuteScalar("SELECT content FROM [" + SafeTableName(m_CurrentDirectory) + "] WHERE id=" + id)).ToString().Trim();
                if (content != "")
                {
                    // Only the first img tag written exactly as src followed by id="igMobile" and
                    // a self-closing slash is matched. Its file is deleted only when the path ends
                    // in jpg, gif, bmp, png or jpeg, ignoring case.
                    physicalPath = RegExpUtil.MatchSingle(content, "<img src=\"(.+?)\" id=\"igMobile\" \\/>", 1, RegexOptions.IgnoreCase);
                    if (!string.IsNullOrEmpty(physicalPath) && Regex.IsMatch(physicalPath, @"\.(jpg|gif|bmp|png|jpeg)$", RegexOptions.IgnoreCase))
                    {
                        physicalPath = Server.MapPath(physicalPath.Trim());
                        if (File.Exists(physicalPath)) File.Delete(physicalPath);
                    }
                }
                if (0 != SqlDatabase.ExecuteNonQuery("DELETE FROM [" + SafeTableName(m_CurrentDirectory) + "] WHERE id=" + id)) MessageUtil.Terminator("删除失败");

                // Two PNG files keyed by id are removed too. With AId 3 and id 42 these are
                // /o/a3/42.png and /o/1/42.png.
                physicalPath = Server.MapPath("/o/a" + m_AId + "/" + id + ".png");
                if (File.Exists(physicalPath)) File.Delete(physicalPath);

                physicalPath = Server.MapPath("/o/1/" + id + ".png");
                if (File.Exists(physicalPath)) File.Delete(physicalPath);
                
                // When isResponseEnd is false the method returns without writing the id, leaving
                // the response to the caller.
                if (isResponseEnd)
                {
                    MessageUtil.Terminator(id);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Any other failure is answered with the method name and the exception text.
                MessageUtil.Terminator("Remove_Click exception:\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Sets pubdate to the database's current time on the row that PrimaryKey names in the
        /// CurrentDirectory table. The pubdate argument only decides whether to update. Returns the
        /// affected-row count when it updates and -1 otherwise.
        /// </summary>
        public int UpdateOldPubdate(string pubdate)
        {
            // pubdate is expected as dash-separated text starting with year then month. arr[1]
            // must parse as an integer or int.Parse throws.
            string[] arr = pubdate.Split('-');
            string year = arr[0];
            int month = int.Parse(arr[1]);

            // The current time is turned into text using the current culture and split the same
            // way. This relies on that text starting with the year, then the month, separated by
            // dashes.
            arr = DateTime.Now.ToString().Split('-');
            string nowYear = arr[0];
            int nowMonth = int.Parse(arr[1]);
            // An update happens when the years differ (compared as text), or when the years match
            // and the stored month is later than the current one. An earlier or equal month in the
            // same year returns -1 without touching the database.
            if (year != nowYear)
            {
                return SqlDatabase.ExecuteNonQuery("UPDATE [" + SafeTableName(m_CurrentDirectory) + "] SET pubdate=GETDATE() WHERE id=" + m_Id);
            }
            else
            {
                if (month > nowMonth) { return SqlDatabase.ExecuteNonQuery("UPDATE [" + SafeTableName(m_CurrentDirectory) + "] SET pubdate=GETDATE() WHERE id=" + m_Id); }
                else return -1;
            }
        }

        /// <summary>
        /// Doubles every closing bracket so the name stays inside the [ ] delimiters of the SQL
        /// built around it. A null name stays null.
        /// </summary>
        private static string SafeTableName(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
        #endregion

        #region Properties
        /// <summary>
        /// City id and name keep these defaults when, in Page_Load, no subdomain row's spell equals
        /// the first label of the host.
        /// </summary>
        private int m_CityId = 26;
        public int CityId { get { return m_CityId; } set { m_CityId = value; } }

        private string m_CityName = "省会郑州";
        public string CityName { get { return m_CityName; } set { m_CityName = value; } }

        private string m_Spell = null;
        public string Spell
        {
            get { return m_Spell; }
            set { m_Spell = value; }
        }

        /// <summary>
        /// Rows from the area subdomains XML. Page_Load and AjaxSubmit_Click read column 0 as the
        /// city id (parsed as int), column 1 as the city name and column 2 as its spell.
        /// </summary>
        private DataRowCollection m_Subdomains;
        public DataRowCollection Subdomains
        {
            get { return m_Subdomains; }
            set { m_Subdomains = value; }
        }

        private string m_WebSiteName;
        public string WebSiteName
        {
            get { return m_WebSiteName; }
            set { m_WebSiteName = value; }
        }

        #region DataRow
        private DataRow m_DataRow;
        protected DataRow DatRow
        {
            get { return m_DataRow; }
            set { m_DataRow = value; }
        }
        #endregion

        #region all DataTables data cache object field
        /// <summary>
        /// Set by GetBodyReplaceCache to the tables returned by sp_Homepage_List; tables 0 to 7
        /// feed the home page blocks.
        /// </summary>
        private DataTableCollection m_DataTables;
        protected DataTableCollection DatTables
        {
            get { return m_DataTables; }
            set { m_DataTables = value; }
        }

        private DataRowCollection m_FleaMarket24_Rows;
        protected DataRowCollection FleaMarket24_Rows
        {
            get { return m_FleaMarket24_Rows; }
            set { m_FleaMarket24_Rows = value; }
        }

        private DataRowCollection m_FleaMarket25_Rows;
        protected DataRowCollection FleaMarket25_Rows
        {
            get { return m_FleaMarket25_Rows; }
            set { m_FleaMarket25_Rows = value; }
        }

        private DataRowCollection m_Realty_Rows;
        protected DataRowCollection Realty_Rows
        {
            get { return m_Realty_Rows; }
            set { m_Realty_Rows = value; }
        }

        private DataRowCollection m_Article_Rows;
        protected DataRowCollection Article_Rows
        {
            get { return m_Article_Rows; }
            set { m_Article_Rows = value; }
        }

        private DataRowCollection m_Integrated18_Rows;
        protected DataRowCollection Integrated18_Rows
        {
            get { return m_Integrated18_Rows; }
            set { m_Integrated18_Rows = value; }
        }

        private DataRowCollection m_Integrated19_Rows;
        protected DataRowCollection Integrated19_Rows
        {
            get { return m_Integrated19_Rows; }
            set { m_Integrated19_Rows = value; }
        }

        private DataRowCollection m_Integrated20_Rows;
        protected DataRowCollection Integrated20_Rows
        {
            get { return m_Integrated20_Rows; }
            set { m_Integrated20_Rows = value; }
        }

        /// <summary>
        /// GetTransSingleRow searches these rows before querying. Column 0 must hold an int and
        /// column 1 a byte, or its casts throw.
        /// </summary>
        private DataRowCollection m_Trans_Rows;
        protected DataRowCollection Trans_Rows
        {
            get { return m_Trans_Rows; }
            set { m_Trans_Rows = value; }
        }

        private DataRowCollection m_Area_District_Rows;
        protected DataRowCollection Area_District_Rows
        {
            get { return m_Area_District_Rows; }
            set { m_Area_District_Rows = value; }
        }

        private DataRowCollection m_Categories_B_Rows;
        protected DataRowCollection Categories_B_Rows
        {
            get { return m_Categories_B_Rows; }
            set { m_Categories_B_Rows = value; }
        }

        private DataRowCollection m_Categories_C_Rows;
        protected DataRowCollection Categories_C_Rows
        {
            get { return m_Categories_C_Rows; }
            set { m_Categories_C_Rows = value; }
        }
        #endregion

        #region Structure
        /// <summary>
        /// When true, Startup writes nothing, GetPageHead rereads head.tpl instead of using the
        /// cache, and GetSignBar always picks the Cfgs row 6 bar.
        /// </summary>
        private bool m_IsBuildHtml;
        public bool IsBuildHtml
        {
            get { return m_IsBuildHtml; }
            set { m_IsBuildHtml = value; }
        }

        private bool m_IsDebugerMode = true;
        public bool IsDebugerMode
        {
            get { return m_IsDebugerMode; }
            set { m_IsDebugerMode = value; }
        }

        private string m_PageTitle = null;
        public string PageTitle
        {
            get { return m_PageTitle; }
            set { m_PageTitle = value; }
        }

        private string m_ModuleUrl = null;
        public string ModuleUrl
        {
            get { return m_ModuleUrl; }
            set { m_ModuleUrl = value; }
        }

        private string m_BodyTplsPath;
        public string BodyTplsPath
        {
            get { return m_BodyTplsPath; }
            set { m_BodyTplsPath = value; }
        }

        /// <summary>
        /// When left empty, Page_Load takes it from the second-to-last segment of the request path.
        /// It also serves as the table name in Remove_Click and UpdateOldPubdate and as the module
        /// folder in Initialize.
        /// </summary>
        private string m_CurrentDirectory = null;
        public string CurrentDirectory
        {
            get { return m_CurrentDirectory; }
            set { m_CurrentDirectory = value; }
        }

        private string m_TransTitle = "home";
        public string TransTitle
        {
            get { return m_TransTitle; }
            set { m_TransTitle = value; }
        }

        private string m_TransSpell = null;
        public string TransSpell
        {
            get { return m_TransSpell; }
            set { m_TransSpell = value; }
        }

        /// <summary>
        /// Base name of the body template. With this default and CurrentDirectory realty,
        /// Initialize builds /module/realty/tpls/dft.tpl.
        /// </summary>
        private string m_Filename = "dft";
        public string Filename
        {
            get { return m_Filename; }
            set { m_Filename = value; }
        }

        /// <summary>
        /// Setting a |-separated list of script paths stores one script tag per path, joined with
        /// no separator; for example, /a.js|/b.js becomes two tags. Null or empty is stored as
        /// given, and GetPageHead inserts the stored value without encoding.
        /// </summary>
        private string m_HeadScripts;
        public string HeadScripts
        {
            get { return m_HeadScripts; }
            set {
                if (!string.IsNullOrEmpty(value))
                {
                    string[] paths = value.Split('|');
                    int length = paths.Length;
                    string[] arr = new string[length];
                    for (int i = 0; i < length; i++) arr[i] = "<script type=\"text/javascript\" src=\"" + paths[i] + "\"></script>";
                    value = string.Join("", arr);
                }
                m_HeadScripts = value;
            }
        }

        /// <summary>
        /// Works like HeadScripts but builds stylesheet link tags. Initialize sets it to the home
        /// stylesheet when CurrentDirectory is empty.
        /// </summary>
        private string m_HeadStyles;
        public string HeadStyles
        {
            get { return m_HeadStyles; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    string[] paths = value.Split('|');
                    int length = paths.Length;
                    string[] arr = new string[length];
                    for (int i = 0; i < length; i++) arr[i] = "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + paths[i] + "\" />";
                    value = string.Join("", arr);
                }
                m_HeadStyles = value;
            }
        }

        private string m_ScriptParams = null;
        public string ScriptParams
        {
            get { return m_ScriptParams; }
            set { m_ScriptParams = value; }
        }

        /// <summary>
        /// Keywords, Description and Navigate fall back to Cfgs rows 3, 4 and 8 in GetPageHead, but
        /// only while still empty.
        /// </summary>
        private string m_Keywords = null;
        public string Keywords
        {
            get { return m_Keywords; }
            set { m_Keywords = value; }
        }

        private string m_Navigate;
        public string Navigate
        {
            get { return m_Navigate; }
            set { m_Navigate = value; }
        }

        private string m_Description = null;
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }
        #endregion

        #region Params
        protected WebUti.Kernel o = new WebUti.Kernel();

        private int m_Districtid;
        private byte m_Trans;
        private string m_Title;
        private string m_Address;
        private byte m_Newold;
        private byte m_Room;
        private byte m_Hall;
        private byte m_Toilet;
        private byte m_Kitchen;
        private byte m_Floor;
        private byte m_Floortotal;
        private string m_Content;
        private string m_Email;
        private string m_Name;
        private string m_Mobile;
        private string m_Tel;
        private string m_Qq;
        private string m_ATit;
        private string m_BTit;
        private string m_CTit;
        private string m_DistrictName;
        private byte m_Salary;
        private byte m_Degree;
        private byte m_Workyears;
        private short m_Amount;
        private string m_Sex;
        private byte m_Age;
        private string m_Website;
        private string m_Introduce;
        private string m_EduExperience;
        private string m_WorkExperience;
        private string m_Milliliter;
        private string m_Kilometre;
        private string m_Gearbox;
        private string m_CarRegTime;
        private string m_VehicleColor;

        protected int Districtid { get { return m_Districtid; } set { m_Districtid = value; } }
        public byte Trans { get { return m_Trans; } set { m_Trans = value; } }
        protected string Title { get { return m_Title; } set { m_Title = value; } }
        protected string Address { get { return m_Address; } set { m_Address = value; } }

        private int m_Agent;
        public int Agent
        {
            get { return m_Agent; }
            set { m_Agent = value; }
        }

        private int m_Price;
        public int Price
        {
            get { return m_Price; }
            set { m_Price = value; }
        }

        private int m_Area;
        public int Area
        {
            get { return m_Area; }
            set { m_Area = value; }
        }

        protected byte Newold { get { return m_Newold; } set { m_Newold = value; } }
        protected byte Room { get { return m_Room; } set { m_Room = value; } }
        protected byte Hall { get { return m_Hall; } set { m_Hall = value; } }
        protected byte Toilet { get { return m_Toilet; } set { m_Toilet = value; } }
        protected byte Kitchen { get { return m_Kitchen; } set { m_Kitchen = value; } }
        protected byte Floor { get { return m_Floor; } set { m_Floor = value; } }
        protected byte Floortotal { get { return m_Floortotal; } set { m_Floortotal = value; } }
        protected string Content { get { return m_Content; } set { m_Content = value; } }
        protected string Email { get { return m_Email; } set { m_Email = value; } }
        protected string Name { get { return m_Name; } set { m_Name = value; } }
        protected string Mobile { get { return m_Mobile; } set { m_Mobile = value; } }
        protected string Tel { get { return m_Tel; } set { m_Tel = value; } }
        protected string Qq { get { return m_Qq; } set { m_Qq = value; } }
        protected string ATit { get { return m_ATit; } set { m_ATit = value; } }
        protected string BTit { get { return m_BTit; } set { m_BTit = value; } }
        protected string CTit { get { return m_CTit; } set { m_CTit = value; } }
        protected string DistrictName { get { return m_DistrictName; } set { m_DistrictName = value; } }
        protected byte Salary { get { return m_Salary; } set { m_Salary = value; } }
        protected byte Degree { get { return m_Degree; } set { m_Degree = value; } }
        protected byte Workyears { get { return m_Workyears; } set { m_Workyears = value; } }
        protected short Amount { get { return m_Amount; } set { m_Amount = value; } }
        protected string Sex { get { return m_Sex; } set { m_Sex = value; } }
        protected byte Age { get { return m_Age; } set { m_Age = value; } }
        protected string Website { get { return m_Website; } set { m_Website = value; } }
        protected string Introduce { get { return m_Introduce; } set { m_Introduce = value; } }
        protected string EduExperience { get { return m_EduExperience; } set { m_EduExperience = value; } }
        protected string WorkExperience { get { return m_WorkExperience; } set { m_WorkExperience = value; } }
        protected string Milliliter { get { return m_Milliliter; } set { m_Milliliter = value; } }
        protected string Kilometre { get { return m_Kilometre; } set { m_Kilometre = value; } }
        protected string Gearbox { get { return m_Gearbox; } set { m_Gearbox = value; } }
        protected string CarRegTime { get { return m_CarRegTime; } set { m_CarRegTime = value; } }
        protected string VehicleColor { get { return m_VehicleColor; } set { m_VehicleColor = value; } }

        private int m_AId;
        public int AId
        {
            get { return m_AId; }
            set { m_AId = value; }
        }

        private int m_BId;
        public int BId
        {
            get { return m_BId; }
            set { m_BId = value; }
        }

        private int m_CId;
        public int CId
        {
            get { return m_CId; }
            set { m_CId = value; }
        }

        /// <summary>
        /// Exposed as PrimaryKey; UpdateOldPubdate uses it as the id of the row it updates.
        /// </summary>
        private int m_Id;
        public int PrimaryKey
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>
        /// Filled from the wd request value by Page_Error and written into head.tpl
        /// attribute-encoded.
        /// </summary>
        private string m_Word;
        public string Word
        {
            get { return m_Word; }
            set { m_Word = value; }
        }

        private string m_Action;
        public string Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }

        /// <summary>
        /// Page_Load sets it to Request.RawUrl unless it was preset.
        /// </summary>
        private string m_RawUrl;
        public string RawUrl
        {
            get { return m_RawUrl; }
            set { m_RawUrl = value; }
        }
        #endregion

        #region Configs
        private DataRowCollection m_Cfgs;
        public DataRowCollection Cfgs
        {
            get { return m_Cfgs; }
            set { m_Cfgs = value; }
        }
        #endregion

        private string m_Domain;
        public string Domain
        {
            get { return m_Domain; }
            set { m_Domain = value; }
        }
        #endregion

        /// <summary>
        /// AjaxSubmit_Click runs before any other setup. The host is then split so that, for host
        /// a.b.c, Spell becomes a and Domain becomes .b.c.
        /// </summary>
        protected virtual void Page_Load(object sender, EventArgs e)
        {
            AjaxSubmit_Click();
            string domain = o.URI.Host;
            m_Spell = domain.Split('.')[0];
            m_Domain = domain.Substring(m_Spell.Length, domain.Length - m_Spell.Length);

            int count;

            // Subdomains is reloaded on every request. The first row whose column 2 exactly equals
            // Spell (case-sensitive) sets CityId from column 0 and CityName from column 1;
            // int.Parse throws if column 0 is not numeric.
            m_Subdomains = GetArea_City();
            DataRowCollection rows = m_Subdomains;
            count = rows.Count;
            for (int i = 0; i < count; i++)
            {
                if (rows[i][2].ToString().Equals(m_Spell))
                {
                    m_CityId = int.Parse(rows[i][0].ToString());
                    m_CityName = (string)rows[i][1];
                    break;
                }
            }

            // For a path /realty/list.aspx the split gives an empty first entry, realty and
            // list.aspx, so realty is taken. A page at the root such as /default.aspx yields an
            // empty string, which Initialize treats as the home layout.
            if (string.IsNullOrEmpty(m_CurrentDirectory))
            {
                string[] arr = o.URI.AbsolutePath.Split('/');
                m_CurrentDirectory = arr[arr.Length - 2];
            }

            if (string.IsNullOrEmpty(m_RawUrl)) m_RawUrl = Request.RawUrl;
            m_Cfgs = this.GetCacheData("cfgs", XmlUtil.GetDataSet("/xml/cfgs.xml").Tables[0].Rows) as DataRowCollection;

            // Row 1 gives the default title and row 2 the site name. The title may contain @,
            // which Initialize replaces with the city name on home pages.
            m_PageTitle = m_Cfgs[1][1].ToString();
            m_WebSiteName = m_Cfgs[2][1].ToString();

            // Initialize must run before Startup because it sets HeadStyles and the title that
            // GetPageHead writes. Neither runs on postbacks.
            if (!this.Page.IsPostBack)
            {
                Initialize();
                Startup();
            }
        }

        /// <summary>
        /// Only request-validation failures are handled. The wd value is shown HTML-encoded in a
        /// warning that points back to the referrer, or to / when there is none, and the error is
        /// cleared so the server does not go on to its own error handling. Any other exception is
        /// left untouched.
        /// </summary>
        protected virtual void Page_Error(object sender, EventArgs e)
        {
            Exception lastException = Server.GetLastError();
            if (lastException is HttpRequestValidationException)
            {
                m_Word = Utility.GetRequestString("wd");
                string refUrl = Request.UrlReferrer != null ? Request.UrlReferrer.ToString() : null;
                if (string.IsNullOrEmpty(refUrl)) refUrl = "/";
                MessageUtil.Warning("抱歉，您提交的数据中包含以下非法HTML代码：", Server.HtmlEncode(m_Word), refUrl, 3);
                Server.ClearError();
            }
        }

        /// <summary>
        /// 初始化页面Head，包括样式处理
        /// </summary>
        internal virtual void Initialize()
        {
            // An empty CurrentDirectory means the home layout: the home stylesheet is set and each
            // @ in the title becomes the city name.
            if (string.IsNullOrEmpty(m_CurrentDirectory))
            {
                HeadStyles = "/cs/home.css";
                m_PageTitle = m_PageTitle.Replace("@", m_CityName);
                m_ModuleUrl = null;
                m_Filename = m_CurrentDirectory + "/" + m_Filename;
            }
            else
            {
                // Module pages get /module/<dir>/ as ModuleUrl and tpls/<Filename>.tpl under it as
                // BodyTplsPath.
                m_ModuleUrl = "/module/" + m_CurrentDirectory + "/";
                m_BodyTplsPath = m_ModuleUrl + "tpls/" + m_Filename + ".tpl";
            }
        }

        /// <summary>
        /// Returns the page cache entry under cacheName when present. Otherwise it passes
        /// cacheValue to CacheUtil.GetNewCache with the main expiry and returns that result. The
        /// caller evaluates cacheValue before this runs, so the file or XML read in each call's
        /// argument happens even when the entry is already cached.
        /// </summary>
        public object GetCacheData(string cacheName, object cacheValue)
        {
            object val = this.Page.Cache[cacheName];
            if (val == null)
            {
                val = CacheUtil.GetNewCache(cacheName, cacheValue, CacheUtil.MainCacheExpires);
            }
            return val;
        }

        /// <summary>
        /// Builds the whole page, fills the shared placeholders and writes the result to the
        /// response. It returns at once when IsBuildHtml is set; GetHomePageCache produces the same
        /// text without writing it.
        /// </summary>
        internal virtual void Startup()
        {
            if (m_IsBuildHtml) return;
            // The foot has already replaced its own [@SqlQuery] and [@StopWatch] with the
            // AccDatabase count and the elapsed time. The replacements below therefore only reach
            // placeholders left in the head and body.
            string str = GetPageHead() + GetPageBody() + GetPageFoot();

            // 处理共享的模板替换
            str = str.Replace("(@)", m_CityName).Replace("[@Spell]", m_Spell).Replace("[@CityID]", m_CityId.ToString());
            str = str.Replace("[@Host]", o.RootDomain);

            str = str.Replace("[@MiddleToolBar]", "");

            str = str.Replace("[@Navigate]", m_Navigate).Replace("[@SiteName]", m_CityName + m_WebSiteName);
            // The SqlDatabase query counter is written out and then reset to 0, so the next render
            // counts from zero.
            str = str.Replace("[@SqlQuery]", SqlDatabase.SqlQueryAnalyzer.ToString());
            SqlDatabase.SqlQueryAnalyzer = 0;

            str = str.Replace("[@StopWatch]", o.stopWatch.Elapsed().ToString());

            Response.Write(str);
        }

        /// <summary>
        /// Same assembly and replacements as Startup, but the text is returned instead of written,
        /// and it also runs when IsBuildHtml is true. It resets the SqlDatabase counter as well.
        /// </summary>
        protected internal virtual string GetHomePageCache()
        {
            string str = GetPageHead() + GetPageBody() + GetPageFoot();

            // 处理共享的模板替换
            str = str.Replace("(@)", m_CityName).Replace("[@Spell]", m_Spell).Replace("[@CityID]", m_CityId.ToString());
            str = str.Replace("[@Host]", o.RootDomain);

            str = str.Replace("[@MiddleToolBar]", "");

            str = str.Replace("[@Navigate]", m_Navigate).Replace("[@SiteName]", m_CityName + m_WebSiteName);
            str = str.Replace("[@SqlQuery]", SqlDatabase.SqlQueryAnalyzer.ToString());
            SqlDatabase.SqlQueryAnalyzer = 0;

            str = str.Replace("[@StopWatch]", o.stopWatch.Elapsed().ToString());

            return str;
        }

        /// <summary>
        /// 适配页面Head（含head.tpl）
        /// </summary>
        /// <returns>Head</returns>
        internal virtual string GetPageHead()
        {
            string head;
            // In build mode head.tpl is read from disk each time; otherwise the cached head_tpl
            // entry is used.
            if (m_IsBuildHtml)
            {
                head = FileUtil.ReadFileToEnd("/tpls/head.tpl");
            }
            else
            {
                head = this.GetCacheData("head_tpl", FileUtil.ReadFileToEnd("/tpls/head.tpl")) as string;
            }

            if (string.IsNullOrEmpty(m_Keywords)) m_Keywords = m_Cfgs[3][1].ToString();
            if (string.IsNullOrEmpty(m_Description)) m_Description = m_Cfgs[4][1].ToString();
            if (string.IsNullOrEmpty(m_Navigate)) m_Navigate = m_Cfgs[8][1].ToString();

            head = head.Replace("[@Domain]", m_Domain);
            // The title is HTML-encoded as element text, while keywords, description and the
            // search word are attribute-encoded. Script and style tags go in unencoded because
            // they are already markup.
            head = head.Replace("[@PageTitle]", HttpUtility.HtmlEncode(m_PageTitle));
            head = head.Replace("[@Keywords]", HttpUtility.HtmlAttributeEncode(m_Keywords));
            head = head.Replace("[@Description]", HttpUtility.HtmlAttributeEncode(m_Description));

            head = head.Replace("[@HeadScript]", m_HeadScripts);
            head = head.Replace("[@HeadStyles]", m_HeadStyles);

            head = head.Replace("[@Word]", HttpUtility.HtmlAttributeEncode(m_Word));

            // 获取签名登录条
            head = GetSignBar(head);

            return head;
        }

        /// <summary>
        /// 获取信息缓存（含body.tpl）
        /// </summary>
        /// <returns>信息缓存</returns>
        internal virtual string GetPageBody()
        {
            // body.tpl is cached under body_tpl, and [@CityName] is filled before the data blocks
            // are inserted.
            string str = this.GetCacheData("body_tpl", FileUtil.ReadFileToEnd("/tpls/body.tpl")) as string;
            str = str.Replace("[@CityName]", CityName);
            return GetBodyReplaceCache(str);
        }

        /// <summary>
        /// 替换Body中静态数据片段
        /// </summary>
        /// <param name="s">Body字符串</param>
        /// <returns></returns>
        private string GetBodyReplaceCache(string s)
        {
            // One stored-procedure call with the city id and name returns every table the home
            // blocks use. Each index below must match the order of the procedure's result sets.
            this.m_DataTables = SqlDatabase.GetDataSet("sp_Homepage_List",
                new string[] { "cityid", "cityname" },
                new object[] { m_CityId, m_CityName },
                new int[] { 4, 10 },
                new SqlDbType[] { SqlDbType.Int, SqlDbType.NVarChar }).Tables;

            // 替换每个定制的块
            string output;

            // 房产
            output = RealtyIndex();
            s = s.Replace("[@Realty]", output);

            // 跳骚市场
            output = GetIndex(m_DataTables[2].Rows, 3, 1, m_CityName + "跳骚市场"); 
            // Each GetIndex call passes aid and trans values used to pick the module folder, with
            // trans also used in the heading link. The flea market block, for example, uses table
            // 2 with aid 3 and trans 1.
            s = s.Replace("[@FleaMarket]", output);

            // 教育培训
            output = GetEduIndex(m_DataTables[3].Rows, m_CityName + "教育培训", "edu");
            s = s.Replace("[@Edu]", output);

            // 车辆服务与买卖
            output = GetIndex(m_DataTables[4].Rows, 5, 1, m_CityName + "车辆服务与买卖");
            s = s.Replace("[@Vehicle]", output);

            // 宠物/宠物用品
            output = GetIndex(m_DataTables[5].Rows, 7, 1, m_CityName + "宠物/宠物用品");
            s = s.Replace("[@Pet]", output);

            // 公司招聘
            output = GetIndex(m_DataTables[6].Rows, 2, 1, m_CityName + "公司招聘");
            s = s.Replace("[@Recruit]", output);

            // 人才求职
            output = GetIndex(m_DataTables[7].Rows, 2, 2, m_CityName + "人才求职");
            // The recruit and job-seeking blocks share aid 2 and differ only by trans, 1 or 2, so
            // they link to the folders PageWriter gives for those two pairs.
            s = s.Replace("[@Hunting]", output);

            return s;
        }

        /// <summary>
        /// Builds the property block from two tables. Table 0 gives transaction links labelled from
        /// the fixed five-name list by position, so it must have at most five rows. Table 1 gives
        /// links from its column 0 id and column 1 text.
        /// </summary>
        private string RealtyIndex(){
            string[] transNames = new string[] { "出租", "合租", "求租", "售房", "购房" };

            DataRowCollection rows = this.m_DataTables[0].Rows;
                int count = rows.Count;
                string[] arr = new string[count];
                for (int i = 0; i < count; i++)
                {
                    // Links are numbered by row position, so the third row links to
                    // /realty/a0b3.htm, while the title uses the city name plus column 0.
                    arr[i] = "<a href=\"/realty/a0b" + (i + 1) + ".htm\" title=\"" + m_CityName + rows[i][0] + "\">" + transNames[i] + "</a>";
                }
                string strA = string.Join("<br />", arr);

                arr = null;
                rows = this.m_DataTables[1].Rows;
                count = rows.Count;
                arr = new string[count];
                for (int i = 0; i < count; i++)
                {
                    arr[i] = "<a href=\"/realty/a0b" + rows[i][0] + ".htm\">" + rows[i][1] + "</a>";
                }

                string atit = m_CityName + "房产";
                // The two lists are joined by a line break, and the heading links to the property
                // module's a1 page.
                return "<h3 class=\"bg0\" title=\"" + atit + "\"><a href=\"/realty/a1.htm\"><b>" + atit + "</b></a></h3>" + strA + "<br />" + string.Join("<br />", arr);
        }

        /// <summary>
        /// 申请标签IndexHtml
        /// </summary>
        /// <param name="r">数据集合</param>
        /// <param name="title">标题</param>
        /// <param name="dir">目录</param>
        /// <returns>IndexHtml</returns>
        private string GetEduIndex(DataRowCollection r, string title, string dir)
        {
            // Links are numbered by position starting at a1, and column 0 supplies both the title
            // suffix and the link text.
            int count = r.Count;
            string[] arr = new string[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = "<a href=\"/" + dir + "/a" + (i + 1) + ".htm\" title=\"" + m_CityName + r[i][0] + "\">" + r[i][0] + "</a>";
            }
            return "<h3 class=\"bg0\" title=\"" + title + "\"><a href=\"/" + dir + "/a1.htm\"><b>" + title + "</b></a></h3>" + string.Join("<br />", arr);
        }

        /// <summary>
        /// 获取标签IndexHtml
        /// </summary>
        /// <param name="r">数据集合</param>
        /// <param name="aid">二级编号</param>
        /// <param name="trans">交易类别编号</param>
        /// <param name="atit">标题</param>
        /// <returns>IndexHtml</returns>
        private string GetIndex(DataRowCollection r, int aid, int trans, string atit)
        {
            // The folder comes from PageWriter for the aid and trans pair. Each row's column 0 is
            // the id in a0b<id>.htm and column 1 is the text, and the heading links to
            // a<trans>.htm in the same folder.
            string dir = PrilaRio.Components.PageWriter.GetModuleFolderName(aid, trans);
            int count = r.Count;
            string[] arr = new string[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = "<a href=\"/" + dir + "/a0b" + r[i][0] + ".htm\" title=\"" + m_CityName + r[i][1] + "\">" + r[i][1] + "</a>";
            }
            return "<h3 class=\"bg0\" title=\"" + atit + "\"><a href=\"/" + dir + "/a" + trans + ".htm\">" + atit + "</a></h3>" + string.Join("<br />", arr);
        }

        /// <summary>
        /// 适配页面Foot（含foot.tpl）
        /// </summary>
        /// <returns>Foot</returns>
        internal virtual string GetPageFoot()
        {
            // foot.tpl is read from disk on every call, not cached. Its [@SqlQuery] takes the
            // AccDatabase counter, which is then reset to 0.
            string foot = FileUtil.ReadFileToEnd("/tpls/foot.tpl");
            foot = foot.Replace("[@ICP]", m_Cfgs[0][1].ToString());
            foot = foot.Replace("[@SqlQuery]", AccDatabase.AccQueryAnalyzer.ToString());
            foot = foot.Replace("[@StopWatch]", o.stopWatch.Elapsed().ToString());
            AccDatabase.AccQueryAnalyzer = 0;
            return foot;
        }

        /// <summary>
        /// 获取签名登录条 
        /// </summary>
        /// <returns>签名登录条</returns>
        protected string GetSignBar(string bodyCache)
        {
            // When o.UserId is above 0 and IsBuildHtml is false, Cfgs row 7 is used with the
            // nickname and gender filled in; otherwise row 6 is used. With a non-empty bodyCache
            // the bar replaces [@SignBar] in it and the whole text is returned; with null or
            // empty, only the bar is returned.
            string s = null;
            // 生成的静态页面人人可见：用游客登录条
            if (o.UserId > 0 && !m_IsBuildHtml)
            {
                s = m_Cfgs[7][1].ToString().Replace("[@Nickname]", o.Nickname).Replace("[@Gender]", o.Gender);
                if (!string.IsNullOrEmpty(bodyCache)) { s = bodyCache.Replace("[@SignBar]", s); }
            }
            else
            {
                s = m_Cfgs[6][1].ToString();
                if (!string.IsNullOrEmpty(bodyCache)) { s = bodyCache.Replace("[@SignBar]", s); }
            }
            return s;
        }
        
        /// <summary>
        /// 设置页面标题、关键词、描述的更新数据
        /// </summary>
        /// <param name="column">需要替换的字符</param>
        /// <param name="value">替换值</param>
        protected void SetPageHeadInfo(string column, string value)
        {
            // column is replaced in keywords by a comma plus value, so keywords k[@A] with column
            // [@A] and value v become k,v. With a null or empty value every occurrence is removed.
            // Keywords, Description and PageTitle must already be non-null or Replace throws, and
            // Keywords and Description only get defaults in GetPageHead.
            m_Keywords = m_Keywords.Replace(column, !string.IsNullOrEmpty(value) ? "," + value : value);
            m_Description = m_Description.Replace(column, value);
            m_PageTitle = m_PageTitle.Replace(column, value);
        }

        public object[] GetTransSingleRow()
        {
            // First looks in Trans_Rows for the row whose column 0 equals AId and column 1 equals
            // Trans, and returns its columns 2 and 3. With no cached rows or no match, it queries
            // the Trans table by aid, adding the trans filter only when Trans is above 0.
            DataRowCollection rs = m_Trans_Rows;
            if (rs != null && rs.Count > 0)
            {
                int count = rs.Count;
                for (int i = 0; i < count; i++)
                {
                    if ((int)rs[i][0] == m_AId && (byte)rs[i][1] == m_Trans)
                    {
                        return new object[] { rs[i][2], rs[i][3] };
                    }
                }
            }

            string sql = "SELECT tit,spell FROM [Trans] WHERE aid=" + m_AId;
            if (m_Trans > 0) sql += " AND trans=" + m_Trans;
            return SqlDatabase.SingleRow(sql);
        }

        public DataRowCollection GetArea_City()
        {
            // Loads the area.subdomains.xml rows through GetCacheData under subdomains_xml, which
            // both Page_Load and AjaxSubmit_Click use.
            return this.GetCacheData("subdomains_xml", XmlUtil.GetDataSet("/xml/area.subdomains.xml").Tables[0].Rows) as DataRowCollection;
        }
    }
}
