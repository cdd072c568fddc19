using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using WebUti;
using Xunit;

namespace Site.Tests
{
    /// <summary>Public detail pages (D1-D13), on ads these tests insert through WebUti.SqlDatabase.</summary>
    [Collection("site")]
    public class DetailPageTests
    {
        const string Zz = "zz.portal.example", Ly = "ly.portal.example";
        const string AdColumns = "[userid],[cityid],[districtid],[trans],[bid],[cid],[title],[price],[agent],[content],[name],[mobile],[tel],[qq]";
        const string RealtyColumns = AdColumns + ",[room],[hall],[toilet],[kitchen],[area],[address]";
        const string RecruitColumns = "[userid],[cityid],[districtid],[bid],[cid],[title],[salary],[workyears],[degree],[content],[name],[mobile],[tel],[qq]";
        readonly SiteFixture site;

        public DetailPageTests(SiteFixture site)
        {
            this.site = site;
            typeof(SqlDatabase).GetField("CONNECTIONSTRING").SetValue(null, SiteFixture.ConnectionString);
            // ad-hoc SQL goes to sp_CustomProc as varchar: Chinese values travel as an nvarchar parameter instead
            SqlDatabase.ExecuteNonQuery("CREATE PROCEDURE [sp_Test_Detail_Exec] @sql nvarchar(max) AS BEGIN EXEC(@sql); END");
        }


        static DataTableCollection Sql(string sql)
        {
            return SqlDatabase.GetDataSet("sp_Test_Detail_Exec", new[] { "sql" }, new object[] { sql }, new[] { sql.Length }, new[] { SqlDbType.NVarChar }).Tables;
        }

        static int Insert(string table, string columns, string values)
        {
            return Convert.ToInt32(Sql("INSERT INTO [" + table + "] (" + columns + ") VALUES (" + values + "); SELECT SCOPE_IDENTITY();")[0].Rows[0][0]);
        }

        static void Image(string table, int id, string src)
        {
            Sql("INSERT INTO [" + table + "_Images] ([src],[id]) VALUES ('" + src + "', " + id + ");");
        }

        static int Count(string sql)
        {
            return Convert.ToInt32(Sql(sql)[0].Rows[0][0]);
        }

        /// <summary>The text of every script the page loads.</summary>
        string Scripts(string host, string page)
        {
            return string.Concat(System.Text.RegularExpressions.Regex.Matches(page, "<script type=\"text/javascript\" src=\"([^\"]+)\"")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => site.Send(host, m.Groups[1].Value).Text));
        }

        static CookieContainer SignedIn(string host, int userid)
        {
            var cookies = new CookieContainer();
            cookies.Add(new Cookie("userid", userid.ToString(), "/", host));
            return cookies;
        }

        [Fact] // D1
        public void ARealtyAdShowsItsFieldsImagesAndContact()
        {
            int id = Insert("Realty", RealtyColumns, "8801,26,4,1,5,5,N'金水区两室出租','1500',0,N'家电齐全',N'王先生','13800000001','','',2,1,1,1,90,N'花园路1号'");
            Image("Realty", id, "/o/8801/0/" + id + "a.jpg");
            Image("Realty", id, "/o/8801/0/" + id + "b.jpg");
            string page = site.Send(Zz, "/realty/" + id + ".htm").Text;
            Assert.Contains("<title>金水区两室出租 - 郑州住宅</title>", page);
            Assert.Contains("content=\"郑州金水区王先生,住宅出租,花园路1号,2室1厅1卫1厨90平米,1500元/月\"", page);
            Assert.Contains("<a href=\"/realty/a1.htm\">郑州出租</a> &gt;&gt; <a href=\"/realty/a1d4.htm\">金水区出租</a>", page);
            Assert.Contains("户型：2室1厅1卫1厨　面积：90平米<br />\n价格：1500元/月　来源：个人", page);
            Assert.Contains("联系人：王先生<br />手　机：13800000001<br />", page);
            Assert.Contains("<img src=\"http://www.portal.example//o/8801/0/" + id + "b.jpg\" onload=\"ig(this);\"", page);
            Assert.Contains("function ig(", Scripts(Zz, page));
            Assert.Contains("温馨提示：联系时请说明是在郑州分类信息网看到的", page);
            int marked = Insert("Realty", RealtyColumns, "8801,26,4,1,5,5,N'<b>粗体</b>两室','1500',0,N'',N'\"王\"先生','13800000001','','',2,1,1,1,90,N''");
            page = site.Send(Zz, "/realty/" + marked + ".htm").Text;   // the title and name in the page's head, encoded
            Assert.Contains("<title>&lt;b&gt;粗体&lt;/b&gt;两室 - 郑州住宅</title>", page);
            Assert.Contains("<meta name=\"keywords\" content=\"郑州&quot;王&quot;先生,", page);

            int ly = Insert("Realty", RealtyColumns, "8801,27,0,4,6,0,N'洛阳公寓出售','80',1,N'',N'李女士','','0379-1234567','',1,0,1,0,50,N'中州路'");
            page = site.Send(Ly, "/realty/" + ly + ".htm").Text;
            Assert.Contains("价格：80万元　来源：中介", page);
            Assert.Contains("<div class=\"images\"></div>", page);
        }

        [Fact] // D1-D10: an id with no ad in the host's city
        public void AnUnknownIdOrAnotherCitysAdGivesTheNotFoundPage()
        {
            int ly = Insert("Realty", RealtyColumns, "8801,27,0,1,5,0,N'洛阳出租','900',0,N'',N'',N'','','',1,1,1,1,40,N''");
            string file = SiteFixture.Root + "/site/wizard/alphabetic.html";
            bool made = !File.Exists(file);
            if (made) File.WriteAllText(file, "<html><body>按字母选择城市</body></html>");
            try
            {
                var r = site.Send(Zz, "/realty/" + ly + ".htm");
                Assert.Equal(404, r.Status);
                Assert.Equal(File.ReadAllText(file), r.Text);
                Assert.Equal(404, site.Send(Zz, "/hunting/999999.htm").Status);
                Assert.Equal(404, site.Send(Zz, "/article/999999.htm").Status);
            }
            finally { if (made) File.Delete(file); }
            var company = site.Send(Zz, "/company/999999.htm");
            Assert.Equal(404, company.Status);
            Assert.Equal("Page Not Found", company.Text);
        }

        [Fact] // D2
        public void AnEduAdShowsItsTypeAndCategories()
        {
            int id = Insert("Edu", AdColumns, "8801,26,1,1,21,25,N'小学数学辅导','100',0,N'师范大学在读',N'周老师','13500000001','',''");
            string page = site.Send(Zz, "/edu/" + id + ".htm").Text;
            Assert.Contains("content=\"郑州中原区小学数学辅导家教小学家教\"", page);
            Assert.Contains("类别：家教 小学家教 小学数学", page);
            Assert.Contains("<div class=\"content\">师范大学在读</div>", page);
        }

        [Fact] // D3
        public void APetAdShowsNewnessOnlyForPetSupplies()
        {
            int cage = Insert("Pet", AdColumns + ",[newold]", "8801,26,2,1,34,0,N'宠物笼子','50',0,N'',N'赵六','13700000001','','',8");
            int dog = Insert("Pet", AdColumns + ",[newold]", "8801,26,2,1,27,29,N'泰迪幼犬','1200',1,N'健康',N'钱七','','','',3");
            string page = site.Send(Zz, "/pet/" + cage + ".htm").Text;
            Assert.Contains("<title>宠物笼子 - 郑州宠物用品</title>", page);
            Assert.Contains("新旧：8成新<br />价格：50元　来源：个人", page);
            page = site.Send(Zz, "/pet/" + dog + ".htm").Text;
            Assert.Contains("区域：二七区<br />\n价格：1200元　来源：商家", page);
        }

        [Fact] // D4
        public void AFleaMarketAdShowsItsFieldsAndImages()
        {
            int id = Insert("FleaMarket", AdColumns + ",[newold]", "8801,26,1,2,16,21,N'求购二手手机','800',0,N'要九成新',N'张三','13900000001','','',0");
            Image("FleaMarket", id, "/o/8801/0/f" + id + ".jpg");
            string page = site.Send(Zz, "/fleamarket/" + id + ".htm").Text;
            Assert.Contains("content=\"郑州中原区求购手机数码,求购二手手机,800元\"", page);
            Assert.Contains("<input type=\"hidden\" id=\"aid\" value=\"3\" />", page);
            Assert.Contains("<img src=\"http://www.portal.example//o/8801/0/f" + id + ".jpg\"", page);
        }

        [Fact] // D5
        public void AVehicleAdShowsItsVehicleFields()
        {
            int id = Insert("Vehicle", AdColumns + ",[milliliter],[kilometre],[gearbox],[regtime],[color]",
                "8801,26,3,1,1,1,N'二手轿车','5',0,N'车况良好',N'孙八','13600000001','','','1.6','3',N'手动','2015',N'白色'");
            string page = site.Send(Zz, "/vehicle/" + id + ".htm").Text;
            Assert.Contains("<a href=\"/vehicle/a1b1c1.htm\">轿车</a>", page);
            Assert.Contains("排气量：1.6 排量<br />行驶里程：3 万公里<br />变速箱：手动<br />上牌时间：2015 年<br />车身颜色：白色<br />", page);
            Assert.Contains("<input type=\"hidden\" id=\"aid\" value=\"5\" />", page);
        }

        [Fact] // D6
        public void AnArticleShowsItsTextUnderItsCategory()
        {
            int id = Insert("Article", "[userid],[cityid],[aid],[bid],[cid],[tit],[source],[author],[src],[summary],[content],[pri],[pubdate],[fontBold]",
                "8801,26,17,35,0,N'郑州新闻一则',N'本站',N'编辑',N'',N'新闻摘要',N'<p>新闻正文</p>',0,GETDATE(),0");
            string page = site.Send(Zz, "/article/" + id + ".htm").Text;
            Assert.Contains("<meta name=\"description\" content=\"郑州新闻摘要文章本地新闻\" />", page);
            Assert.Contains("<a href=\"/article/a17b35.htm\">本地新闻</a>", page);
            Assert.Contains("<div class=\"content\"><p>新闻正文</p></div>", page);
        }

        [Fact] // D7
        public void AnIntegratedItemUsesTheTemplateOfItsAidAndATopicRedirects()
        {
            const string columns = "[userid],[cityid],[aid],[bid],[cid],[tit],[url],[src],[pri],[pubdate],[fontBold],[summary],[content]";
            int news = Insert("Integrated", columns, "8801,26,18,37,0,N'停水通知',N'',N'',0,GETDATE(),0,N'摘要',N'周六停水'");
            int phone = Insert("Integrated", columns, "8801,26,19,38,0,N'市民热线',N'',N'',0,GETDATE(),0,N'',N''");
            int topic = Insert("Integrated", columns, "8801,26,20,39,0,N'本地专题',N'topic.example/x',N'',0,GETDATE(),0,N'',N''");
            Assert.Contains("<div class=\"main news\">\n<h2>停水通知</h2>", site.Send(Zz, "/integrated/" + news + ".htm").Text);
            string page = site.Send(Zz, "/integrated/" + phone + ".htm").Text;
            Assert.Contains("<div class=\"main phone\">\n<h2>市民热线</h2>", page);
            Assert.Contains("用<b>百度</b>搜索郑州市民热线商家电话", page);
            var r = site.Send(Zz, "/integrated/" + topic + ".htm");
            Assert.Equal(302, r.Status);
            Assert.Equal("http://topic.example/x", r.Headers["Location"]);
            int secure = Insert("Integrated", columns, "8801,26,20,39,0,N'安全专题',N'https://topic.example/y',N'',0,GETDATE(),0,N'',N''");
            Assert.Equal("https://topic.example/y", site.Send(Zz, "/integrated/" + secure + ".htm").Headers["Location"]);
            // the side list shows the newest ads of one kind, their titles encoded
            foreach (string t in new[] { "Realty", "Vehicle", "Pet", "FleaMarket", "Edu" })
                Insert(t, AdColumns, "8801,26,1,1,5,5,N'D7\"引号\"','1',0,N'',N'',N'','',''");
            page = site.Send(Zz, "/integrated/" + news + ".htm").Text;
            Assert.Contains(".htm\" title=\"D7&quot;引号&quot;\">D7&quot;引号&quot;</a>", page);
        }

        [Fact] // D8
        public void AResumeIsShownAtItsOwnersUserid()
        {
            Sql("DELETE FROM [Hunting] WHERE [userid]=8830;");
            Insert("Hunting", "[id],[userid],[cityid],[districtid],[bid],[cid],[title],[name],[sex],[age],[degree],[workyears],[salary],[introduce],[eduexperience],[workexperience],[mobile],[tel],[email],[qq],[website]",
                "8830,8830,26,1,11,10,N'求职软件开发',N'吴<i>九</i>',N'男',28,4,5,9,N'踏实<b>肯干</b>',N'计算机专业',N'三年开发',N'13300000001','','wu@example.com','','http://wu.example'");
            Image("Hunting", 8830, "/o/8830/0/h.jpg");
            string page = site.Send(Zz, "/hunting/8830.htm").Text;
            Assert.Contains("<title>郑州个人求职求职软件开发</title>", page);
            Assert.Contains("期望薪资：2000-3000元　经验：5年　学历：本科及以上", page);
            Assert.Contains("主页：<a href=\"http://wu.example\" target=\"_blank\">http://wu.example</a>", page);
            Assert.Contains("<img src=\"http://www.portal.example//o/8830/0/h.jpg\"", page);
            Assert.Contains("name=\"interviewee_userid\" value=\"8830\"", page);
            Assert.Contains("姓名：吴&lt;i&gt;九&lt;/i&gt;", page);
            Assert.Contains("<div class=\"content\">踏实&lt;b&gt;肯干&lt;/b&gt;</div>", page);
        }

        [Fact] // D9
        public void AJobOpeningShowsItsCompanySalaryAndRequirements()
        {
            int id = Insert("Recruit", RecruitColumns, "8821,26,4,11,10,N'招聘软件工程师',9,3,3,N'熟悉C#',N'人事部','13400000001','',''");
            string page = site.Send(Zz, "/recruit/" + id + ".htm").Text;
            Assert.Contains("<title>郑州公司招聘招聘软件工程师</title>", page);
            Assert.Contains("<a href=\"/company/8821.htm\">", page);
            Assert.Contains("薪资：2000-3000元　经验：3年　学历：大专及以上", page);
            Assert.Contains("联系人：人事部<br />手　机：13400000001<br />", page);
        }

        [Fact] // D10
        public void ACompanyShowsItsProfileAndItsPositionsInEveryCity()
        {
            Sql("DELETE FROM [Users_Company] WHERE [userid]=8820; DELETE FROM [Recruit] WHERE [userid]=8820;");
            Insert("Users_Company", "[id],[userid],[cityid],[districtid],[type],[scale],[address],[website],[company],[introduce],[name],[mobile],[tel],[fax],[email],[qq]",
                "8820,8820,26,4,4,2,N'金水路8号','www.acme.example',N'某某科技有限公司',N'专注软件',N'人事部','','0371-1111111','','hr@acme.example',''");
            Image("Users_Company", 8820, "/o/8820/0/logo.png");
            int zz = Insert("Recruit", RecruitColumns, "8820,26,4,11,10,N'软件工程师',9,3,3,N'',N'','','',''");
            int ly = Insert("Recruit", RecruitColumns, "8820,27,0,12,13,N'销售代表',6,0,2,N'',N'','','',''");
            string page = site.Send(Zz, "/company/8820.htm").Text;
            Assert.Contains("<title>某某科技有限公司</title>", page);
            Assert.Contains("公司性质：私营企业　公司规模：20-99人", page);
            Assert.Contains("<img src=\"/o/8820/0/logo.png\" onload=\"igDetail_load(this);\"", page);
            Assert.Contains("function igDetail_load(", Scripts(Zz, page));
            Assert.Contains("<a href=\"http://zz.portal.example/recruit/" + zz + ".htm\" target=\"_blank\">软件工程师</a>", page);
            Assert.Contains("<a href=\"http://ly.portal.example/recruit/" + ly + ".htm\" target=\"_blank\">销售代表</a></dt><dd class=\"cityname\">河南 洛阳</dd><dd class=\"salary\">1000-1200元</dd>", page);
        }

        [Fact] // D11
        public void ACompanyInvitesAJobSeekerOnceAndAGuestIsRefused()
        {
            Sql("DELETE FROM [Hunting] WHERE [userid]=8831; DELETE FROM [Users_Company_Interviewee] WHERE [interviewee_userid]=8831;");
            Insert("Hunting", "[id],[userid],[cityid],[districtid],[bid],[cid],[title],[degree],[workyears],[salary]", "8831,8831,26,1,11,10,N'求职前台',2,1,3");
            const string form = "act=hunting_interviewer&interviewee_userid=8831";
            Assert.Equal("invlaid interviewer_userid", site.Send(Zz, "/hunting/8831.htm", form).Text);
            string identity = site.Send(Zz, "/hunting/8831.htm", form, SignedIn(Zz, 8820)).Text;
            DataRowCollection rows = Sql("SELECT [id],[cityid],[interviewer_userid],[recruit_id] FROM [Users_Company_Interviewee] WHERE [interviewee_userid]=8831;")[0].Rows;
            Assert.Single(rows);
            Assert.Equal(identity, rows[0][0].ToString());
            Assert.Equal(new object[] { 26, 8820, 0 }, new[] { rows[0][1], rows[0][2], rows[0][3] });
        }

        [Fact] // D12
        public void TheAdminDeletesAnAdWithItsFilesAndNobodyElseCan()
        {
            int id = Insert("Realty", RealtyColumns, "8802,26,4,1,5,0,N'待删房源','1000',0,N'<img src=\"/o/8801/0/d12.png\" id=\"igMobile\" />',N'',N'','','',1,1,1,1,40,N''");
            string others = SiteFixture.Root + "/site/o/8801/0/d12.png";   // another member's picture, named in the content
            Image("Realty", id, "/o/8802/0/" + id + ".jpg");
            string[] files = { "/site/o/8802/0/" + id + ".jpg", "/site/o/a1/" + id + ".png", "/site/o/1/" + id + ".png" };
            foreach (string f in files.Concat(new[] { "/site/o/8801/0/d12.png" })) { Directory.CreateDirectory(Path.GetDirectoryName(SiteFixture.Root + f)); File.WriteAllText(SiteFixture.Root + f, "x"); }
            try
            {
                Assert.Contains("<h2>待删房源</h2>", site.Send(Zz, "/realty/" + id + ".htm?del=1", null, SignedIn(Zz, 8802)).Text);
                Assert.Equal(1, Count("SELECT COUNT(*) FROM [Realty] WHERE [id]=" + id + ";"));

                Assert.Equal("remove file successfully ", site.Send(Zz, "/realty/" + id + ".htm?del=1", null, SignedIn(Zz, 1)).Text);
                Assert.Equal(0, Count("SELECT COUNT(*) FROM [Realty] WHERE [id]=" + id + ";"));
                Assert.All(files, f => Assert.False(File.Exists(SiteFixture.Root + f), f));
                Assert.True(File.Exists(others));
            }
            finally
            {
                foreach (string f in files) File.Delete(SiteFixture.Root + f);
                File.Delete(others);
                Directory.Delete(SiteFixture.Root + "/site/o/8802", true);
            }
        }

        [Fact] // D13
        public void ViewingDeletesACopiedAdAndRefreshesTheAdminsOldAd()
        {
            int copied = Insert("Realty", RealtyColumns, "8803,26,4,1,5,0,N'转载房源','1000',0,N'',N'',N'','','',1,1,1,1,40,N'来自赶集网'");
            int admins = Insert("Realty", RealtyColumns + ",[pubdate]", "1,26,4,1,5,0,N'管理员房源','1000',0,N'',N'',N'','','',1,1,1,1,40,N'','2020-01-05 10:00:00'");
            var r = site.Send(Zz, "/realty/" + copied + ".htm");
            Assert.Equal(404, r.Status);
            Assert.Contains("<h2>转载房源</h2>", r.Text);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM [Realty] WHERE [id]=" + copied + ";"));

            Assert.Contains("发布：1月5日", site.Send(Zz, "/realty/" + admins + ".htm").Text);
            Assert.Equal(DateTime.Now.Year, ((DateTime)Sql("SELECT [pubdate] FROM [Realty] WHERE [id]=" + admins + ";")[0].Rows[0][0]).Year);
        }
    }
}
