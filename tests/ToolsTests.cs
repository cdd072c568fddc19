using System.Text;
using Xunit;

namespace Site.Tests
{
    [Collection("site")]
    public class ToolsTests
    {
        readonly SiteFixture site;
        public ToolsTests(SiteFixture site) { this.site = site; }

        [Fact] // T2
        public void IPSearchShowsTheRegionReadFromQQWry()
        {
            var r = site.Send("zz.portal.example", "/Tools/IPSearch/Default.aspx?ip=123.118.2.3");
            Assert.Equal(200, r.Status);
            Assert.Contains("IP查询结果：北京市联通 [123.118.2.3]", r.Text);
            Assert.Contains("您的IP属地：河南省郑州市本机地址 [127.0.0.1]", r.Text);
        }

        [Fact] // A7
        public void CaptchaIsAGifAndItsCodeGoesToCookieSn()
        {
            var r = site.Send("zz.portal.example", "/Tools/DrawImage/Default.aspx?n=1");
            Assert.Equal("GIF8", Encoding.ASCII.GetString(r.Bytes, 0, 4));
            Assert.Contains("sn=", r.Headers["Set-Cookie"]);
        }

        [Fact] // T5
        public void UploadifyEchoesTimestampTokenAndFormCount()
        {
            var r = site.Send("zz.portal.example", "/Tools/Uploadify/Default.aspx", "timestamp=123&token=abc");
            Assert.Equal("123,abc,2", r.Text);
        }

        [Fact] // T6
        public void MapAbcWritesTheDecodedMapUrl()
        {
            var r = site.Send("zz.portal.example", "/MapAbc.aspx");
            Assert.StartsWith("http://ditu.google.cn/maps?", r.Text);
            Assert.Contains("q=郑州", r.Text);
        }
    }
}
