using System;
using System.Linq;
using System.Net;
using System.Text;
using WebUti;
using Xunit;

namespace Site.Tests
{
    /// <summary>The public list pages (L1-L10): ads this class inserts for users 7001-7004 in 郑州 (zz, 26) and 洛阳 (ly, 27).</summary>
    [Collection("site")]
    public class ListingTests
    {
        const string Zz = "zz.portal.example", Ly = "ly.portal.example";
        readonly SiteFixture site;
        static bool seeded;

        public ListingTests(SiteFixture site)
        {
            this.site = site;
            typeof(SqlDatabase).GetField("CONNECTIONSTRING").SetValue(null, System.Xml.Linq.XDocument.Load(SiteFixture.Root + "/site/Web.config")
                .Root.Element("connectionStrings").Elements("add").ElementAt(1).Attribute("connectionString").Value);
            if (seeded) return;
            var sql = new StringBuilder("DELETE FROM [User_Favorite] WHERE userid=7100;DELETE FROM [Users_Company] WHERE userid=7001;");
            foreach (var t in new[] { "Realty", "Vehicle", "Pet", "FleaMarket", "Edu", "Recruit", "Hunting", "Article", "Integrated" })
                sql.Append("DELETE FROM [" + t + "] WHERE userid BETWEEN 7001 AND 7004;");
            const string realty = "INSERT INTO [Realty] ([userid],[cityid],[districtid],[trans],[bid],[cid],[title],[price],[agent],[room],[pubdate]) VALUES ";
            sql.Append(realty + "(7001,26,1,1,5,5,N'列甲 中原住宅出租','1800',0,2,'2024-05-01 10:00:00');");
            sql.Append(realty + "(7001,26,2,1,5,6,N'列乙 二七经济适用房','900-1000',1,3,'2024-05-02 10:00:00');");
            sql.Append(realty + "(7001,26,1,4,8,8,N'列丙 临街门面出售','60',1,0,'2024-05-03 10:00:00');");
            sql.Append(realty + "(7001,27,0,1,5,5,N'列丁 洛阳住宅出租','1800',0,2,'2024-05-04 10:00:00');");
            for (int i = 1; i <= 21; i++) sql.Append(realty + "(7004,26,3,2,5,5,N'列翻页" + i + "号','600',0,1,'2024-04-" + i.ToString("00") + " 10:00:00');");
            sql.Append("INSERT INTO [Vehicle] ([userid],[cityid],[districtid],[trans],[bid],[cid],[title],[price],[agent],[pubdate]) VALUES (7001,26,1,1,1,1,N'列车甲 轿车','12',0,'2024-05-01 10:00:00'),(7001,26,1,1,2,0,N'列车乙 摩托车','1800',1,'2024-05-02 10:00:00');");
            sql.Append("INSERT INTO [Pet] ([userid],[cityid],[districtid],[trans],[bid],[cid],[title],[price],[agent],[newold],[pubdate]) VALUES (7001,26,1,1,27,29,N'列宠甲 泰迪','900',0,0,'2024-05-01 10:00:00'),(7001,26,2,1,34,0,N'列宠乙 狗笼','50',1,8,'2024-05-02 10:00:00');");
            sql.Append("INSERT INTO [FleaMarket] ([userid],[cityid],[districtid],[trans],[bid],[cid],[title],[price],[agent],[newold],[pubdate]) VALUES (7001,26,1,1,16,21,N'列跳甲 手机','900',0,9,'2024-05-01 10:00:00'),(7001,26,1,2,17,23,N'列跳乙 求购笔记本','',0,0,'2024-05-02 10:00:00');");
            sql.Append("INSERT INTO [Edu] ([userid],[cityid],[districtid],[trans],[bid],[cid],[title],[price],[agent],[pubdate]) VALUES (7001,26,1,1,21,25,N'列教甲 小学数学','50',0,'2024-05-01 10:00:00'),(7001,26,1,2,24,27,N'列教乙 英语培训','3000',1,'2024-05-02 10:00:00');");
            sql.Append("INSERT INTO [Recruit] ([userid],[cityid],[districtid],[bid],[cid],[title],[salary],[workyears],[degree],[pubdate]) VALUES (7001,26,1,11,10,N'列招甲 软件工程师',5,3,2,'2024-05-01 10:00:00'),(7001,26,2,13,15,N'列招乙 服务员',2,0,1,'2024-05-02 10:00:00');");
            sql.Append("INSERT INTO [Users_Company] ([id],[userid],[cityid],[districtid],[company]) VALUES (7001,7001,26,1,N'L7测试公司');");
            sql.Append("INSERT INTO [Hunting] ([id],[userid],[cityid],[districtid],[bid],[cid],[title],[sex],[age],[degree],[workyears],[salary],[pubdate]) VALUES (7002,7002,26,1,11,10,N'列求甲 软件开发',N'男',25,3,2,5,'2024-05-01 10:00:00'),(7003,7003,26,2,13,16,N'列求乙 厨师',N'女',30,1,5,3,'2024-05-02 10:00:00');");
            sql.Append("INSERT INTO [Article] ([userid],[cityid],[aid],[bid],[cid],[tit],[pri],[pubdate],[fontBold]) VALUES (7001,26,17,35,0,N'列文甲 本地新闻',0,'2024-05-01 10:00:00',0),(7001,26,17,36,0,N'列文乙 生活常识',0,'2024-05-02 10:00:00',0);");
            sql.Append("INSERT INTO [Integrated] ([userid],[cityid],[aid],[bid],[cid],[tit],[pri],[pubdate],[fontBold]) VALUES (7001,26,18,37,0,N'列整甲 便民',0,'2024-05-01 10:00:00',0),(7001,26,19,38,0,N'列整乙 电话',0,'2024-05-02 10:00:00',0);");
            SqlDatabase.ExecuteNonQuery(sql.ToString());
            seeded = true;
        }

        /// <summary>The ads of the list (the text of each ad link), in page order.</summary>
        string[] Ads(string host, string path)
        {
            var reply = site.Send(host, path);
            Assert.Equal(200, reply.Status);
            string page = reply.Text;
            return System.Text.RegularExpressions.Regex.Matches(page, "<a href=\"/\\w+/\\d+\\.htm\" target=\"_blank\"[^>]*>(.*?)</a>")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value.Replace("<span class=\"wd\">", "").Replace("</span>", ""))
                .Where(t => t.StartsWith("列")).ToArray();
        }

        [Fact] // L1
        public void TheRealtyListShowsItsCitysAdsNarrowedByEachFilter()
        {
            Assert.Equal(new[] { "列乙 二七经济适用房", "列甲 中原住宅出租" }, Ads(Zz, "/realty/a1.htm?uid=7001"));
            Assert.Equal(new[] { "列丁 洛阳住宅出租" }, Ads(Ly, "/realty/a1.htm?uid=7001"));
            Assert.Equal(new[] { "列丙 临街门面出售" }, Ads(Zz, "/realty/a4.htm?uid=7001"));
            Assert.Equal(new[] { "列甲 中原住宅出租" }, Ads(Zz, "/realty/a1d1.htm?uid=7001"));
            Assert.Equal(new[] { "列乙 二七经济适用房" }, Ads(Zz, "/realty/a1b5c6.htm?uid=7001"));
            Assert.Equal(new[] { "列乙 二七经济适用房" }, Ads(Zz, "/realty/a1e1.htm?uid=7001"));
            Assert.Equal(new[] { "列甲 中原住宅出租" }, Ads(Zz, "/realty/a1f8.htm?uid=7001"));
            Assert.Empty(Ads(Ly, "/realty/a1f5.htm?uid=7001")); // 郑州's ranged price 900-1000 stays in 郑州
            Assert.Equal(new[] { "列乙 二七经济适用房" }, Ads(Zz, "/realty/a1g3.htm?uid=7001"));
            Assert.Equal(new[] { "列甲 中原住宅出租" }, Ads(Zz, "/realty/a0.htm?uid=7001&wd=" + Uri.EscapeDataString("中原")));
            SqlDatabase.ExecuteNonQuery("DELETE FROM [Realty] WHERE userid=7005;INSERT INTO [Realty] ([userid],[cityid],[districtid],[trans],[bid],[cid],[title],[price],[agent]) VALUES (7005,26,1,1,5,5,N'列戊 <b>粗体</b>住宅','1',0);");
            Assert.Equal(new[] { "列戊 &lt;b&gt;粗体&lt;/b&gt;住宅" }, Ads(Zz, "/realty/a1.htm?uid=7005&wd=" + Uri.EscapeDataString("粗体")));
            Assert.Contains("name=\"wd\" value=\"&quot;粗体&quot;\"", site.Send(Zz, "/realty/a1.htm?uid=7005&wd=" + Uri.EscapeDataString("\"粗体\"")).Text);
            string page = site.Send(Zz, "/realty/a1d1.htm").Text;
            Assert.Contains("<title>中原区_郑州出租_郑州租房售房</title>", page);
            Assert.Contains("<a href=\"/realty/a1b5d1.htm\">住宅</a>", page);
        }

        [Fact] // L2
        public void TheVehicleListPricesCarsInTenThousands()
        {
            string page = site.Send(Zz, "/vehicle/a1.htm?uid=7001").Text;
            Assert.Contains(">12万</a>", page);
            Assert.Contains(">1800元</a>", page);
            Assert.Equal(new[] { "列车甲 轿车" }, Ads(Zz, "/vehicle/a1b1c1.htm?uid=7001"));
        }

        [Fact] // L3
        public void ThePetListOffersNewnessOnlyForSupplies()
        {
            Assert.Equal(new[] { "列宠乙 狗笼", "列宠甲 泰迪" }, Ads(Zz, "/pet/a1.htm?uid=7001"));
            Assert.DoesNotContain("<dt>新旧：</dt>", site.Send(Zz, "/pet/a1b27.htm").Text);
            Assert.Equal(new[] { "列宠乙 狗笼" }, Ads(Zz, "/pet/a1b34g8.htm?uid=7001"));
        }

        [Fact] // L4
        public void TheRecruitListShowsOpeningsOrSendsToTheWizardWhenEmpty()
        {
            string page = site.Send(Zz, "/recruit/a1.htm?uid=7001").Text;
            Assert.Contains("<a href=\"/company/7001.htm\" target=\"_blank\">L7测试公司</a>", page);
            Assert.Equal(new[] { "列招甲 软件工程师" }, Ads(Zz, "/recruit/a1f5g3.htm?uid=7001"));
            SqlDatabase.ExecuteNonQuery("DELETE FROM [Users_Company] WHERE userid=7005;DELETE FROM [Recruit] WHERE userid=7005;INSERT INTO [Users_Company] ([id],[userid],[cityid],[districtid],[company]) VALUES (7005,7005,26,1,N'L7<b>公司</b>');"
                + "INSERT INTO [Recruit] ([userid],[cityid],[districtid],[bid],[cid],[title],[salary],[workyears],[degree]) VALUES (7005,26,1,11,10,N'列招丙 <b>前台</b>',5,3,2);");
            page = site.Send(Zz, "/recruit/a1.htm?uid=7005&wd=" + Uri.EscapeDataString("前台")).Text;
            Assert.Contains("target=\"_blank\">列招丙 &lt;b&gt;<span class=\"wd\">前台</span>&lt;/b&gt;</a>", page);
            Assert.Contains("target=\"_blank\">L7&lt;b&gt;公司&lt;/b&gt;</a>", page);
            var empty = site.Send(Ly, "/recruit/a1.htm?uid=7001");
            Assert.Equal(302, empty.Status);
            Assert.Equal("http://www.portal.example/wizard/recruit/Default.aspx?spell=ly", empty.Headers["Location"]);
        }

        [Fact] // L5
        public void TheHuntingListShowsResumesByCategory()
        {
            string page = site.Send(Zz, "/hunting/a2b13.htm").Text;
            Assert.Contains("<a href=\"/hunting/7003.htm\" target=\"_blank\" title=\"列求乙 厨师\">列求乙 厨师</a>", page);
            Assert.DoesNotContain("列求甲", page);
        }

        [Fact] // L6
        public void UidShowsOneUsersAds()
        {
            string[] ads = Ads(Zz, "/realty/a0.htm?uid=7001");
            Assert.Equal(new[] { "列丙 临街门面出售", "列乙 二七经济适用房", "列甲 中原住宅出租" }, ads);
            Assert.Equal(new[] { "列求甲 软件开发" }, Ads(Zz, "/hunting/a2.htm?uid=7002"));
        }

        [Fact] // L7
        public void AFavouriteIsStoredOnceWithTheListsCity()
        {
            var cookies = new CookieContainer();
            cookies.Add(new Cookie("userid", "7100", "/", ".portal.example"));
            int id = int.Parse(site.Send(Ly, "/realty/a1.htm", "act=addfavorite&t=列丁&u=/realty/70001.htm", cookies).Text);
            Assert.True(id > 0);
            Assert.Equal("0", site.Send(Ly, "/realty/a1.htm", "act=addfavorite&t=列丁&u=/realty/70001.htm", cookies).Text);
            Assert.Equal(27, (int)SqlDatabase.ExecuteScalar("SELECT cityid FROM [User_Favorite] WHERE id=" + id));
            // the list row's link calls addFavorite, which the list's own script defines
            string list = site.Send(Ly, "/realty/a1.htm?uid=7001").Text;
            Assert.Matches("<dd class=\"fav\"><a href=\"javascript:;\" onclick=\"return addFavorite\\(this,7001,\\d+\\)\">", list);
            Assert.Contains("function addFavorite(", site.Send(Ly, System.Text.RegularExpressions.Regex.Match(list, "src=\"(/js/module/uti\\.js[^\"]*)\"").Groups[1].Value).Text);
            const string engine = "/module/backroom/engine.aspx";
            const string form = "act=useraddfavorite&aid=5&bid=1&cid=1&tit=列车甲&url=/vehicle/70002.htm";
            id = int.Parse(site.Send(Zz, engine, form, cookies).Text);
            Assert.Equal(5, (int)SqlDatabase.ExecuteScalar("SELECT aid FROM [User_Favorite] WHERE id=" + id));
            Assert.Equal("您的收藏夹中已经有【列车甲】", site.Send(Zz, engine, form, cookies).Text);
        }

        [Fact] // L8
        public void TheFleaMarketListShowsSecondHandGoods()
        {
            Assert.Equal(new[] { "列跳甲 手机" }, Ads(Zz, "/fleamarket/a1.htm?uid=7001"));
            Assert.Equal(new[] { "列跳甲 手机" }, Ads(Zz, "/fleamarket/a0g9.htm?uid=7001"));
            Assert.Contains("<title>郑州求购_郑州跳骚市场</title>", site.Send(Zz, "/fleamarket/a2.htm").Text);
        }

        [Fact] // L9
        public void TheEduListShowsTheCategoriesOfItsType()
        {
            string page = site.Send(Zz, "/edu/a2.htm?uid=7001").Text;
            Assert.Contains("<a href=\"/edu/a2b24.htm\">语言培训</a>", page);
            Assert.DoesNotContain("小学家教", page);
            Assert.Equal(new[] { "列教乙 英语培训" }, Ads(Zz, "/edu/a2.htm?uid=7001"));
        }

        [Fact] // L10
        public void ArticleAndIntegratedListsShowACategorysItems()
        {
            Assert.Equal(new[] { "列文甲 本地新闻" }, Ads(Zz, "/article/b35.htm?uid=7001"));
            Assert.Contains("<a href=\"/article/a17b36.htm\">生活常识</a>", site.Send(Zz, "/article/b35.htm").Text);
            Assert.Equal(new[] { "列整甲 便民" }, Ads(Zz, "/integrated/a18.htm?uid=7001"));
            string page = site.Send(Zz, "/integrated/a19b38.htm?uid=7001").Text;
            Assert.Contains("<a href=\"/integrated/a19b38.htm\"><b>常用电话</b></a>", page);
            Assert.Equal(new[] { "列整乙 电话" }, Ads(Zz, "/integrated/a19b38.htm?uid=7001"));
        }

        [Fact]
        public void PagesHoldTwentyAdsNewestFirst()
        {
            string[] first = Ads(Zz, "/realty/a2.htm?uid=7004");
            Assert.Equal(20, first.Length);
            Assert.Equal("列翻页21号", first[0]);
            Assert.Contains("<a href=\"/realty/a2.htm?uid=7004&amp;pg=2\"", site.Send(Zz, "/realty/a2.htm?uid=7004").Text);
            Assert.Equal(new[] { "列翻页1号" }, Ads(Zz, "/realty/a2.htm?uid=7004&pg=2"));
            Assert.Equal(new[] { "列翻页1号" }, Ads(Zz, "/realty/a2.htm?uid=7004&pg=5")); // a link from when there were more pages: the last page
            Assert.DoesNotContain("下一页", site.Send(Zz, "/realty/a2.htm?uid=7004&pg=5").Text);
            foreach (string pg in new[] { "pg=2", "pg=5" }) // SqlPaging, as the admin lists use it: the last page ends at the last record
            {
                TestRequest.Begin(SiteFixture.Root + "/site", pg);
                var paging = new SqlPaging { TbName = "[Realty]", Fields = "id", Where = "userid=7004" };
                Assert.Equal(1, paging.GetDataSet().Tables[0].Rows.Count);
                Assert.Equal(new[] { 2, 20, 21 }, new[] { paging.CurrentPage, paging.RecordBegin, paging.RecordEnd });
            }
            System.Web.HttpContext.Current = null;
        }

        [Fact]
        public void PriceBandsTakeSingleAndRangedPricesAndTenThousandsForSales()
        {
            Assert.Equal(new[] { "列乙 二七经济适用房" }, Ads(Zz, "/realty/a1f5.htm?uid=7001"));
            Assert.Empty(Ads(Zz, "/realty/a1f6.htm?uid=7001"));
            Assert.Equal(new[] { "列丙 临街门面出售" }, Ads(Zz, "/realty/a4f11.htm?uid=7001"));
            Assert.Contains(">60万</a>", site.Send(Zz, "/realty/a4.htm?uid=7001").Text);
        }

        [Fact]
        public void TheAnyTypeLinkOfTheJobListsListsEveryAd()
        {
            Assert.Contains("<a href=\"a0.htm\">不限</a>", site.Send(Zz, "/recruit/a1.htm").Text);
            Assert.Equal(new[] { "列招乙 服务员", "列招甲 软件工程师" }, Ads(Zz, "/recruit/a0.htm?uid=7001"));
            Assert.Equal(new[] { "列求甲 软件开发" }, Ads(Zz, "/hunting/a0.htm?uid=7002"));
        }

        [Fact]
        public void AnEmptyListSaysNothingMatches()
        {
            Assert.Contains("没有符合“洛阳租房售房、洛阳求租表”的查询", site.Send(Ly, "/realty/a3.htm?uid=7001").Text);
            Assert.Contains("暂无相关数据", site.Send(Ly, "/hunting/a2.htm?uid=7001").Text);
        }

        [Fact]
        public void FavouritesNeedASignedInUserAndATitle()
        {
            var cookies = new CookieContainer();
            cookies.Add(new Cookie("userid", "7100", "/", ".portal.example"));
            Assert.Equal("invalid request", site.Send(Zz, "/realty/a1.htm", "act=addfavorite&t=&u=/realty/1.htm", cookies).Text);
            Assert.Contains("<title>", site.Send(Zz, "/realty/a1.htm", "act=addfavorite&t=x&u=/realty/1.htm").Text);
            Assert.Equal("请先登录后再进行收藏！", site.Send(Zz, "/module/backroom/engine.aspx", "act=useraddfavorite&aid=1&tit=x&url=/realty/1.htm").Text);
            Assert.Equal(0, (int)SqlDatabase.ExecuteScalar("SELECT COUNT(*) FROM [User_Favorite] WHERE url='/realty/1.htm' AND userid=7100"));
        }
    }
}
