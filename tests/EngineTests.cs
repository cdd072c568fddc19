using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using WebUti;
using Xunit;

namespace Site.Tests
{
    /// <summary>The backroom engine's actions E1-E10 (/module/backroom/engine.aspx), on rows of users 9501-9505 that these tests insert.</summary>
    [Collection("site")]
    public class EngineTests
    {
        const string Zz = "zz.portal.example", Ly = "ly.portal.example", Engine = "/module/backroom/engine.aspx";
        const string RealtyColumns = "[userid],[cityid],[districtid],[trans],[bid],[cid],[title],[price],[agent],[content],[pubdate]";
        readonly SiteFixture site;

        public EngineTests(SiteFixture site)
        {
            this.site = site;
            typeof(SqlDatabase).GetField("CONNECTIONSTRING").SetValue(null, System.Xml.Linq.XDocument.Load(SiteFixture.Root + "/site/Web.config")
                .Root.Element("connectionStrings").Elements("add").ElementAt(1).Attribute("connectionString").Value);
        }

        static int Insert(string table, string columns, string values)
        {
            return Convert.ToInt32(SqlDatabase.ExecuteScalar("INSERT INTO [" + table + "] (" + columns + ") VALUES (" + values + "); SELECT SCOPE_IDENTITY();"));
        }

        static int Ad(int userid, int cityid, int bid, int cid, string title, string content = "", string pubdate = "'2001-01-01'")
        {
            return Insert("Realty", RealtyColumns, userid + "," + cityid + ",1,1," + bid + "," + cid + ",N'" + title + "','900',0,N'" + content + "'," + pubdate);
        }

        static object Scalar(string sql) { return SqlDatabase.ExecuteScalar(sql); }

        static string MakeFile(string virtualPath, string text = "x")
        {
            string path = SiteFixture.Root + "/site" + virtualPath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        static CookieContainer SignedIn(int userid)
        {
            var cookies = new CookieContainer();
            cookies.Add(new Cookie("userid", userid.ToString(), "/", ".portal.example"));
            return cookies;
        }

        static bool Today(object pubdate) { return (DateTime)pubdate > DateTime.Now.AddDays(-1); }

        [Fact] // E1
        public void SeveralAdsGetTodaysDate()
        {
            int a = Ad(9501, 26, 5, 5, "E1 a"), b = Ad(9501, 26, 5, 5, "E1 b"), c = Ad(9501, 26, 5, 5, "E1 c");
            Assert.Equal("2", site.Send(Zz, Engine, "act=refreshmultipubdate&v=Realty&aid=1&bid=5&ids=" + a + "|0|" + b).Text);
            Assert.True(Today(Scalar("SELECT pubdate FROM [Realty] WHERE id=" + a)));
            Assert.True(Today(Scalar("SELECT pubdate FROM [Realty] WHERE id=" + b)));
            Assert.False(Today(Scalar("SELECT pubdate FROM [Realty] WHERE id=" + c)));
        }

        [Fact] // E2
        public void AnIntegratedItemGetsTodaysDate()
        {
            int id = Insert("Integrated", "[userid],[cityid],[aid],[bid],[cid],[tit],[pri],[pubdate],[fontBold]", "9501,26,18,37,0,N'E2',0,'2001-01-01',0");
            DateTime answer = DateTime.Parse(site.Send(Zz, Engine, "act=refreshsingleintegrated&id=" + id).Text);
            Assert.True(answer > DateTime.Now.AddDays(-1));
            Assert.True(Today(Scalar("SELECT pubdate FROM [Integrated] WHERE id=" + id)));
        }

        [Fact] // E3
        public void AnAdIsDeletedWithItsImagesMobileImageAndContactImage()
        {
            int id = Ad(9502, 26, 5, 5, "E3", "<img src=\"/o/9502/0/m.png\" id=\"igMobile\" />");
            SqlDatabase.ExecuteNonQuery("INSERT INTO [Realty_Images] ([src],[id]) VALUES ('/o/9502/0/" + id + ".jpg', " + id + ")");
            string[] files = { MakeFile("/o/9502/0/" + id + ".jpg"), MakeFile("/o/9502/0/m.png"), MakeFile("/o/1/" + id + ".png") };
            const string form = "act=removesingledatandimages&v=Realty&aid=1&bid=5&id=";
            Assert.Equal("删除失败", site.Send(Zz, Engine, form + id).Text);                  // a visitor
            Assert.Equal("删除失败", site.Send(Zz, Engine, form + id, SignedIn(9501)).Text);  // another member
            Assert.Equal(1, (int)Scalar("SELECT COUNT(*) FROM [Realty] WHERE id=" + id));
            Assert.All(files, f => Assert.True(File.Exists(f)));
            Assert.Equal("0", site.Send(Zz, Engine, form + id, SignedIn(9502)).Text);
            Assert.Equal(0, (int)Scalar("SELECT COUNT(*) FROM [Realty] WHERE id=" + id));
            Assert.DoesNotContain(files, File.Exists);

            int c = Ad(9502, 26, 5, 5, "E3 c", "<img src=\"/o/9501/0/e3.png\" id=\"igMobile\" />");
            string others = MakeFile("/o/9501/0/e3.png");   // another member's picture, named in the content, stays
            Assert.Equal("0", site.Send(Zz, Engine, form + c, SignedIn(9502)).Text);
            Assert.True(File.Exists(others));

            int a = Ad(9502, 26, 5, 5, "E3 a"), b = Ad(9502, 26, 5, 5, "E3 b");
            Assert.Equal("2", site.Send(Zz, Engine, "act=removemultirealty&v=Realty&aid=1&bid=5&ids=" + a + "|" + b, SignedIn(9502)).Text);
            Assert.Equal(0, (int)Scalar("SELECT COUNT(*) FROM [Realty] WHERE id IN (" + a + "," + b + ")"));
        }

        [Fact] // E4
        public void AHitIsCountedInTheTableOfTheAdsKind()
        {
            int realty = Ad(9501, 26, 5, 5, "E4");
            int flea = Insert("FleaMarket", "[userid],[cityid],[districtid],[trans],[bid],[cid],[title],[agent],[newold]", "9501,26,1,1,16,21,N'E4',0,9");
            Assert.Equal("1", site.Send(Zz, Engine, "act=hitsupdate&aid=1&id=" + realty).Text);
            Assert.Equal("2", site.Send(Zz, Engine, "act=hitsupdate&aid=1&id=" + realty).Text);
            Assert.Equal("1", site.Send(Zz, Engine, "act=hitsupdate&aid=3&id=" + flea).Text);
        }

        [Fact] // E5
        public void ASignedInUserDeletesAFavourite()
        {
            int id = Insert("User_Favorite", "[userid],[cityid],[tit],[url]", "9503,26,N'E5',N'/realty/1.htm'");
            Assert.Equal("请先登录后再进行收藏！", site.Send(Zz, Engine, "act=removeuserfavorite&id=" + id).Text);
            Assert.Equal(1, (int)Scalar("SELECT COUNT(*) FROM [User_Favorite] WHERE id=" + id));
            site.Send(Zz, Engine, "act=removeuserfavorite&id=" + id, SignedIn(9501));   // another member's
            Assert.Equal(1, (int)Scalar("SELECT COUNT(*) FROM [User_Favorite] WHERE id=" + id));
            Assert.Equal("0", site.Send(Zz, Engine, "act=removeuserfavorite&id=" + id, SignedIn(9503)).Text);
            Assert.Equal(0, (int)Scalar("SELECT COUNT(*) FROM [User_Favorite] WHERE id=" + id));
        }

        [Fact] // E6
        public void AnUploadedImageIsDeletedWithItsRow()
        {
            int id = Ad(9502, 26, 5, 5, "E6");
            int igid = Insert("Realty_Images", "[src],[id]", "'/o/9502/0/e6.jpg'," + id);
            string file = MakeFile("/o/9502/0/e6.jpg");
            string form = "act=removeimagesframajaxpost&igid=" + igid + "&igurl=/o/9502/0/e6.jpg&dir=Realty";
            Assert.Equal("删除失败", site.Send(Zz, Engine, form).Text);                   // a visitor
            Assert.Equal("删除失败", site.Send(Zz, Engine, form, SignedIn(9501)).Text);   // another member
            Assert.Equal("0", site.Send(Zz, Engine, "act=removeimagesframajaxpost&igid=0&igurl=/o/9502/0/e6.jpg&dir=Realty", SignedIn(9501)).Text);
            Assert.True(File.Exists(file));
            Assert.Equal("0", site.Send(Zz, Engine, form, SignedIn(9502)).Text);
            Assert.Equal(0, (int)Scalar("SELECT COUNT(*) FROM [Realty_Images] WHERE igid=" + igid));
            Assert.False(File.Exists(file));
        }

        [Fact] // E7
        public void OneAdGetsTodaysDate()
        {
            int id = Ad(9501, 26, 5, 5, "E7");
            DateTime answer = DateTime.Parse(site.Send(Zz, Engine, "act=refreshsinglepubdate&v=Realty&aid=1&id=" + id).Text);
            Assert.True(answer > DateTime.Now.AddDays(-1));
            Assert.True(Today(Scalar("SELECT pubdate FROM [Realty] WHERE id=" + id)));
        }

        [Fact] // E8
        public void AJobSeekerAppliesToAPosition()
        {
            SqlDatabase.ExecuteNonQuery("DELETE FROM [Users_Company_Interviewee] WHERE interviewee_userid=9504");
            const string form = "act=users_company_interviewee&id=77&uid=9505";
            Assert.Equal("invlaid interviewee_userid", site.Send(Zz, Engine, form).Text);
            string identity = site.Send(Zz, Engine, form, SignedIn(9504)).Text;
            DataRow row = SqlDatabase.GetDataSet("SELECT id,cityid,interviewer_userid,recruit_id FROM [Users_Company_Interviewee] WHERE interviewee_userid=9504").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { int.Parse(identity), 26, 9505, 77 }, row.ItemArray);
        }

        [Fact] // E9
        public void ACompanyInvitesAJobSeekerThroughTheEngine()
        {
            SqlDatabase.ExecuteNonQuery("DELETE FROM [Users_Company_Interviewee] WHERE interviewee_userid=9505");
            const string form = "act=hunting_interviewer&interviewee_userid=9505";
            Assert.Equal("invlaid interviewer_userid", site.Send(Ly, Engine, form).Text);
            string identity = site.Send(Ly, Engine, form, SignedIn(9504)).Text;
            DataRow row = SqlDatabase.GetDataSet("SELECT id,cityid,interviewer_userid,recruit_id FROM [Users_Company_Interviewee] WHERE interviewee_userid=9505").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { int.Parse(identity), 27, 9504, 0 }, row.ItemArray);
        }

        [Fact] // E10
        public void TheCitysStaticRealtyListPagesAreWrittenAndServed()
        {
            SqlDatabase.ExecuteNonQuery("DELETE FROM [Realty] WHERE userid=9505");
            Ad(9505, 26, 5, 6, "E10 zz b5c6", "", "GETDATE()");
            Ad(9505, 26, 5, 5, "E10 zz b5c5", "", "GETDATE()");
            Ad(9505, 27, 5, 6, "E10 ly b5c6", "", "GETDATE()");
            string dir = SiteFixture.Root + "/site/cities/zz/realty/";
            try
            {
                // a member starts the rewrite: the page everybody is served carries the visitor's sign bar
                int member;
                string name;
                var cookies = site.SignUp("e", out member, out name);
                Assert.Contains("<div class=\"signbar\">欢迎您，" + name + " | ", site.Send(Zz, "/realty/a1.htm", null, cookies).Text);
                Assert.Equal("5", site.Send(Zz, Engine, "act=staticpagerewriter&bid=5&cid=6", cookies).Text);
                string page = File.ReadAllText(dir + "b5c6.html");
                Assert.Contains("<div class=\"signbar\"><a href=\"/login.aspx\">登录</a>", page);
                Assert.Contains("<title>经济适用房_郑州住宅_郑州租房售房</title>", page);
                Assert.Contains("E10 zz b5c6", page);
                Assert.DoesNotContain("E10 zz b5c5", page);
                Assert.DoesNotContain("E10 ly", page);
                Assert.Contains("<a href=\"/realty/a0b5c6d2.htm\">二七区</a>", page);
                Assert.Contains("<a href=\"/realty/a1b5c6.htm\">出租</a>", page);
                Assert.Contains("E10 zz b5c5", File.ReadAllText(dir + "b5.html"));

                var served = site.Send(Zz, "/realty/b5c6.htm");
                Assert.Null(served.Headers["X-AspNet-Version"]);
                Assert.Equal(File.ReadAllBytes(dir + "b5c6.html"), served.Bytes);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact] // E10: the static copy answers only a plain GET on its own city's host
        public void PagingPostsAndOtherCitiesStayDynamic()
        {
            SqlDatabase.ExecuteNonQuery("DELETE FROM [Realty] WHERE userid=9505");
            Ad(9505, 27, 5, 6, "E10 ly b5c6", "", "GETDATE()");
            string dir = SiteFixture.Root + "/site/cities/zz/realty/";
            MakeFile("/cities/zz/realty/b5c6.html", "static copy");
            try
            {
                Assert.Equal("static copy", site.Send(Zz, "/realty/b5c6.htm").Text);
                Assert.Contains("<title>", site.Send(Zz, "/realty/b5c6.htm?pg=1").Text);
                Assert.Contains("<title>", site.Send(Zz, "/realty/b5c6.htm", "act=x").Text);
                Assert.Contains("E10 ly b5c6", site.Send(Ly, "/realty/b5c6.htm").Text);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact] // E1-E10: a missing or bad id or name is answered as the code answers it
        public void MissingOrBadValuesAreAnsweredByTheirChecks()
        {
            Assert.Equal("Page Node Found.", site.Send(Zz, Engine, "x=1").Text);
            Assert.Equal("invalid aid", site.Send(Zz, Engine, "act=refreshsinglepubdate&v=Realty&id=1").Text);
            Assert.Equal("invalid primarykey", site.Send(Zz, Engine, "act=refreshsinglepubdate&v=Realty&aid=1&id=0").Text);
            Assert.Equal("invalid tbname", site.Send(Zz, Engine, "act=refreshsinglepubdate&v=Realty];--&aid=1&id=1").Text);
            Assert.Equal("Invalid bid", site.Send(Zz, Engine, "act=removesingledatandimages&v=Realty&aid=1&id=1").Text);
            Assert.Equal("删除失败", site.Send(Zz, Engine, "act=removesingledatandimages&v=Realty&aid=1&bid=5&id=999999", SignedIn(9502)).Text);
            Assert.Equal("aid is null", site.Send(Zz, Engine, "act=hitsupdate&id=1").Text);
            Assert.Equal("id is null", site.Send(Zz, Engine, "act=hitsupdate&aid=1").Text);
            Assert.StartsWith("HitsUpdate exception:", site.Send(Zz, Engine, "act=hitsupdate&aid=1&id=999999").Text);
            Assert.Equal("Invalid identity", site.Send(Zz, Engine, "act=removeuserfavorite&id=0", SignedIn(9503)).Text);
            Assert.Equal("invalid dir", site.Send(Zz, Engine, "act=removeimagesframajaxpost&igid=1&igurl=&dir=a/b").Text);
            Assert.Equal("invalid recruit_id", site.Send(Zz, Engine, "act=users_company_interviewee&id=0&uid=9505", SignedIn(9504)).Text);
            Assert.StartsWith("Users_Company_Interviewee exception:", site.Send(Zz, Engine, "act=users_company_interviewee&uid=9505", SignedIn(9504)).Text);
            Assert.Equal("invlaid interviewee_userid", site.Send(Zz, Engine, "act=hunting_interviewer&interviewee_userid=0", SignedIn(9504)).Text);
        }
    }
}
