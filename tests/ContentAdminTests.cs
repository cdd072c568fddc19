using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Site.Tests
{
    /// <summary>Content and geography admin (001_PrilaRio/src/_SA, JALMENIA/MgmtGatherer), signed in as admin on a city host.</summary>
    [Collection("site")]
    public class ContentAdminTests
    {
        const string Host = "zz.portal.example";
        readonly SiteFixture site;
        readonly CookieContainer admin = new CookieContainer();
        public ContentAdminTests(SiteFixture site)
        {
            this.site = site;
            Assert.Equal("1", site.Send(Host, "/login.aspx", "act=requestsignin&uid=admin&pwd=admin", admin).Text);
        }

        static string Unique(string prefix) { return prefix + DateTime.Now.Ticks % 100000; }
        static string Form(params string[] pairs)
        {
            return string.Join("&", Enumerable.Range(0, pairs.Length / 2).Select(i => pairs[2 * i] + "=" + HttpUtility.UrlEncode(pairs[2 * i + 1])));
        }
        static string File(string path) { return System.IO.File.ReadAllText(SiteFixture.Root + "/site" + path); }
        string Get(string path) { return site.Send(Host, path, null, admin).Text; }
        string Post(string path, params string[] pairs) { return site.Send(Host, path, Form(pairs), admin).Text; }
        int Scalar(string page, string pattern) { return int.Parse(Regex.Match(page, pattern).Groups[1].Value); }

        static string Hidden(string page)
        {
            return string.Join("&", Regex.Matches(page, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .Where(m => m.Groups[1].Value != "__EVENTTARGET").Select(m => m.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(m.Groups[2].Value))));
        }
        static string Target(string row) { return Regex.Match(row, "__doPostBack\\(&#39;([^&]+)&#39;").Groups[1].Value; }

        /// <summary>DataGrid inline edit as a browser does it: click 编辑 on the row holding cells, set the row's text boxes, click 保存.</summary>
        string GridEdit(string path, string cells, params string[] boxes)
        {
            string page = Get(path);
            string row = Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>().First(m => m.Value.Contains(cells)).Value;
            page = site.Send(Host, path, Hidden(page) + "&__EVENTTARGET=" + HttpUtility.UrlEncode(Target(row)), admin).Text;
            string edit = Regex.Matches(page, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>().First(m => m.Value.Contains("type=\"text\"")).Value;
            string[] names = Regex.Matches(edit, "name=\"(dataGrid1[^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            string form = Hidden(page) + "&__EVENTTARGET=" + HttpUtility.UrlEncode(Target(edit));
            for (int i = 0; i < names.Length; i++) form += "&" + HttpUtility.UrlEncode(names[i]) + "=" + HttpUtility.UrlEncode(boxes[i]);
            return site.Send(Host, path, form, admin).Text;
        }

        [Fact] // M1, M2
        public void TheConsoleFramesTheMenuWhichListsTheAccessMenus()
        {
            string console = Get("/_sa/mgmt/Default.aspx");
            Assert.Contains("src=\"/_sa/mgmt/Frame.aspx\"", console);
            Assert.Contains("src=\"/_sa/mgmt/MainFrame.aspx\"", console);
            string frame = Get("/_sa/mgmt/Frame.aspx");
            Assert.Contains("onmouseover=\"clsMouseover(this,1);\">系统设置</div>", frame);
            Assert.Contains("<a href=\"/_sa/mgmt/menu/SAClsMgmtMenu.aspx\" class=\"l0\" onclick=\"return gourl(this);\">管理后台菜单</a>", frame);
        }

        [Fact] // M3, M4
        public void TheAccessMenuAddsEditsAndDeletesMenusAndRewritesSaAJsAndSaBJs()
        {
            const string page = "/_sa/mgmt/menu/SAClsMgmtMenu.aspx";
            string name = Unique("后台");
            string aid = Regex.Match(Post(page, "act", "CLS_INSERT", "text", name, "clsid", "0", "pri", "3"), "^CLS_INSERT卍(\\d+)卍" + name + "$").Groups[1].Value;
            Assert.Equal("CLS_UPDATE卍" + aid + "卍" + name + "改", Post(page, "act", "CLS_UPDATE", "text", name + "改", "clsid", aid, "pri", "4"));
            Assert.Contains("'" + name + "改'", File("/_sa/mgmt/js/SA_a.js"));
            string bid = Regex.Match(Post(page, "act", "SUB_INSERT", "text", "子", "clsid", aid, "subid", "0", "link", "/x.aspx", "pri", "2"), "^SUB_INSERT卍(\\d+)卍子$").Groups[1].Value;
            Assert.Equal("SUB_UPDATE卍" + bid + "卍子改", Post(page, "act", "SUB_UPDATE", "text", "子改", "clsid", aid, "subid", bid, "link", "/y.aspx", "pri", "2"));
            string list = Get(page + "?aid=" + aid);
            Assert.Contains("<td>" + aid + "</td><td><a href=\"?aid=" + aid + "\"><b>" + name + "改</b></a></td><td>4</td>", list);
            Assert.Contains("s=[[['/y.aspx','子改'],['" + name + "改']]][0];", list);   // the strip, inside the page's script
            Assert.Contains("'/y.aspx'", File("/_sa/mgmt/js/SA_b.js"));
            Post(page, "act", "SUB_INSERT", "text", "子二", "clsid", aid, "subid", "0", "link", "/z.aspx", "pri", "1");
            Post(page, "act", "SUB_INSERT", "text", "子三", "clsid", aid, "subid", "0", "link", "/w.aspx?n=<3>", "pri", "1");
            Assert.Contains("<td>/w.aspx?n=&lt;3&gt;</td>", Get(page + "?aid=" + aid));
            Assert.Equal("SUB_DELETE卍" + aid + "卍子改卍" + bid, Post(page, "act", "SUB_DELETE", "text", "子改", "clsid", aid, "subid", bid));
            Assert.DoesNotContain("'/y.aspx'", File("/_sa/mgmt/js/SA_b.js"));
            Assert.Equal("CLS_DELETE卍" + aid + "卍" + name, Post(page, "act", "CLS_DELETE", "text", name, "clsid", aid));
            Assert.DoesNotContain(name, File("/_sa/mgmt/js/SA_a.js"));
            Assert.DoesNotContain("'/z.aspx'", File("/_sa/mgmt/js/SA_b.js"));
        }

        [Fact] // M5
        public void TheUserCentreMenuIsKeptInItsOwnTablesAndSuJsFiles()
        {
            const string page = "/_sa/mgmt/menu/SUClsMgmtMenu.aspx";
            Assert.Contains("<b>我的信息</b>", Get(page + "?aid=1"));
            string name = Unique("用户");
            string aid = Regex.Match(Post(page, "act", "CLS_INSERT", "text", name, "clsid", "0", "pri", "1"), "^CLS_INSERT卍(\\d+)卍").Groups[1].Value;
            Assert.Contains("'" + name + "'", File("/_sa/mgmt/js/SU_a.js"));
            Assert.DoesNotContain(name, Get("/_sa/mgmt/menu/SAClsMgmtMenu.aspx"));
            Post(page, "act", "CLS_DELETE", "text", name, "clsid", aid);
            Assert.DoesNotContain(name, File("/_sa/mgmt/js/SU_a.js"));
        }

        [Fact] // M6
        public void TheXmlMenuAddsEditsAndDeletesParentAndChildMenusAndRewritesAJsAndBJs()
        {
            const string page = "/_sa/mgmt/menu/Default.aspx";
            string name = Unique("菜单");
            string reply = Post(page, "act", "CLS_INSERT", "text", name, "clsid", "0");
            string aid = Regex.Match(reply, "^CLS_INSERT卍(\\d+)卍" + name + "$").Groups[1].Value;
            Assert.Contains("'" + name + "'", File("/_sa/mgmt/js/a.js"));
            reply = Post(page, "act", "SUB_INSERT", "text", name + "子", "clsid", aid, "subid", "0", "link", "/x.aspx");
            string bid = Regex.Match(reply, "^SUB_INSERT卍(\\d+)卍" + name + "子$").Groups[1].Value;
            Assert.Equal("SUB_UPDATE卍" + bid + "卍0371", Post(page, "act", "SUB_UPDATE", "text", "0371", "clsid", aid, "subid", bid, "link", "/y.aspx"));
            Assert.Contains(">0371</a></td><td>/y.aspx</td>", Get(page + "?aid=" + aid));
            Assert.Equal("SUB_UPDATE卍" + bid + "卍" + name + "改", Post(page, "act", "SUB_UPDATE", "text", name + "改", "clsid", aid, "subid", bid, "link", "/y.aspx"));
            Assert.Contains(">" + name + "改</a></td><td>/y.aspx</td>", Get(page + "?aid=" + aid));
            Assert.Contains("'/y.aspx'", File("/_sa/mgmt/js/b.js"));
            Assert.Matches("^SUB_INSERT卍\\d+卍子&lt;3&gt;$", Post(page, "act", "SUB_INSERT", "text", "子<3>", "clsid", aid, "subid", "0", "link", "/w.aspx?n=<3>"));
            Assert.Contains(">子&lt;3&gt;</a></td><td>/w.aspx?n=&lt;3&gt;</td>", Get(page + "?aid=" + aid));
            Assert.Equal("SUB_DELETE卍" + aid + "卍" + name + "改卍" + bid, Post(page, "act", "SUB_DELETE", "text", name + "改", "clsid", aid, "subid", bid, "link", "/y.aspx"));
            Assert.DoesNotContain("'/y.aspx'", File("/_sa/mgmt/js/b.js"));
            Assert.Equal("CLS_DELETE卍" + aid + "卍" + name, Post(page, "act", "CLS_DELETE", "text", name, "clsid", aid));
            Assert.DoesNotContain(name, File("/_sa/mgmt/js/a.js"));
            Assert.DoesNotContain(name, Get(page));
        }

        [Fact] // M10, M11
        public void RootListAddsALevel2CategoryPrefillsItsEditAndSavesTheEdit()
        {
            const string page = "/_sa/MgmtArticle/RootList.aspx";
            string name = Unique("文类");
            Assert.Contains(name + "发布成功！", Post(page + "?aid=17", "aid", "17", "tit", name, "pri", "3"));
            string list = Get(page + "?aid=17");
            int bid = Scalar(list, "dataList.aspx\\?aid=17&bid=(\\d+)\" title=\"" + name);
            Assert.Contains("'" + name + "'", File("/js/categories.js"));
            Assert.Contains("href=\"/article/a17.htm?&bid=" + bid + "\" target=\"_blank\">动态</a>", list);
            Assert.Equal(200, site.Send(Host, "/article/a17.htm?&bid=" + bid, null, admin).Status);
            Assert.DoesNotContain("ajaxpost", list);   // no page of the SQL lists handles it
            Assert.Contains("var act='editstatus',aid=17,bid=" + bid + ",tit='" + name + "',trans=0,pri=3", Get(page + "?act=editstatus&aid=17&bid=" + bid));
            Assert.Contains(name + "改修改成功！", Post(page + "?act=editstatus&aid=17&bid=" + bid, "aid", "17", "tit", name + "改", "pri", "1"));
            Assert.Contains(">" + name + "改(0)</a>", Get(page + "?aid=17"));
            Assert.Matches(">便民信息\\(\\d+\\)</a>", Get("/_sa/MgmtIntegrated/RootList.aspx?aid=18"));
        }

        [Fact] // M12, M13
        public void AnArticleIsPostedListedPrefilledAndEdited()
        {
            string tit = Unique("文章");
            string[] form = { "cityid", "26", "tit", tit, "source", "本站", "author", "admin", "src", "", "summary", "摘要", "eBox1", "<p>正文</p>",
                "pri", "2", "alphabet", "", "foreColor", "", "backColor", "", "fontBold", "False", "cssText", "" };
            string done = Post("/_sa/MgmtArticle/datapost.aspx?aid=17&bid=35", form);
            Assert.Contains(tit + "发布成功！", done);
            int id = Scalar(done, "datalist.aspx\\?aid=17&amp;bid=35&amp;cid=0&amp;id=(\\d+)");
            Assert.Contains(">" + tit + "</a>", Get("/_sa/MgmtArticle/datalist.aspx?aid=17&bid=35"));
            string edit = Get("/_sa/MgmtArticle/datapost.aspx?aid=17&bid=35&cid=0&id=" + id);
            Assert.Contains("name=\"tit\" value=\"" + tit + "\"", edit);
            Assert.Contains("<textarea name=\"eBox1\" id=\"eBox1\"><p>正文</p></textarea>", edit);
            Assert.Contains("name=\"alphabet\" value=\"W\"", edit);
            form[3] = tit + "改";
            Assert.Contains(tit + "改修改成功！", Post("/_sa/MgmtArticle/datapost.aspx?aid=17&bid=35&cid=0&id=" + id, form));
            Assert.Contains(">" + tit + "改</a>", Get("/_sa/MgmtArticle/datalist.aspx?aid=17&bid=35"));
        }

        [Fact] // M14, M15
        public void AnIntegratedItemIsPostedWithItsDatesAndListed()
        {
            string tit = Unique("资讯");
            string blank = Get("/_sa/MgmtIntegrated/datapost.aspx?aid=18&bid=37");
            Assert.Matches("name=\"bakdate\" value=\"\\d{4}-\\d{1,2}-\\d{1,2} ", blank);
            string done = Post("/_sa/MgmtIntegrated/datapost.aspx?aid=18&bid=37", "cityid", "26", "tit", tit, "url", "http://x.example/",
                "pubdate", "2026-1-2 10:00:00", "bakdate", "2026-2-1 10:00:00", "src", "", "summary", "", "eBox1", "内容", "pri", "1",
                "alphabet", "Z", "foreColor", "", "backColor", "", "fontBold", "True", "cssText", "");
            Assert.Contains(tit + "发布成功！", done);
            Assert.Contains(">" + tit + "</a>", Get("/_sa/MgmtIntegrated/datalist.aspx?aid=18&bid=37"));
            int id = Scalar(done, "id=(\\d+)\"");
            Assert.Contains("name=\"bakdate\" value=\"2026-2-1 10:00:00\"", Get("/_sa/MgmtIntegrated/datapost.aspx?aid=18&bid=37&id=" + id));
        }

        [Fact] // M16
        public void TheCacheListShowsTheEntriesAndDeletesOne()
        {
            Get("/_sa/MgmtArticle/RootList.aspx?aid=17");
            Assert.Matches("<table[^>]*><tr[^>]*><td>缓存名称</td>.*<td>cfgs</td>.*</table>", Get("/_sa/MgmtBasicinfo/Default.aspx"));
            Assert.Contains("缓存 cfgs 已删除。", Get("/_sa/MgmtBasicinfo/Default.aspx?act=delSingleCache&key=cfgs"));
            Assert.DoesNotContain("<td>cfgs</td>", Get("/_sa/MgmtBasicinfo/Default.aspx"));
        }

        [Fact] // M17
        public void TheCookieListShowsTheRequestCookies()
        {
            Assert.Contains("<tr><td>permission</td><td>1</td>", Get("/_sa/MgmtBasicinfo/Default.aspx?act=cookielist"));
        }

        [Fact] // M18
        public void TheSessionListShowsTheSessionItems()
        {
            Get("/OAuth/QZone/Get_Request_Token.aspx");
            Assert.Contains("<tr><td>Qzone.OAuth.Token_Secret</td><td>", Get("/_sa/MgmtBasicinfo/Default.aspx?act=sessionlist"));
        }

        [Fact] // M19
        public void ATopLevelCategoryIsAddedAndEditedInTheGrid()
        {
            string name = Unique("一级");
            Assert.Contains(name + "添加成功！", Post("/_sa/MgmtCategories/Categories_A.aspx", "atit", name, "dir", "t", "pri", "0", "spell", "yiji", "state", "0"));
            Assert.Contains(">" + name + "<", Get("/_sa/MgmtCategories/Categories_A.aspx"));
            Assert.Contains(">" + name + "改<", GridEdit("/_sa/MgmtCategories/Categories_A.aspx", ">" + name + "<", name + "改", "t", "0", "yiji", "0"));
            Assert.Contains("'" + name + "改'", File("/js/categories.js"));
            Assert.DoesNotContain(name, File("/xml/categories.a.xml"));
        }

        [Fact] // M20, M21, M38
        public void Level2And3CategoriesAreBulkAddedEditedAndManagedFromTheNodeLists()
        {
            string name = Unique("二级");
            Assert.Contains("成功添加了 2 条", Post("/_sa/MgmtCategories/categories_b.aspx?aid=18", "a_aid", "18", "tits", name + " " + name + "乙", "spells", "er", "pri", "0"));
            string list = Get("/_sa/MgmtCategories/categories_b.aspx?aid=18");
            Assert.Contains(">" + name + "乙<", list);
            int bid = Scalar(list, "<td>(\\d+)</td><td>" + name + "</td>");
            Assert.Contains(">" + name + "改<", GridEdit("/_sa/MgmtCategories/categories_b.aspx?aid=18", ">" + name + "<", "18", name + "改", "0", "er"));
            Assert.Contains("<e>" + name + "改</e>", File("/xml/categories.b.xml"));

            Assert.Contains("成功添加了 2 条", Post("/_sa/MgmtCategories/Categories_C.aspx?aid=18&bid=" + bid, "a_aid", "18", "b_bid", bid.ToString(), "tits", "丙 丁", "spells", "", "pri", "0"));
            Assert.Contains("成功添加了 1 条", Post("/_sa/MgmtIntegrated/nodeList.aspx?aid=18&bid=" + bid, "a_aid", "18", "b_bid", bid.ToString(), "tits", "戊", "spells", "wu", "pri", "0"));
            Assert.Contains(">戊改<", GridEdit("/_sa/MgmtArticle/nodeList.aspx?aid=18&bid=" + bid, ">戊<", "18", bid.ToString(), "戊改", "0", "wu"));
            string nodes = Get("/_sa/MgmtIntegrated/nodeList.aspx?aid=18&bid=" + bid);
            Assert.Equal(3, Regex.Matches(nodes, "<td>" + bid + "</td><td>\\d+</td>").Count);
            Assert.Contains("<c>" + bid + "</c>", File("/xml/categories.c.xml"));
        }

        [Fact] // M24
        public void TheStaticCityChooserPagesAndRedirectsAreBuiltAndTheCityHomesStay()
        {
            Assert.Equal(302, site.Send("www.portal.example", "/default.aspx").Status);
            Assert.Equal("buildStaticCitiesPage", Post("/_sa/MgmtCitySelects/Default.aspx", "act", "buildStaticCitiesPage"));
            string alphabetic = File("/wizard/alphabetic.html");
            Assert.Contains("var cities=[[1,26,27,28],['北京','郑州','洛阳','开封']", alphabetic);
            Assert.Contains("<dt>Z.</dt><dd><a href=\"http://zz.portal.example\">郑州</a></dd>", alphabetic);
            Assert.Contains("<dt>河南</dt><dd><a href=\"http://zz.portal.example\">郑州</a>", File("/wizard/province.html"));
            Assert.Contains("location='http://kf.portal.example'", site.Send("www.portal.example", "/cities/kf/").Text);
            Assert.Contains("<title>开封分类信息", site.Send("kf.portal.example", "/").Text);
            // a city added since: its folder under /cities/ is made for its redirect page
            string spell = Unique("t");
            object cityid = SiteFixture.Scalar("INSERT INTO [Area_City] (provinceid,cityname,spell,alphabet,pri,state) VALUES (16,N'新城','" + spell + "','T',0,1); SELECT SCOPE_IDENTITY();");
            try
            {
                Assert.Equal("buildStaticCitiesPage", Post("/_sa/MgmtCitySelects/Default.aspx", "act", "buildStaticCitiesPage"));
                Assert.Contains("location='http://" + spell + ".portal.example'", site.Send("www.portal.example", "/cities/" + spell + "/").Text);
            }
            finally
            {
                SiteFixture.Scalar("DELETE FROM [Area_City] WHERE cityid=" + cityid);
                Post("/_sa/MgmtCitySelects/Default.aspx", "act", "buildStaticCitiesPage");   // the tracked city pages as they were
                if (Directory.Exists(SiteFixture.Root + "/site/cities/" + spell)) Directory.Delete(SiteFixture.Root + "/site/cities/" + spell, true);
            }
        }

        [Fact] // M25, M26, M27, M28
        public void ProvincesCitiesAndDistrictsAreAddedEditedListedAndDeleted()
        {
            const string dir = "/_sa/MgmtProvinces/";
            string referer = "http://" + Host + ":8080" + dir;
            // the area scripts the pages regenerate are tracked (the wizard forms read them): put them back afterwards
            string js = SiteFixture.Root + "/site/js/";
            byte[] areaDist = System.IO.File.ReadAllBytes(js + "area_dist.js"), subdomains = System.IO.File.ReadAllBytes(js + "subdomains.js");
            try {
            string p = Unique("省");
            int pid = Scalar(Post(dir + "Default.aspx", "provinceid", "0", "provincename", p, "alphabet", "S", "pri", "0", "state", "1"), "provinceid=(\\d+)");
            Assert.Contains("if(o)o.value=v;}\ne('provinceid','" + pid + "');e('provincename','" + p + "');", Get(dir + "Default.aspx?act=update_area_province&provinceid=" + pid));
            Assert.Contains("修改" + p + "成功！", Post(dir + "Default.aspx", "provinceid", pid.ToString(), "provincename", p, "alphabet", "SS", "pri", "0", "state", "1"));
            Assert.Contains(p + "</a></td><td>SS</td>", Get(dir + "Default.aspx"));
            Assert.Contains("<d>" + p + "</d>", File("/xml/area.province.xml"));

            int cid = Scalar(Post(dir + "cities.aspx?provinceid=" + pid, "provinceid", pid.ToString(), "cityid", "0", "cityname", p + "市",
                "alphabet", "S", "spell", "s" + pid, "pri", "0", "foreColor", "", "state", "0"), "cityid=(\\d+)");
            int other = Scalar(Post(dir + "cities.aspx?provinceid=" + pid, "provinceid", pid.ToString(), "cityid", "0", "cityname", p + "县",
                "alphabet", "S", "spell", "x" + pid, "pri", "0", "foreColor", "", "state", "0"), "cityid=(\\d+)");
            Assert.Contains(">" + p + "市</a>", Get(dir + "cities.aspx?provinceid=" + pid));

            Assert.Contains("添加东区 西区成功！", Post(dir + "districts.aspx?provinceid=" + pid + "&cityid=" + cid, "districtid", "0", "districtname", "东区 西区", "alphabet", "", "pri", "0"));
            string districts = Get(dir + "districts.aspx?provinceid=" + pid + "&cityid=" + cid);
            int east = Scalar(districts, "districtid=(\\d+)\">东区</a></td><td>dongqu</td>");
            int west = Scalar(districts, "districtid=(\\d+)\">西区</a>");
            Assert.Contains("<c>" + cid + "</c><d>" + west + "</d><e>西区</e>", File("/xml/area.districts.xml"));
            Post(dir + "districts.aspx?provinceid=" + pid + "&cityid=" + other, "districtid", "0", "districtname", "北区", "alphabet", "", "pri", "0");

            // deletes: each takes its own key
            Assert.Contains("删除完毕！", site.Send(Host, dir + "districts.aspx?act=remove_area_distric&provinceid=" + pid + "&cityid=" + cid + "&districtid=" + west + "&t=x", null, admin, null, referer).Text);
            districts = Get(dir + "districts.aspx?provinceid=" + pid + "&cityid=" + cid);
            Assert.DoesNotContain("西区", districts);
            Assert.Contains("东区", districts);
            site.Send(Host, dir + "cities.aspx?act=remove_area_city&provinceid=" + pid + "&cityid=" + cid + "&t=x", null, admin, null, referer);
            string cities = Get(dir + "cities.aspx?provinceid=" + pid);
            Assert.DoesNotContain(p + "市", cities);
            Assert.Contains(p + "县", cities);
            Assert.DoesNotContain("东区", Get(dir + "districts.aspx?provinceid=" + pid + "&cityid=" + cid));
            site.Send(Host, dir + "Default.aspx?act=remove_area_province&provinceid=" + pid + "&t=x", null, admin, null, referer);
            Assert.DoesNotContain(p, Get(dir + "Default.aspx"));
            Assert.DoesNotContain("北区", Get(dir + "districts.aspx?provinceid=" + pid + "&cityid=" + other));
            Assert.DoesNotContain("<a href=\"districts.aspx", Get(dir + "cities.aspx?provinceid=" + pid));
            } finally {
                System.IO.File.WriteAllBytes(js + "area_dist.js", areaDist);
                System.IO.File.WriteAllBytes(js + "subdomains.js", subdomains);
            }
        }

        [Fact] // M29
        public void ATransactionTypeIsEditedInTheGridAndTransXmlRewritten()
        {
            const string page = "/_sa/MgmtTrans/Default.aspx";
            Assert.Contains(">求购改<", GridEdit(page, "<td>15</td><td>7</td>", "7", "2", "求购改", "pet", "1"));
            Assert.Contains("<c>7</c><d>2</d><e>求购改</e><f>pet</f>", File("/xml/trans.xml"));
            Assert.Contains("'求购改'", File("/js/trans.js"));
            Assert.DoesNotContain(">求购改<", GridEdit(page, "<td>15</td><td>7</td>", "7", "2", "求购", "pet", "1"));
        }

        [Fact]
        public void AHostWithoutADotIsSentToSignInLikeAnyOther()
        {
            foreach (string host in new[] { "portal", Host })
            {
                var reply = site.Send(host, "/_sa/MgmtUsers/default.aspx");
                Assert.Equal(302, reply.Status);
                Assert.StartsWith("/signin.html?done=", reply.Headers["Location"]);
            }
        }

        [Fact] // M30, M31
        public void TheMembersListLinksEachRecordAndTheRecordShowsEveryColumn()
        {
            Assert.Contains("href=\"update.aspx?id=1\">admin</a>", Get("/_sa/MgmtUsers/default.aspx"));
            string record = Get("/_sa/MgmtUsers/update.aspx?id=1");
            Assert.Contains("<dt>username：</dt><dd>admin</dd>", record);
            Assert.Contains("<dt>original：</dt>", record);
            int id;
            string name;
            site.SignUp("o'", out id, out name);   // an apostrophe in the name
            Assert.Contains("href=\"update.aspx?id=" + id + "\">" + name.Replace("'", "&#39;") + "</a>", Get("/_sa/MgmtUsers/default.aspx"));
            Assert.Contains("<dt>username：</dt><dd>" + name.Replace("'", "&#39;") + "</dd>", Get("/_sa/MgmtUsers/update.aspx?id=" + id));
        }

        [Fact] // M30
        public void TheMembersListPageTwoGoesOnInTheOrderOfPageOne()
        {
            // eleven members sign in, then admin (userid 1): page 1 (ten, latest sign-in first) ends before the first of them
            int first = 0, id;
            string name;
            for (int i = 0; i < 11; i++) { site.SignUp("pg", out id, out name); if (i == 0) first = id; }
            site.Send(Host, "/login.aspx", "act=requestsignin&uid=admin&pwd=admin", admin);
            Assert.Contains("href=\"update.aspx?id=1\">", Get("/_sa/MgmtUsers/default.aspx"));
            Assert.Contains("href=\"update.aspx?id=" + first + "\">", Get("/_sa/MgmtUsers/default.aspx?pg=2"));
        }

        [Fact] // M32 (PrilaRio's page)
        public void TheRotatorListShowsThePicturesAndDeletesOne()
        {
            string path = SiteFixture.Root + "/site/xml/viewerData.xml";
            string before = System.IO.File.ReadAllText(path);
            System.IO.File.WriteAllText(path, before.Replace("</viewer>", "  <item id=\"99\" title=\"测试图片\" src=\"/a.jpg\" smallsrc=\"/b.jpg\" link=\"/c.htm\" />\n</viewer>"));
            Assert.Matches("<table[^>]*><tr><th>.*<td>测试图片</td>.*</table>", Get("/_sa/XmlRotator/Default.aspx"));
            Assert.Contains("删除成功", Get("/_sa/XmlRotator/Default.aspx?removexml=1&id=99"));
            Assert.DoesNotContain("测试图片", Get("/_sa/XmlRotator/Default.aspx"));
            Assert.Equal(before, System.IO.File.ReadAllText(path));
        }

        [Fact] // M37
        public void TheGathererRuleEditorShowsAndRewritesTheRulesOfTheGivenFile()
        {
            string path = SiteFixture.Root + "/site/App_Data/rules-test.xml";
            System.IO.File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\" ?><a><b><c>title</c><d><![CDATA[<h1>]]></d><e><![CDATA[<h1>(.*?)</h1>]]></e></b><b><c>body</c><d>x</d><e>y</e></b></a>");
            try
            {
                string page = "/JALMENIA/MgmtGatherer/XmlRegexUtilEdiotr.aspx?xmlurl=/App_Data/rules-test.xml&title=t&targeturl=u";
                string rows = Get(page);
                Assert.Contains("<td>body</td><td>x</td><td>y</td>", rows);
                Assert.Contains("<td>title</td><td>&lt;h1&gt;</td><td>&lt;h1&gt;(.*?)&lt;/h1&gt;</td>", rows);
                Assert.Contains("<td>body</td><td>&lt;p&gt;</td>", GridEdit(page, "<td>body</td>", "<p>", "<p>(.*?)</p>"));
                string rules = System.IO.File.ReadAllText(path);
                Assert.Contains("<c>body</c>\r\n<d><![CDATA[<p>]]></d>\r\n<e><![CDATA[<p>(.*?)</p>]]></e>".Replace("\r\n", Environment.NewLine), rules);
                Assert.Contains("<e><![CDATA[<h1>(.*?)</h1>]]></e>", rules);
            }
            finally { System.IO.File.Delete(path); }
        }

        [Fact]
        public void EmptyRequiredFieldsAndMissingKeysAreRefused()
        {
            const string dir = "/_sa/MgmtProvinces/";
            Assert.Equal("请输入省份名称", Post(dir + "Default.aspx", "provinceid", "0", "provincename", " ", "alphabet", "", "pri", "0", "state", "1"));
            Assert.Equal("请输入城市名称", Post(dir + "cities.aspx?provinceid=16", "provinceid", "16", "cityid", "0", "cityname", "", "alphabet", "", "spell", "", "pri", "0", "foreColor", "", "state", "0"));
            Assert.Equal("请输入区县名称", Post(dir + "districts.aspx?provinceid=16&cityid=26", "districtid", "0", "districtname", "", "alphabet", "", "pri", "0"));
            Assert.Equal("invalid provinceid", Get(dir + "cities.aspx"));
            Assert.Equal("invalid cityid", Get(dir + "districts.aspx?provinceid=16"));
            Assert.Equal("Invalid AId", Get("/_sa/MgmtArticle/RootList.aspx"));
            Assert.Equal("Invalid BID", Post("/_sa/MgmtCategories/Categories_C.aspx", "a_aid", "17", "b_bid", "0", "tits", "x", "spells", "", "pri", "0"));
            Assert.DoesNotContain("添加成功", Post("/_sa/MgmtCategories/Categories_A.aspx", "atit", "", "dir", "", "pri", "0", "spell", "", "state", "0"));
            Assert.StartsWith("<table", Post("/_sa/mgmt/menu/Default.aspx", "act", "CLS_INSERT", "text", "", "clsid", "0"));
        }
    }
}
