using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using WebUti;
using Xunit;

namespace Site.Tests
{
    /// <summary>WebUti's rules that no page of the site reaches today, run in this process on a request with the given Host and User-Agent.</summary>
    [Collection("site")]
    public class WebUtiTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "site-tests-webuti-" + Guid.NewGuid().ToString("N"));
        public void Dispose()
        {
            HttpContext.Current = null;
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        class HeaderRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            readonly string root, host, agent;
            public HeaderRequest(string root, string host, string agent) : base("/", root + "/", "test.aspx", "", new StringWriter()) { this.root = root; this.host = host; this.agent = agent; }
            public override string MapPath(string virtualPath) { return Path.Combine(root, virtualPath.TrimStart('/')); }
            public override string GetServerName() { return host.Split(':')[0]; }
            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderHost ? host : index == HeaderUserAgent ? agent : base.GetKnownRequestHeader(index);
            }
        }

        void Begin(string host, string agent)
        {
            Directory.CreateDirectory(root);
            TestRequest.Begin(root);
            HttpContext.Current = new HttpContext(new HeaderRequest(root, host, agent));
        }

        [Fact]
        public void FiltersAndParsersKeepOrdinaryTextAndEncodeWhatGoesIntoMarkup()
        {
            Assert.Equal("Jean-Paul Anderson orders a wordcount", FilterUtil.SqlQueryValue("Jean-Paul Anderson orders a wordcount"));
            Assert.Equal(" 1", FilterUtil.SqlQueryValue("sel'ect 1"));
            Assert.Equal("/realty/1.htm", Regex.Match("<a href=/realty/1.htm>", RegExpUtil.HREF).Groups["url"].Value);
            Assert.Equal("/realty/2.htm", Regex.Match("<a href='/realty/2.htm'>", RegExpUtil.HREF).Groups["url"].Value);
            Assert.Equal("https://www.example.com", ParseUtil.ParseDomain("https://www.example.com/a.htm"));
            Assert.Equal("http://www.example.com", ParseUtil.ParseDomain("www.example.com/a.htm"));
            string img = MediaUtil.ParseMediaPlayer("/o/1/1.jpg", "/realty/1.htm?a=1&b=2", 0, 0, "王先生的\"两室\"");
            Assert.Contains("href=\"/realty/1.htm?a=1&amp;b=2\"", img);
            Assert.Contains("alt=\"王先生的&quot;两室&quot;\"", img);
        }

        [Fact]
        public void DatesImagesAndTheClientsAgentAreReadAsTheyAre()
        {
            DateTime now = DateTime.Now;
            Assert.StartsWith("昨天", DateTimeUtil.ToMoreToDay(now.AddDays(-1)));
            Assert.DoesNotContain("昨天", DateTimeUtil.ToMoreToDay(new DateTime(now.Year - 1, now.Month, 1).AddDays(now.Day - 2)));
            Assert.Equal(ImageFormat.Png, GraphicsUtil.GetImageFormat("/o/1/A.PNG"));
            Begin("zz.portal.example", "Mozilla/5.0 (X11; Linux x86_64)");
            Assert.Equal("Linux", ParseUtil.GetOperatingSystemInfo(null));
            Begin("zz.portal.example", null);
            Assert.Equal("", NetUtil.SystemInfo);
            Assert.Equal("unknown", ParseUtil.GetOperatingSystemInfo(null));
        }

        [Fact]
        public void FilesAreReadWholeAndTheTemporaryFileIsWrittenToTheTempFolder()
        {
            Begin("zz.portal.example", null);
            string text = string.Concat(Enumerable.Repeat("a郑州分类信息", 200));
            File.WriteAllText(Path.Combine(root, "a.html"), text, new UTF8Encoding(false));
            Assert.Equal(text, FileUtil.ReadUTF8File(Path.Combine(root, "a.html")));
            Assert.Equal(text, FileUtil.ReadDefaultFile("/a.html"));
            string temporary = Path.Combine(Path.GetTempPath(), "temporary.tmp");
            File.Delete(temporary);
            new FileUtil().TemporaryFile();
            Assert.Contains("TickCount == ", File.ReadAllText(temporary));
        }

        [Fact]
        public void CacheAndCookiesOfTheRequest()
        {
            Begin("shop.portal.example:8080", null);
            HttpRuntime.Cache.Insert("city_zz", 1);
            HttpRuntime.Cache.Insert("city_ly", 2);
            HttpRuntime.Cache.Insert("cfgs", 3);
            CacheUtil.RemoveCacheBySelect("city_");
            Assert.Equal(new object[] { null, null, 3 }, new[] { HttpRuntime.Cache["city_zz"], HttpRuntime.Cache["city_ly"], HttpRuntime.Cache["cfgs"] });
            var cookie = new HttpCookie("sn");
            CookieUtil.ConfigDomainForSecondDomain(cookie);
            Assert.Equal(".portal.example", cookie.Domain);
            Begin("portal", null);
            CookieUtil.CreateSingleCookie("city", "zz", null, 0);
            Assert.Equal("zz", HttpContext.Current.Response.Cookies["city"].Value);
        }

        [Fact]
        public void AQueryWithoutRowsGivesNoRowAndTheFeedIsWellFormedXml()
        {
            Begin("zz.portal.example", null);
            typeof(SqlDatabase).GetField("CONNECTIONSTRING").SetValue(null, SiteFixture.ConnectionString);
            Assert.Null(SqlDatabase.GetDataRow("SELECT userid FROM [Users] WHERE userid=-1"));
            string rss = XmlUtil.GetReallySimpleSyndication("郑州分类信息", "房产 & 租房", "http://zz.portal.example/realty/a1.htm?a=1&b=2",
                new[] { "" }, new[] { "" }, new[] { "" }, new[] { "" }, new[] { "" }, new[] { "两室<一厅>" });
            var channel = System.Xml.Linq.XDocument.Parse(rss).Root.Element("channel");
            Assert.Equal("房产 & 租房", channel.Element("title").Value);
            Assert.Equal("http://zz.portal.example/realty/a1.htm?a=1&b=2", channel.Element("link").Value);
        }
    }
}
