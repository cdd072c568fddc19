using System.IO;
using Xunit;

namespace Site.Tests
{
    [Collection("site")]
    public class SiteFrameworkTests
    {
        readonly SiteFixture site;
        public SiteFrameworkTests(SiteFixture site) { this.site = site; }

        [Fact] // F1, F2
        public void ACityHostRendersItsHomeWithTheModuleBlocks()
        {
            string zz = site.Send("zz.portal.example", "/default.aspx").Text;
            Assert.Contains("<title>郑州分类信息", zz);
            Assert.Contains("<h3 class=\"bg0\" title=\"郑州房产\">", zz);
            Assert.Contains("<a href=\"/pet/a0b27.htm\" title=\"郑州狗狗\">狗狗</a>", zz);
            Assert.Contains("豫ICP备", zz);
            Assert.Contains("<h2>洛阳分类信息</h2>", site.Send("ly.portal.example", "/default.aspx").Text);
        }

        [Fact] // F3, F4, F9
        public void TheWwwHostBuildsTheCityListAndEachCitysStaticHome()
        {
            var build = site.Send("www.portal.example", "/default.aspx");
            Assert.Equal(302, build.Status);
            Assert.Equal("/", build.Headers["Location"]);
            Assert.DoesNotContain("Exception", build.Text);
            Assert.Contains("<a href=\"http://ly.portal.example\">洛阳</a>", site.Send("www.portal.example", "/").Text);
            Assert.Contains("洛阳", site.Send("www.portal.example", "/province.html").Text);
            Assert.True(File.Exists(SiteFixture.Root + "/site/cities/kf/default.html"));
            string kf = site.Send("kf.portal.example", "/").Text;
            Assert.Contains("<title>开封分类信息", kf);
            Assert.Contains("<h2>开封分类信息</h2>", kf);
            Assert.Contains("title=\"开封房产\"", kf);
        }

        [Fact] // F5
        public void TheVisitorsCityIsGuessedFromTheIp()
        {
            const string form = "cityName=开封&citySpell=kf";
            Assert.Equal("郑州|zz", site.Send("ly.portal.example", "/default.aspx", form).Text);
            Assert.Equal("洛阳|ly", site.Send("zz.portal.example", "/default.aspx", form, null, "1.193.2.3").Text);
            Assert.Equal("开封|kf", site.Send("zz.portal.example", "/default.aspx", form, null, "8.8.8.8").Text);
            Assert.Equal("洛阳|ly", site.Send("zz.portal.example", "/default.aspx", form, null, "1.193.2.3, 127.0.0.1").Text);
            var viaOnly = SiteFixture.NewRequest("ly.portal.example", "/default.aspx"); // a proxy that names itself but not the client
            viaOnly.Headers["Via"] = "1.1 proxy";
            viaOnly.Method = "POST";
            viaOnly.ContentType = "application/x-www-form-urlencoded";
            using (var s = viaOnly.GetRequestStream()) { byte[] body = System.Text.Encoding.UTF8.GetBytes(form); s.Write(body, 0, body.Length); }
            Assert.Equal("郑州|zz", SiteFixture.Read(viaOnly).Text);
            Assert.Equal("洛阳|ly", site.Send("www.portal.example", "/wizard/cities.aspx", "dftName=开封&dftSpell=kf", null, "1.193.2.3").Text);
        }

        [Fact] // F6
        public void InputThatValidationRejectsGetsTheWarningPage()
        {
            string page = site.Send("zz.portal.example", "/default.aspx?wd=%3Cscript%3Ex%3C/script%3E").Text;
            Assert.Contains("<title>抱歉，您提交的数据中包含以下非法HTML代码：</title>", page);
            Assert.Contains("&lt;script&gt;x&lt;/script&gt;", page);
        }

        [Fact] // F7, F8
        public void TheCityChooserListsTheCitiesAndWritesItsStaticPages()
        {
            string chooser = site.Send("www.portal.example", "/wizard/cities.aspx").Text;
            Assert.Contains("<dt>Z.</dt><dd><a href=\"http://zz.portal.example\">郑州</a></dd>", chooser);
            Assert.Contains("var cities=[[1,26,27,28]", chooser);
            Assert.Contains("Build Succeeded", site.Send("www.portal.example", "/wizard/cities.aspx?act=Build-Cities").Text);
            Assert.Contains("<dt>河南</dt>", site.Send("www.portal.example", "/wizard/cities_province.html").Text);
        }
    }
}
