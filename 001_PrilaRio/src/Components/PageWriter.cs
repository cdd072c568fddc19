/*
 * Renders the site's static HTML for each city and supplies the label and dropdown helpers its
 * pages use. BuildHomePage fills the shared head, body and foot templates once, using cfgs.xml and
 * the request host. CreateHomePageFile then copies that text for each city, adds the per-city
 * blocks from one stored procedure call, and writes /cities/{spell}/default.html. The block
 * builders and GetRewriteUrl share the aid-to-folder mappings of GetModuleFolderName, so home page
 * links and generated list page file names follow one scheme. List pages are produced by executing
 * a page class in build mode and saving its cached HTML, while the remaining helpers turn stored
 * codes into display text or select markup.
 */
namespace PrilaRio.Components
{
    using PrilaRio.Module.Realty;
    using System;
    using System.Data;
    using System.Text;
    using System.Web;

    /// <summary>
    /// 创建网页生成类
    /// </summary>
    public class PageWriter
    {
        /// <summary>
        /// Salary bands indexed 1-based by stored codes: code 0 means negotiable and is handled
        /// separately, code 1 is the first entry, code 11 the last. ParseSalary, ParsePrice and
        /// both salary dropdowns depend on this order and count.
        /// </summary>
        public static string[] PriceMin100Max50000 = new string[] {
            "100元以下", "100-200元", "200-500元", "500-800元", "800-1000元", "1000-1200元", "1200-1500元", "1500-2000元", "2000-3000元", "3000-5000元",
            "5000元以上"
        };
        public static string[] PriceMillionMin1Max80 = new string[] {
            "1万以下", "1-2万以下", "2-5万以下", "5-8万", "8-10万", "10-12万", "12-15万", "15-20万", "20-30万", "30-50万",
            "50-80万", "80万以上"
        };
        /// <summary>
        /// Degree labels indexed 0-based: the stored degree code is the array index itself, so code
        /// 0 is the first, unrestricted entry.
        /// </summary>
        public static string[] JobDegreeArrayList = new string[] { "不限", "初中以上", "高中/中专以上", "大专及以上", "本科及以上", "研究生及以上", "博士及以上", "院士" };

        /// <summary>
        /// 创建首页
        /// </summary>
        public static void BuildHomePage(DataTable areaCity)
        {
            // The full request URL is lowered so the host and derived root domain are always
            // lowercase.
            string url = HttpContext.Current.Request.Url.ToString().ToLower();
            Uri uri = new Uri(url);
            string host = uri.Host;
            // The first host label is treated as the city subdomain and stripped off. For
            // "bj.example.com" the label is "bj" with length 2, so the Substring starts at 3 and
            // yields "example.com". A host with no dot makes the Substring length -1 and throws.
            string searchdomain = host.Split(new char[] { '.' })[0];
            int index = searchdomain.Length;
            string rootDomain = host.Substring(index + 1, host.Length - index - 1);
            // Column 1 of fixed row positions in cfgs.xml supplies the settings: row 0 the ICP
            // text, rows 1–4 title, site name, keywords and description, row 6 the sign-in bar and
            // row 10 the services box. Reordering the XML rows changes what lands in each
            // placeholder.
            DataRowCollection xml_rows = WebUti.XmlUtil.GetDataSet("/xml/cfgs.xml").Tables[0].Rows;
            string pageTitle = xml_rows[1][1].ToString();

            string siteName = xml_rows[2][1].ToString();
            string keywords = xml_rows[3][1].ToString();
            string description = xml_rows[4][1].ToString();
            string headScript = "<script type=\"text/javascript\" src=\"/js/home.js\"></script>";
            string headStyles = "<link rel=\"stylesheet\" type=\"text/css\" href=\"/cs/home.css\" />";
            string servicesBox = xml_rows[10][1].ToString();
            string signInBar = xml_rows[6][1].ToString();
            string head = WebUti.FileUtil.ReadFileToEnd("/tpls/head.tpl");
            // Each "@" in the title becomes "(@)", which CreateHomePageFile later replaces with
            // the city name. A title "@ home" therefore renders as "Beijing home" on that city's
            // page.
            head = head.Replace("[@PageTitle]", pageTitle.Replace("@", "(@)"));
            head = head.Replace("[@Keywords]", keywords);
            head = head.Replace("[@Description]", description);
            head = head.Replace("[@HeadScript]", headScript);
            head = head.Replace("[@HeadStyles]", headStyles);
            head = head.Replace("[@ServicesBox]", servicesBox);
            head = head.Replace("[@Clock]", "");
            head = head.Replace("[@SignBar]", signInBar);
            head = head.Replace("[@Word]", "");
            string bodyCacheData = WebUti.FileUtil.ReadFileToEnd("/tpls/body.tpl");
            string footCacheData = WebUti.FileUtil.ReadFileToEnd("/tpls/foot.tpl").Replace("[@ICP]", xml_rows[0][1].ToString());
            // The three templates are joined once here and reused unchanged for every city; only
            // CreateHomePageFile fills the city-dependent placeholders.
            string homePageCacheData = head + bodyCacheData + footCacheData;
            homePageCacheData = homePageCacheData.Replace("[@Host]", rootDomain);
            homePageCacheData = homePageCacheData.Replace("[@MiddleToolBar]", "");
            homePageCacheData = homePageCacheData.Replace("[@Navigate]", "");
            // A generated page has no live query count or timing, so both counters are fixed at
            // "0".
            homePageCacheData = homePageCacheData.Replace("[@SqlQuery]", "0").Replace("[@StopWatch]", "0");

            DataRowCollection rows = areaCity.Rows;
            int rs = rows.Count;
            for (int i = 0; i < rs; i++)
            {
                // Columns 1–3 of areaCity must hold id, name and spelling. The id must be a boxed
                // int, because the direct cast throws InvalidCastException for any other numeric
                // type.
                int cityid = (int)rows[i][1];
                string cityname = rows[i][2].ToString();
                string spell = rows[i][3].ToString();

                CreateHomePageFile(homePageCacheData, siteName, cityid, cityname, spell);
            }
        }

        public static void CreateHomePageFile(string homePageCacheData, string siteName, int cityid, string cityname, string spell)
        {
            string pageData = homePageCacheData;
            // One stored procedure call returns every block for the city, and the code depends on
            // the table order. Tables 0 and 1 feed realty, 2 flea market, 3 education, 4 vehicles,
            // 5 pets, 6 recruiting and 7 job seekers. Fewer than eight tables throws.
            DataTableCollection tbs = WebUti.SqlDatabase.GetDataSet("sp_Homepage_List", new string[] { "cityid", "cityname" }, new object[] { cityid, cityname }, new int[] { 4, 10 }, new SqlDbType[] { SqlDbType.Int, SqlDbType.NVarChar }).Tables;
            string realty = RealtyIndex(tbs, cityname);
            pageData = pageData.Replace("[@Realty]", realty);

            string fleamarket = GetIndex(tbs[2].Rows, 3, 1, cityname + "跳骚市场");
            pageData = pageData.Replace("[@FleaMarket]", fleamarket);

            string edu = GetEduIndex(tbs[3].Rows, cityname + "教育培训");
            pageData = pageData.Replace("[@Edu]", edu);

            string vehicle = GetIndex(tbs[4].Rows, 5, 1, cityname + "车辆服务与买卖");
            pageData = pageData.Replace("[@Vehicle]", vehicle);

            string pet = GetIndex(tbs[5].Rows, 7, 1, cityname + "宠物/宠物用品");
            pageData = pageData.Replace("[@Pet]", pet);

            string recruit = GetIndex(tbs[6].Rows, 2, 1, cityname + "公司招聘");
            pageData = pageData.Replace("[@Recruit]", recruit);

            // Same aid 2 as recruiting; trans 2 selects the "hunting" folder and its
            // /hunting/a2.htm header link instead of recruit.
            string hunting = GetIndex(tbs[7].Rows, 2, 2, cityname + "人才求职");
            pageData = pageData.Replace("[@Hunting]", hunting);

            // City substitutions run after all blocks are inserted, so placeholders inside block
            // text are filled as well.
            pageData = pageData.Replace("(@)", cityname).Replace("[@Spell]", spell).Replace("[@CityID]", cityid.ToString());
            pageData = pageData.Replace("[@SiteName]", cityname + siteName);

            // The folder is keyed by the city spelling, and each run overwrites that city's
            // default.html.
            string savepath = "/cities/" + spell;
            WebUti.FileUtil.CreateDirectory(savepath);
            string filename = savepath + "/default.html";
            WebUti.FileUtil.CreateFile(pageData, filename, Encoding.Default);
        }

        public static string RealtyIndex(DataTableCollection tbs, string cityName)
        {
            // Labels are matched to the rows of table 0 by position, so table 0 may have at most
            // five rows; a sixth row throws IndexOutOfRangeException.
            string[] transNames = new string[] { "出租", "合租", "求租", "售房", "购房" };

            DataRowCollection dataRows = tbs[0].Rows;
            int length = dataRows.Count;
            string[] span = new string[length];
            for (int i = 0; i < length; i++)
            {
                // Links are numbered by row position. Row 0 links to /realty/a0b1.htm, and its
                // column 0 is only added to the title attribute after the city name.
                span[i] = "<a href=\"/realty/a0b" + (i + 1) + ".htm\" title=\"" + cityName + dataRows[i][0] + "\">" + transNames[i] + "</a>";
            }
            string box1 = string.Join("<br />", span);
            span = null;
            dataRows = tbs[1].Rows;
            length = dataRows.Count;
            span = new string[length];
            for (int i = 0; i < length; i++)
            {
                // The second table supplies its own ids in column 0 and link text in column 1,
                // unlike the position-numbered first list.
                span[i] = "<a href=\"/realty/a0b" + dataRows[i][0] + ".htm\">" + dataRows[i][1] + "</a>";
            }
            string title = cityName + "房产";
            string box2 = "<h3 class=\"bg0\" title=\"" + title + "\"><a href=\"/realty/a1.htm\"><b>" + title + "</b></a></h3>" + box1 + "<br />" + string.Join("<br />", span);
            return box2;
        }

        /// <summary>
        /// Links are numbered by row position (/edu/a1.htm, /edu/a2.htm, …) and column 0 serves as
        /// both the link text and the title suffix.
        /// </summary>
        public static string GetEduIndex(DataRowCollection r, string atit)
        {
            int length = r.Count;
            string[] span = new string[length];
            for (int i = 0; i < length; i++)
            {
                // atit is both the title prefix and the header text, so the city name appears in
                // every title.
                span[i] = "<a href=\"/edu/a" + (i + 1) + ".htm\" title=\"" + atit + "-" + r[i][0] + "\">" + r[i][0] + "</a>";
            }
            string box = "<h3 class=\"bg0\" title=\"" + atit + "\"><a href=\"/edu/a1.htm\"><b>" + atit + "</b></a></h3>" + string.Join("<br />", span);
            return box;
        }

        /// <summary>
        /// Each row must hold an id in column 0 and a label in column 1. The folder depends on aid
        /// and trans, for example aid 2 and trans 1 give /recruit/a0b{id}.htm.
        /// </summary>
        public static string GetIndex(DataRowCollection r, int aid, int trans, string atit)
        {
            string folder = GetModuleFolderName(aid, trans);

            int length = r.Count;
            string[] span = new string[length];
            for (int i = 0; i < length; i++)
            {
                span[i] = "<a href=\"/" + folder + "/a0b" + r[i][0] + ".htm\" title=\"" + atit + "-" + r[i][1] + "\">" + r[i][1] + "</a>";
            }
            // The header links to a{trans}.htm inside the module folder, so trans selects the
            // section index page as well as the folder.
            string box = "<h3 class=\"bg0\" title=\"" + atit + "\"><a href=\"/" + folder + "/a" + trans + ".htm\">" + atit + "</a></h3>" + string.Join("<br />", span);
            return box;
        }

        /// <summary>
        /// Convenience overload that builds with a fresh Details instance.
        /// </summary>
        public static void BuildDetailPage(int aid, int identity, int cityid, string cityname)
        {
            Details obj = new Details();
            BuildDetailPage(obj, aid, identity, cityid, cityname);
        }

        /// <summary>
        /// 静态化详细页
        /// </summary>
        public static void BuildDetailPage(Details o, int aid, int identity, int cityid, string cityname)
        {
            // The properties are all set before Initialize, and GetHomePageCache is called last.
            // Its return value is discarded here. For an aid without a spelling, CurrentDirectory
            // is null.
            o.Cfgs = WebUti.XmlUtil.GetDataSet("/xml/cfgs.xml").Tables[0].Rows;
            o.CityId = cityid;
            o.CityName = cityname;
            o.PrimaryKey = identity;
            o.IsBuildHtml = true;
            o.CurrentDirectory = GetTransSpell(aid);
            o.Initialize();
            o.GetHomePageCache();
        }

        /// <summary>
        /// Maps aid to a folder spelling. Returns null for aid 2 and any other unlisted value; the
        /// two-argument overload covers aid 2.
        /// </summary>
        public static string GetTransSpell(int aid)
        {
            switch (aid)
            {
                case 1:
                    return "realty";
                case 3:
                    return "fleamarket";
                case 4:
                    return "edu";
                case 5:
                    return "vehicle";
                case 7:
                    return "pet";
            }
            return null;
        }

        /// <summary>
        /// For aid 2, trans 1 gives "recruit" and any other trans gives "hunting". Every other aid
        /// defers to the one-argument mapping.
        /// </summary>
        public static string GetTransSpell(int aid, byte trans)
        {
            if (aid == 2)
            {
                if (trans == 1)
                {
                    return "recruit";
                }
                return "hunting";
            }
            return GetTransSpell(aid);
        }

        /// <summary>
        /// 创建房产出租详细页
        /// </summary>
        public static void BuildRealtyListPage(int bid, int cid)
        {
            // Realty list pages are built by running the Default page in-process with build mode
            // on, then saving its cached HTML.
            HttpContext context = HttpContext.Current;
            Default o = new Default();
            o.IsBuildHtml = true;
            o.CurrentDirectory = GetTransSpell(1);
            // RawUrl must be set before execution because it becomes the saved file name. For bid
            // 3 and cid 0 it is "/realty/b3.htm".
            o.RawUrl = GetRewriteUrl(1, bid, cid, 0);
            // Rewriting the path with "b=…&c=…" puts bid and cid in the executed page's query
            // string. The output goes to a throwaway StringWriter because only the cached HTML is
            // kept.
            context.RewritePath(context.Request.FilePath, "", "b=" + bid + "&c=" + cid);
            context.Server.Execute(o, new System.IO.StringWriter(), true);
            string html = o.GetHomePageCache();

            string savepath = "/cities/" + o.Spell + "/" + o.CurrentDirectory;
            WebUti.FileUtil.CreateDirectory(savepath);
            // RawUrl ends in ".htm", so appending "l" gives ".html". With spell "bj", bid 3 and
            // cid 0 the file is /cities/bj/realty/b3.html, inside the directory created just
            // above.
            string filename = "/cities/" + o.Spell + o.RawUrl + "l";
            WebUti.FileUtil.CreateFile(html, filename, Encoding.Default);
        }

        /// <summary>
        /// 创建房产信息详细页
        /// </summary>
        public static void BuildRealtyDetailPage(int identity)
        {
        }

        /// <summary>
        /// 创建文章列表页
        /// </summary>
        public static void BuildArticleListPage(int aid, int bid, int cid)
        {
        }

        /// <summary>
        /// 创建文章详细页
        /// </summary>
        public static void BuildArticleDetailPage(int aid, int bid, int cid, int identity)
        {
        }

        /// <summary>
        /// 创建整合信息出租详细页
        /// </summary>
        public static void BuildIntegratedListPage(int aid, int bid, int cid)
        {
        }

        /// <summary>
        /// 创建整合信息详细页
        /// </summary>
        public static void BuildIntegratedDetailPage(int aid, int bid, int cid, int identity)
        {
        }

        /// <summary>
        /// 创建跳骚市场出租详细页
        /// </summary>
        public static void BuildFleaMarketListPage(int aid, int bid, int cid)
        {
        }

        /// <summary>
        /// 创建跳骚市场详细页
        /// </summary>
        public static void BuildFleaMarketDetailPage(int aid, int bid, int cid, int identity)
        {
        }

        /// <summary>
        /// Builds the site-relative URL of a list or detail page. A positive id produces
        /// "/{folder}/{id}.htm", for example (1, 3, 0, 42) gives /realty/42.htm. Otherwise the name
        /// encodes the category, so (1, 3, 5, 0) gives /realty/b3c5.htm.
        /// </summary>
        public static string GetRewriteUrl(int aid, int bid, int cid, int id)
        {
            string folder = GetModuleFolderName(aid, bid, cid);
            string identityString = null;
            if (id > 0)
            {
                identityString = id.ToString();
            }
            else
            {
                // Only aids above 10, except 17, get an "a{aid}" prefix, since they share the
                // "integrated" folder. For example (12, 3, 0, 0) gives /integrated/a12b3.htm,
                // while article aid 17 has its own folder.
                if ((aid > 10) && (aid != 17))
                {
                    identityString = "a" + aid;
                }
                // bid is always written, even when 0, and the c part is added only for a positive
                // cid.
                identityString = identityString + "b" + bid.ToString();
                if (cid > 0)
                {
                    identityString = identityString + "c" + cid.ToString();
                }
            }
            return ("/" + folder + "/" + identityString + ".htm");
        }

        /// <summary>
        /// Folder mapping used for home page blocks. For aid 2, trans 1 is recruit and anything
        /// else is hunting. Any unlisted aid, including 6 and 8–16, falls back to "integrated".
        /// </summary>
        public static string GetModuleFolderName(int aid, int trans)
        {
            switch (aid)
            {
                case 1:
                    return "realty";

                case 2:
                    if (trans == 1)
                    {
                        return "recruit";
                    }
                    return "hunting";

                case 3:
                    return "fleamarket";

                case 4:
                    return "edu";

                case 5:
                    return "vehicle";

                case 7:
                    return "pet";

                case 17:
                    return "article";
            }
            return "integrated";
        }

        /// <summary>
        /// Folder mapping used by GetRewriteUrl. It differs from the trans overload in two ways:
        /// aid 2 chooses recruit by bid 6, and aids 4 and 5 map to "makefriends" and
        /// "domesticservice" instead of "edu" and "vehicle".
        /// </summary>
        public static string GetModuleFolderName(int aid, int bid, int cid)
        {
            switch (aid)
            {
                case 1:
                    return "realty";

                case 2:
                    if (bid == 6)
                    {
                        return "recruit";
                    }
                    return "hunting";

                case 3:
                    return "fleamarket";

                case 4:
                    return "makefriends";

                case 5:
                    return "domesticservice";

                case 7:
                    return "pet";

                case 17:
                    return "article";
            }
            return "integrated";
        }

        public static string ParseSalary(byte salary)
        {
            if (salary == 0)
            {
                return "面议";
            }
            // Codes are 1-based, so 3 gives the third band. Any code above the 11 bands throws
            // IndexOutOfRangeException.
            return PriceMin100Max50000[salary - 1];
        }

        public static string ParsePrice(int aid, int trans, object price)
        {
            string cont = price.ToString().Trim();
            // Any value whose trimmed text is empty or "0" is shown as negotiable, whatever aid or
            // trans is.
            if ((cont == "") || (cont == "0"))
            {
                return "面议";
            }
            // With trans 0 only aid 2 (jobs) has a meaning for the price: it is a salary band
            // code, accepted as a byte, an int or numeric text. Every other aid shows negotiable.
            if (trans == 0)
            {
                if (aid == 2)
                {
                    try
                    {
                        int toint;
                        if (price is byte)
                        {
                            toint = (byte)price;
                        }
                        else if (price is int)
                        {
                            toint = (int)price;
                        }
                        else
                        {
                            toint = int.Parse(price.ToString());
                        }
                        return PriceMin100Max50000[toint - 1];
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                return "面议";
            }
            // For realty, trans 4 and 5 are priced in units of ten thousand yuan, so 85 gives
            // "85万元". Other realty trans values are monthly rents, and non-realty items get a
            // plain yuan suffix.
            if (aid == 1)
            {
                if ((trans == 4) || (5 == trans))
                {
                    return (cont + "万元");
                }
                return (cont + "元/月");
            }
            return (cont + "元");
        }

        /// <summary>
        /// Any non-zero agent flag counts as a business: for realty it is shown as an agency,
        /// elsewhere as a merchant.
        /// </summary>
        public static string ParseAgent(int aid, byte agent)
        {
            if (aid == 1)
            {
                return ((agent == 0) ? "个人" : "中介");
            }
            return ((agent == 0) ? "个人" : "商家");
        }

        public static string ParseRoom(params object[] args)
        {
            // The first four arguments must be boxed bytes. Unboxing an int throws
            // InvalidCastException, and fewer than four arguments throws IndexOutOfRangeException.
            byte room = (byte)args[0];
            byte hall = (byte)args[1];
            byte toilet = (byte)args[2];
            byte kitchen = (byte)args[3];
            string[] results = new string[args.Length];
            if (room > 0)
            {
                results[0] = room + "室";
            }
            if (hall > 0)
            {
                results[1] = hall + "厅";
            }
            if (toilet > 0)
            {
                results[2] = toilet + "卫";
            }
            if (kitchen > 0)
            {
                results[3] = kitchen + "厨";
            }
            // Zero counts stay null and join as empty strings but keep their separators. For
            // example 3, 1, 0, 0 gives "3室 1厅  " with two trailing spaces.
            return string.Join(" ", results);
        }

        /// <summary>
        /// Writes the select directly to the response. Value 0 is the default option, and values
        /// 1–11 map to the salary bands, with the option equal to salary marked selected.
        /// </summary>
        public static void CreateSalaryDropDownList(byte salary, string defaultOptionText)
        {
            if (string.IsNullOrEmpty(defaultOptionText))
            {
                defaultOptionText = "面议";
            }
            // The option values are i + 1 so they line up with ParseSalary's 1-based codes.
            string[] dataSource = PriceMin100Max50000;
            int i;
            WebUti.Utility.Context.Response.Write("<select name=\"salary\" id=\"salary\">");
            WebUti.Utility.Context.Response.Write("<option value=\"0\">" + defaultOptionText + "</option>");
            for (i = 0; i < dataSource.Length; i++)
            {
                int ndx = i + 1;
                WebUti.Utility.Context.Response.Write(string.Concat(new object[] { "<option value=\"", ndx, "\"", (salary == ndx) ? " selected" : null, ">", dataSource[i], "</option>" }));
            }
            WebUti.Utility.Context.Response.Write("</select>");
        }

        /// <summary>
        /// Same markup as CreateSalaryDropDownList, but returned as a string and with a fixed
        /// negotiable label for option 0.
        /// </summary>
        public static string GetSalaryDropDownList(byte salary)
        {
            string[] dataSource = PriceMin100Max50000;
            string[] results = new string[dataSource.Length];
            for (int i = 0; i < dataSource.Length; i++)
            {
                int ndx = i + 1;
                results[i] = string.Concat(new object[] { "<option value=\"", ndx, "\"", (salary == ndx) ? " selected" : null, ">", dataSource[i], "</option>" });
            }
            return ("<select name=\"salary\" id=\"salary\"><option value=\"0\">面议</option>" + string.Join("", results) + "</select>");
        }

        /// <summary>
        /// Writes a select with value 0 for the default text and 1–20 for years, selecting the
        /// option equal to workyears.
        /// </summary>
        public static void CreateWorkyearsDropDownList(byte workyears, string defaultOptionText)
        {
            if (string.IsNullOrEmpty(defaultOptionText))
            {
                defaultOptionText = "不限";
            }
            WebUti.Utility.Context.Response.Write("<select name=\"workyears\" id=\"workyears\">");
            WebUti.Utility.Context.Response.Write("<option value=\"0\">" + defaultOptionText + "</option>");
            for (int i = 0; i < 20; i++)
            {
                int ndx = i + 1;
                WebUti.Utility.Context.Response.Write(string.Concat(new object[] { "<option value=\"", ndx, "\"", (workyears == ndx) ? " selected" : null, ">", ndx, "年</option>" }));
            }
            WebUti.Utility.Context.Response.Write("</select>");
        }

        /// <summary>
        /// Returns only the label, not markup. For example 5 gives "5年", while 0 or any value above
        /// 20 gives the default text.
        /// </summary>
        public static string GetWorkyearsDropDownList(byte workyears, string defaultOptionText)
        {
            if (string.IsNullOrEmpty(defaultOptionText))
            {
                defaultOptionText = "不限";
            }
            for (int i = 0; i < 20; i++)
            {
                int ndx = i + 1;
                if (workyears == ndx)
                {
                    return (ndx + "年");
                }
            }
            return defaultOptionText;
        }

        /// <summary>
        /// Returned-string variant with a fixed unrestricted label for option 0 and years 1–20.
        /// </summary>
        public static string GetWorkyearsDropDownList(byte workyears)
        {
            string[] results = new string[20];
            int ndx = 0;
            for (int i = 0; i < 20; i++)
            {
                ndx = i + 1;
                results[i] = string.Concat(new object[] { "<option value=\"", ndx, "\"", (workyears == ndx) ? " selected" : null, ">", ndx, "年</option>" });
            }
            return ("<select name=\"workyears\" id=\"workyears\"><option value=\"0\">不限</option>" + string.Join("", results) + "</select>");
        }

        /// <summary>
        /// There is no separate default option: value i is the index into JobDegreeArrayList, so
        /// degree 0 selects the first, unrestricted entry.
        /// </summary>
        public static void CreateDegreeDropDownList(byte degree)
        {
            string[] dataSource = JobDegreeArrayList;
            WebUti.Utility.Context.Response.Write("<select name=\"degree\" id=\"degree\">");
            for (int i = 0; i < dataSource.Length; i++)
            {
                WebUti.Utility.Context.Response.Write(string.Concat(new object[] { "<option value=\"", i, "\"", (degree == i) ? " selected" : null, ">", dataSource[i], "</option>" }));
            }
            WebUti.Utility.Context.Response.Write("</select>");
        }

        /// <summary>
        /// Same 0-based markup as CreateDegreeDropDownList, returned as a string.
        /// </summary>
        public static string GetDegreeDropDownList(byte degree)
        {
            string[] dataSource = JobDegreeArrayList;
            string[] results = new string[dataSource.Length];
            for (int i = 0; i < dataSource.Length; i++)
            {
                results[i] = string.Concat(new object[] { "<option value=\"", i, "\"", (degree == i) ? " selected" : null, ">", dataSource[i], "</option>" });
            }
            return ("<select name=\"degree\" id=\"degree\">" + string.Join("", results) + "</select>");
        }

        /// <summary>
        /// Reloads the XML file on every call. The result is column 1 of the first row whose
        /// trimmed column 0 equals identity exactly and case-sensitively, or "" when none matches.
        /// </summary>
        public static string SelectValueFromXml(string xml_path, string identity)
        {
            DataRowCollection rows = WebUti.XmlUtil.GetDataSet(xml_path).Tables[0].Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i][0].ToString().Trim() == identity)
                {
                    return rows[i][1].ToString().Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// Same lookup over rows the caller already holds, which avoids rereading the file and
        /// returns the caller's default when nothing matches.
        /// </summary>
        public static string SelectValueFromXml(DataRowCollection xml_dataRows, string identity, string defaultValueForNoSelectResult)
        {
            DataRowCollection rows = xml_dataRows;
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i][0].ToString().Trim() == identity)
                {
                    return rows[i][1].ToString().Trim();
                }
            }
            return defaultValueForNoSelectResult;
        }
    }
}
