extern alias site;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using OleDbCommand = site::System.Data.OleDb.OleDbCommand;
using OleDbConnection = site::System.Data.OleDb.OleDbConnection;

namespace Site.Tests
{
    /// <summary>The Access-backed jobs (S1-S15): the services directory and its admin (dat.mdb), backup, restore and
    /// compact of dat.mdb, partner links, and the bank query (bank.mdb). Each test makes its own rows.</summary>
    [Collection("site")]
    public class AccessBackedTests : IDisposable
    {
        const string Host = "zz.portal.example";
        const string Mgmt = "/_sa/MgmtAccessData/";
        static readonly string Site = SiteFixture.Root + "/site";
        readonly SiteFixture site;
        readonly CookieContainer admin = new CookieContainer();

        public AccessBackedTests(SiteFixture site)
        {
            this.site = site;
            Assert.Equal("1", site.Send(Host, "/login.aspx", "act=requestsignin&uid=admin&pwd=admin", admin).Text);
            script = File.ReadAllBytes(Script);
        }

        // the category pages rewrite the front end's script: put it back as it was
        static readonly string Script = Site + "/js/module/services.abc.js";
        readonly byte[] script;
        public void Dispose() { File.WriteAllBytes(Script, script); }

        static string Name(string prefix) { return prefix + DateTime.Now.Ticks % 1000000; }

        string Get(string path) { return site.Send(Host, path, null, admin).Text; }
        string Post(string path, string form) { return site.Send(Host, path, form, admin).Text; }

        /// <summary>The target of a MessageUtil.Warning page (the page the admin is sent to after saving).</summary>
        static string Target(string warning)
        {
            Match m = Regex.Match(warning, "url=([^\"]*)\"");
            Assert.True(m.Success, warning);
            return WebUtility.HtmlDecode(m.Groups[1].Value);
        }

        static int IdIn(string url, string name) { return int.Parse(Regex.Match(url, "[?&]" + name + "=(\\d+)").Groups[1].Value); }

        int AddA(string tit) { return IdIn(Target(Post(Mgmt + "A.aspx", "tit=" + tit + "&state=1&pri=9")), "aid"); }
        int AddB(int aid, string tit) { return IdIn(Target(Post(Mgmt + "b.aspx?aid=" + aid, "tit=" + tit + "&state=1&pri=9&aid=" + aid)), "bid"); }
        int AddC(int aid, int bid, string tit) { return IdIn(Target(Post(Mgmt + "c.aspx?aid=" + aid + "&bid=" + bid, "tit=" + tit + "&state=1&pri=9&aid=" + aid)), "cid"); }

        static string ServiceForm(int aid, int bid, int cid, string tit, int cityid = 26, string id = null)
        {
            return "cityid=" + cityid + "&aid=" + aid + "&bid=" + bid + "&cid=" + cid + (id == null ? "" : "&id=" + id)
                + "&url=&tit=" + tit + "&src=&summary=电话：0371-1&eBox1=说明&pri=5&state=1&alphabet=&foreColor=&backColor=&fontBold=false&cssText=&returnMode=1";
        }

        int AddService(int aid, int bid, int cid, string tit, int cityid = 26)
        {
            return IdIn(Target(Post(Mgmt + "post.aspx", ServiceForm(aid, bid, cid, tit, cityid))), "id");
        }

        string Delete(string query)
        {
            return site.Send(Host, Mgmt + "A.aspx?act=del&" + query, null, admin, null, "http://" + Host + Mgmt + "A.aspx").Text;
        }

        [Fact] // S1
        public void TheDirectoryListShowsANewEntryFirst()
        {
            int aid = AddA(Name("目录"));
            string tit = Name("新条目");
            int id = AddService(aid, 0, 0, tit);
            string page = site.Send(Host, "/services/a" + aid + ".htm").Text;
            Assert.Contains("<ul onmouseover=\"ulms(this);\"><li><a href=\"/services/" + id + ".htm\">" + tit + "</a></li>", page);
            Delete("tb=a&aid=" + aid);
        }

        [Fact] // S1
        public void PageTwoOfTheDirectoryGoesOnInPageOnesOrder()
        {
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Site + "/App_Data/dat.mdb"))
            {
                db.Open();
                try
                {
                    // sixty-one old entries: the newest ids, dated last
                    for (int i = 0; i < 61; i++)
                        new OleDbCommand("INSERT INTO [Services] (aid,bid,cid,cityid,tit,pri,state,fontBold,pubdate) VALUES (1,0,0,26,'翻页" + i + "',0,1,0,'2001-01-01 10:00:00')", db).ExecuteNonQuery();
                    var pages = new[] { "", "?pg=2" }.Select(q => Regex.Matches(site.Send(Host, "/services/a1.htm" + q).Text, "<li><a href=\"/services/(\\d+)\\.htm\">")
                        .Cast<Match>().Select(m => m.Groups[1].Value).ToArray()).ToArray();
                    Assert.Equal(60, pages[0].Length);
                    Assert.Empty(pages[0].Intersect(pages[1]));
                }
                finally { new OleDbCommand("DELETE * FROM [Services] WHERE tit LIKE '翻页%'", db).ExecuteNonQuery(); }
            }
        }

        [Fact] // S2
        public void AnEntryShowsItsCategoriesAndCountsAGuestsVisitOnly()
        {
            string a = Name("详情A"), b = Name("详情B"), tit = Name("详情条目");
            int aid = AddA(a), bid = AddB(aid, b), id = AddService(aid, bid, 0, tit);
            string page = site.Send(Host, "/services/" + id + ".htm").Text;
            Assert.Contains("<a href=\"/services/a" + aid + ".htm\">" + a + "</a> &gt;&gt; <a href=\"/services/a" + aid + "b" + bid + ".htm\">" + b + "</a> &gt;&gt; " + tit + "电话", page);
            Assert.Contains("<h2>" + tit + "电话</h2>", page);
            Assert.Contains("浏览：0", page);
            Assert.Contains("浏览：1", Get("/services/" + id + ".htm"));               // the guest's visit counted
            Assert.Contains("浏览：1", site.Send(Host, "/services/" + id + ".htm").Text); // the admin's did not
            id = IdIn(Target(Post(Mgmt + "post.aspx", ServiceForm(aid, bid, 0, tit).Replace("summary=电话：0371-1", "summary=%3Cb%3E电话%3C%2Fb%3E"))), "id");
            Assert.Contains("<div class=\"info\">&lt;b&gt;电话&lt;/b&gt;　网址：", site.Send(Host, "/services/" + id + ".htm").Text);
            Delete("tb=a&aid=" + aid);
        }

        [Fact] // S3
        public void ATopCategoryIsAddedListedEditedAndWrittenToTheScript()
        {
            string tit = Name("顶级"), edited = Name("顶级改");
            int aid = AddA(tit);
            Assert.Matches("(?s)<table[^>]*>.*<td>" + aid + "</td><td><a href=\"b.aspx\\?aid=" + aid + "\">" + tit + "</a></td>.*</table>\\s*<form method=\"post\" action=\"A.aspx\">", Get(Mgmt + "A.aspx"));
            Assert.Contains("'" + tit + "'", File.ReadAllText(Script));
            Assert.Contains("编辑成功", Post(Mgmt + "A.aspx?aid=" + aid, "tit=" + edited + "&state=0&pri=2"));
            Assert.Matches("<script type=\"text/javascript\">[^<]*function eye\\([^<]*eye\\('aid'," + aid + "\\);eye\\('tit','" + edited + "'\\);eye\\('pri',2\\);eye\\('state',0\\);\\s*</script>", Get(Mgmt + "A.aspx?act=editstatus&aid=" + aid));
            Assert.Contains("'" + edited + "'", File.ReadAllText(Script));
            string quoted = Name("顶'级");   // an apostrophe in the list and in the edit view's script
            Post(Mgmt + "A.aspx?aid=" + aid, "tit=" + quoted + "&state=0&pri=2");
            Assert.Contains("\">" + quoted.Replace("'", "&#39;") + "</a></td>", Get(Mgmt + "A.aspx"));
            Assert.Contains("eye('tit','" + quoted.Replace("'", "\\u0027") + "');", Get(Mgmt + "A.aspx?act=editstatus&aid=" + aid));
            Delete("tb=a&aid=" + aid);
        }

        [Fact] // S4
        public void DeletingACategoryTakesItsLowerLevelsAndEntriesOnly()
        {
            int aid = AddA(Name("删A")), bid = AddB(aid, Name("删B")), cid = AddC(aid, bid, Name("删C"));
            int id = AddService(aid, bid, cid, Name("删条目"));
            int other = AddA(Name("留A")), otherB = AddB(other, Name("留B")), kept = AddService(other, otherB, 0, Name("留条目")), gone = AddService(other, otherB, 0, Name("去条目"));

            Assert.Contains("删除成功", Delete("tb=services&aid=" + other + "&bid=" + otherB + "&cid=0&id=" + gone));
            Assert.DoesNotContain("/services/" + gone + ".htm", site.Send(Host, "/services/a1.htm").Text);
            Assert.Contains("删除成功", Delete("tb=a&aid=" + aid));
            Assert.DoesNotContain("b.aspx?aid=" + aid + "\"", Get(Mgmt + "A.aspx"));
            Assert.DoesNotContain("<tr onmouseover", Get(Mgmt + "b.aspx?aid=" + aid));
            Assert.DoesNotContain("<tr onmouseover", Get(Mgmt + "c.aspx?aid=" + aid + "&bid=" + bid));
            string list = site.Send(Host, "/services/a1.htm").Text;
            Assert.DoesNotContain("/services/" + id + ".htm", list);
            Assert.Contains("/services/" + kept + ".htm", list);
            Assert.Contains("c.aspx?aid=" + other + "&bid=" + otherB + "\"", Get(Mgmt + "b.aspx?aid=" + other));
            Delete("tb=a&aid=" + other);
        }

        [Fact] // S5
        public void AnAjaxPostChangesOneColumnOfOneRow()
        {
            int aid = AddA(Name("列")), other = AddA(Name("列二"));
            Assert.Equal("3", Post(Mgmt + "A.aspx?act=ajaxpost", "tb=a&identityName=aid&identityValue=" + aid + "&updateColumnName=pri&updateColumnValue=3"));
            Assert.Contains("eye('pri',3);eye('state',1);", Get(Mgmt + "A.aspx?act=editstatus&aid=" + aid));
            Assert.Contains("eye('pri',9);", Get(Mgmt + "A.aspx?act=editstatus&aid=" + other));
            Assert.Equal("invalid parameter", Post(Mgmt + "A.aspx?act=ajaxpost", "tb=a&identityName=aid&identityValue=" + aid + "&updateColumnName=pri&updateColumnValue=1 OR 1=1"));
            Delete("tb=a&aid=" + aid);
            Delete("tb=a&aid=" + other);
        }

        [Fact] // S6
        public void ASecondLevelCategoryIsAddedListedAndEdited()
        {
            int aid = AddA(Name("二级上")), other = AddA(Name("二级旁"));
            string tit = Name("二'级"), edited = Name("二'级改");
            int bid = AddB(aid, tit);
            Assert.Contains("<td>" + bid + "</td><td><a href=\"c.aspx?aid=" + aid + "&bid=" + bid + "\">" + tit.Replace("'", "&#39;") + "</a></td>", Get(Mgmt + "b.aspx?aid=" + aid));
            Assert.DoesNotContain("<tr onmouseover", Get(Mgmt + "b.aspx?aid=" + other));
            Assert.Contains("编辑成功", Post(Mgmt + "b.aspx?aid=" + aid + "&bid=" + bid, "tit=" + edited + "&state=1&pri=4&aid=" + aid));
            Assert.Contains("eye('bid'," + bid + ");eye('aid'," + aid + ");eye('tit','" + edited.Replace("'", "\\u0027") + "');eye('pri',4);eye('state',1);", Get(Mgmt + "b.aspx?act=editstatus&aid=" + aid + "&bid=" + bid));
            Delete("tb=a&aid=" + aid);
            Delete("tb=a&aid=" + other);
        }

        [Fact] // S7
        public void AThirdLevelCategoryIsAddedListedAndEdited()
        {
            int aid = AddA(Name("三级上")), bid = AddB(aid, Name("三级中"));
            string tit = Name("三'级"), edited = Name("三'级改");
            int cid = AddC(aid, bid, tit);
            Assert.Contains("<td>" + cid + "</td><td><a href=\"list.aspx?aid=" + aid + "&bid=" + bid + "&cid=" + cid + "\">" + tit.Replace("'", "&#39;") + "</a></td>", Get(Mgmt + "c.aspx?aid=" + aid + "&bid=" + bid));
            Assert.Contains("编辑成功", Post(Mgmt + "c.aspx?aid=" + aid + "&bid=" + bid + "&cid=" + cid, "tit=" + edited + "&state=0&pri=1&aid=" + aid));
            Assert.Contains("eye('cid'," + cid + ");eye('aid'," + aid + ");eye('bid'," + bid + ");eye('tit','" + edited.Replace("'", "\\u0027") + "');eye('pri',1);eye('state',0);",
                Get(Mgmt + "c.aspx?act=editstatus&aid=" + aid + "&bid=" + bid + "&cid=" + cid));
            Delete("tb=a&aid=" + aid);
        }

        [Fact] // S8
        public void AListingKeepsThePostedCityAndIsEdited()
        {
            int aid = AddA(Name("发布"));
            string tit = Name("测试条目"), edited = Name("修'改条目");
            int id = AddService(aid, 0, 0, tit, 27);
            string form = Get(Mgmt + "post.aspx?id=" + id);
            Assert.Contains("e('cityid',27);e('tit','" + tit + "');", form);
            Assert.Contains("e('alphabet','C');", form);   // 测 -> ce
            string saved = Post(Mgmt + "post.aspx", ServiceForm(aid, 0, 0, edited, 1, id.ToString()).Replace("eBox1=说明", "eBox1=%3Cb%3E说明%3C%2Fb%3E"));
            Assert.Contains(edited + "修改成功", saved);
            Assert.Equal("post.aspx?aid=" + aid + "&bid=0&cid=0&id=" + id, Target(saved));
            form = Get(Mgmt + "post.aspx?id=" + id);
            Assert.Contains("e('cityid',1);e('tit','" + edited.Replace("'", "\\u0027") + "');", form);
            Assert.Contains("&lt;b&gt;说明&lt;/b&gt;</textarea>", form);
            Delete("tb=a&aid=" + aid);
        }

        [Fact] // S9
        public void TheReturnModeIsSavedInConfigXml()
        {
            string config = Site + Mgmt + "config.xml";
            byte[] saved = File.ReadAllBytes(config);
            try
            {
                Assert.Equal("2", Post(Mgmt + "post.aspx?act=ajaxPostReturnMode", "returnMode=2"));
                Assert.Contains("<returnMode>2</returnMode>", File.ReadAllText(config));
                Assert.Contains("e('returnMode',2);", Get(Mgmt + "post.aspx"));
            }
            finally { File.WriteAllBytes(config, saved); }
        }

        [Fact] // S10, S11
        public void RestoreBringsBackTheBackedUpData()
        {
            string tit = Name("备份后");
            Assert.Equal("1", Get("/_sa/MgmtDatabase/Access.aspx?act=backup"));
            int aid = AddA(tit);
            Assert.Contains(tit, Get(Mgmt + "A.aspx"));
            Assert.Equal("1", Get("/_sa/MgmtDatabase/Access.aspx?act=restore"));
            string list = Get(Mgmt + "A.aspx");
            Assert.DoesNotContain(tit, list);
            Assert.Contains("<a href=\"b.aspx?aid=1\">生活服务</a>", list);
        }

        [Fact] // S12
        public void CompactLeavesTheDataReadable()
        {
            string tit = Name("压缩");
            int aid = AddA(tit);
            Assert.Equal("1", Get("/_sa/MgmtDatabase/Access.aspx?act=compact"));
            Assert.False(File.Exists(Site + "/App_Data/tmp.mdb"));
            Assert.Contains("<a href=\"b.aspx?aid=" + aid + "\">" + tit + "</a>", Get(Mgmt + "A.aspx"));
            Delete("tb=a&aid=" + aid);
        }

        [Fact] // S13
        public void APartnerCategoryIsAddedListedAndEdited()
        {
            const string page = "/_sa/MgmtPartners/default.aspx";
            string tit = Name("伙伴分类"), edited = Name("伙伴分类改");
            Assert.Contains(tit + "发布成功", Post(page, "act=submit&tit=" + tit + "&pri=9&imageShowMode=true&displayNumber=6&isRunSlideEffect=false&slideEffectScript="));
            string aid = Regex.Match(Get(page), "<td>(\\d+)</td><td><a href=\"datalist.aspx\\?aid=\\d+\">" + tit + "</a> \\(0\\)</td><td><img src=\"/ig/imagelist/31.gif\"").Groups[1].Value;
            Assert.NotEqual("", aid);
            Assert.Contains("修改成功", Post(page + "?aid=" + aid, "act=submit&tit=" + edited + "&pri=9&imageShowMode=false&displayNumber=7&isRunSlideEffect=true&slideEffectScript=s"));
            Assert.Contains("e('aid','" + aid + "');e('tit','" + edited + "');e('pri','9');e('imageShowMode','False');e('displayNumber','7');e('isRunSlideEffect','True');",
                Get(page + "?aid=" + aid + "&act=update"));
        }

        [Fact] // S14
        public void APartnerLinkIsAddedListedAndEditedInItsCategory()
        {
            const string page = "/_sa/MgmtPartners/datalist.aspx";
            string tit = Name("伙伴链接"), edited = Name("伙伴's链接改");   // an apostrophe in the title: the edit script and the list keep it
            string saved = Post(page + "?aid=2", "act=submit&tit=" + tit + "&pri=9&src=&url=http://partner.example/");
            Assert.Contains(tit + "发布成功", saved);
            int id = IdIn(Target(saved), "id");
            Assert.Contains("<td><a href=\"?aid=2&id=" + id + "&act=update\">" + tit + "</a></td>", Get(page + "?aid=2"));
            Assert.DoesNotContain(tit, Get(page + "?aid=1"));
            Assert.Contains("修改成功", Post(page + "?aid=2&id=" + id, "act=submit&tit=" + edited + "&pri=8&src=/ig/p.gif&url=http://partner2.example/"));
            Assert.Contains("e('id','" + id + "');e('aid','2');e('pri','8');e('tit','" + edited.Replace("'", "\\u0027") + "');e('src','/ig/p.gif');e('url','http://partner2.example/');",
                Get(page + "?aid=2&id=" + id + "&act=update"));
            Assert.Contains("&act=update\">" + edited.Replace("'", "&#39;") + "</a></td>", Get(page + "?aid=2"));
        }

        [Fact] // S14
        public void APartnerCategorysSecondPageShowsTheRestOfItsLinks()
        {
            string tit = Name("伙伴多页");
            Post("/_sa/MgmtPartners/default.aspx", "act=submit&tit=" + tit + "&pri=9&imageShowMode=false&displayNumber=6&isRunSlideEffect=false&slideEffectScript=");
            string aid = Regex.Match(Get("/_sa/MgmtPartners/default.aspx"), "datalist.aspx\\?aid=(\\d+)\">" + tit + "<").Groups[1].Value;
            for (int i = 0; i < 21; i++) // the first link first by priority, the rest by id
                Post("/_sa/MgmtPartners/datalist.aspx", "act=submit&aid=" + aid + "&id=0&tit=" + tit + "-" + i + "&pri=" + (i == 0 ? 9 : 0) + "&src=&url=http://p.example/");
            string first = Get("/_sa/MgmtPartners/datalist.aspx?aid=" + aid);
            Assert.DoesNotContain(tit + "-1<", first);
            string second = Get("/_sa/MgmtPartners/datalist.aspx" + WebUtility.HtmlDecode(Regex.Match(first, "href=\"([^\"]*)\" target=\"_self\">\\[2\\]").Groups[1].Value));
            Assert.Contains(tit + "-1<", second);
            Assert.DoesNotContain(tit + "-2<", second);
        }

        [Fact] // S15
        public void TheBankQueryFindsTheInsertedBranchOnly()
        {
            string name = Name("中国银行郑州测试支行");
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Site + "/Tools/BankQuery/bank.mdb"))
            {
                db.Open();
                new OleDbCommand("INSERT INTO [Banks] (cityid,districtid,bankiypeid,netkName,address,tel) VALUES (26,4,3,'" + name + "','金水区测试路1号','0371-1')", db).ExecuteNonQuery();
                try
                {
                    Assert.Equal("<ul><li><a title=\"金水区测试路1号 电话：0371-1\" onmouseover=\"ms(this);\">" + name + "</a></li></ul>",
                        site.Send(Host, "/Tools/BankQuery/Default.aspx?pov=16&cty=26&bnk=3&dst=4").Text.Split(new[] { "<div" }, StringSplitOptions.None)[0]);
                    string other = site.Send(Host, "/Tools/BankQuery/Default.aspx?pov=16&cty=26&bnk=3&dst=2").Text;
                    Assert.Contains("中国银行郑州大学路支行", other);
                    Assert.DoesNotContain(name, other);
                    Assert.Equal("Sorry, No Records Matched.", site.Send(Host, "/Tools/BankQuery/Default.aspx?pov=16&cty=27&bnk=3&dst=4").Text);
                    // no district, or one that is not a number: every district of the city
                    Assert.Contains(name, site.Send(Host, "/Tools/BankQuery/Default.aspx?pov=16&cty=26&bnk=3").Text);
                    Assert.Contains(name, site.Send(Host, "/Tools/BankQuery/Default.aspx?pov=16&cty=26&bnk=3&dst=x").Text);
                    Assert.Equal("河南省郑州市本机地址", site.Send(Host, "/Tools/BankQuery/Default.aspx", "act=provincequery").Text);
                }
                finally { new OleDbCommand("DELETE * FROM [Banks] WHERE netkName='" + name + "'", db).ExecuteNonQuery(); }
            }
        }

        [Fact]
        public void MissingValuesAreRefusedWhereTheCodeRefusesThem()
        {
            Assert.Equal("taName is null", Delete("tb=&aid=1"));
            Assert.Equal("aid is null", Get(Mgmt + "b.aspx"));
            Assert.Equal("invalid request", Get(Mgmt + "c.aspx?aid=1"));
            Assert.Equal(404, site.Send(Host, "/services/0.htm").Status);
            Assert.Equal(404, site.Send(Host, "/services/99999999.htm").Status);
            Assert.Equal("Sorry, No Records Matched.", site.Send(Host, "/Tools/BankQuery/Default.aspx").Text);

            // a listing with neither title nor initial, and a partner link with no category, are not saved
            int aid = AddA(Name("拒绝"));
            Assert.Equal(500, site.Send(Host, Mgmt + "post.aspx", ServiceForm(aid, 0, 0, ""), admin).Status);
            Assert.DoesNotContain(".htm\"></a></li>", site.Send(Host, "/services/a" + aid + ".htm").Text);
            Delete("tb=a&aid=" + aid);
            string link = Name("无分类链接");
            Post("/_sa/MgmtPartners/datalist.aspx", "act=submit&tit=" + link + "&pri=9&src=&url=http://x.example/");
            Assert.DoesNotContain(link, Get("/_sa/MgmtPartners/datalist.aspx?aid=0"));

            File.Delete(Site + "/App_Data/dat.mdb.bak");
            Assert.Equal("备份数据库不存在", Get("/_sa/MgmtDatabase/Access.aspx?act=restore"));
        }
    }
}
