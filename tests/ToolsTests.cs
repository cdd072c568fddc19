using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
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
            var viaOnly = SiteFixture.NewRequest("zz.portal.example", "/Tools/IPSearch/Default.aspx");   // a proxy that names no client
            viaOnly.Headers["Via"] = "1.1 proxy";
            Assert.Contains("您的IP属地：河南省郑州市本机地址 [127.0.0.1]", SiteFixture.Read(viaOnly).Text);
            Assert.Contains("您的IP属地：北京市联通 [123.118.2.3]", site.Send("zz.portal.example", "/Tools/IPSearch/Default.aspx", null, null, "123.118.2.3, 127.0.0.1").Text);
            Assert.Contains(" [123.118.2.3&#39;]</div>", site.Send("zz.portal.example", "/Tools/IPSearch/Default.aspx?ip=123.118.2.3'").Text);
            Assert.Contains("IP查询结果：北京市联通 [123.118.2]", site.Send("zz.portal.example", "/Tools/IPSearch/Default.aspx?ip=123.118.2").Text);
        }

        [Fact] // A7
        public void CaptchaIsAGifAndItsCodeStaysInTheSession()
        {
            var cookies = new CookieContainer();
            var r = site.Send("zz.portal.example", "/Tools/DrawImage/Default.aspx?n=1", null, cookies);
            Assert.Equal("GIF8", Encoding.ASCII.GetString(r.Bytes, 0, 4));
            Assert.Null(cookies.GetCookies(new Uri("http://zz.portal.example/"))["sn"]);
            Assert.Matches("^[1-9A-Z]{4}$", site.SessionItem("zz.portal.example", cookies, "sn"));
        }

        [Fact] // T5
        public void UploadifyEchoesTimestampTokenAndFormCount()
        {
            var r = site.Send("zz.portal.example", "/Tools/Uploadify/Default.aspx", "timestamp=123&token=abc");
            Assert.Equal("123,abc,2", r.Text);
            Assert.Equal("123,a&amp;b,2", site.Send("zz.portal.example", "/Tools/Uploadify/Default.aspx", "timestamp=123&token=a%26b").Text);
        }

        [Fact] // T6
        public void MapAbcWritesTheDecodedMapUrl()
        {
            var r = site.Send("zz.portal.example", "/MapAbc.aspx");
            Assert.StartsWith("http://ditu.google.cn/maps?", r.Text);
            Assert.Contains("q=郑州", r.Text);
        }

        // ---- T1, T3, T4, T7-T16 ----

        const string Host = "zz.portal.example";
        const string Gateway = "http://127.0.0.1:8092/sms/send";   // stubs/SMSGateway, started by ./start.sh
        const string Tool = "/Tools/WriteTextOnImage/";

        SiteFixture.Reply Upload(string path, string field, string fileName, string contentType, byte[] data, CookieContainer cookies = null, string viewState = null)
        {
            return site.SendFile(Host, path, field, fileName, contentType, data, cookies, viewState);
        }

        string ViewState(string path) { return Regex.Match(site.Send(Host, path).Text, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value; }

        static byte[] Png(int w, int h)
        {
            using (var bmp = new Bitmap(w, h))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.White);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        CookieContainer SignIn(string user, string password)
        {
            var cookies = new CookieContainer();
            Assert.True(int.Parse(site.Send(Host, "/login.aspx", "act=requestsignin&uid=" + user + "&pwd=" + password, cookies).Text) > 0);
            return cookies;
        }

        /// <summary>Uploads a white picture through UploadImage.aspx and returns the editor link it hands back.</summary>
        string UploadPicture(int w, int h)
        {
            var r = Upload(Tool + "UploadImage.aspx", "uploadFile", "white.png", "image/png", Png(w, h), null, ViewState(Tool + "UploadImage.aspx"));
            return Regex.Match(r.Text, @"p\.asyncCompleted\('(designImage\.aspx\?src=ig/[0-9a-f-]+\.jpg&w=\d+&h=\d+)',''\)").Groups[1].Value;
        }

        static string Src(string editorLink) { return Regex.Match(editorLink, "src=([^&]+)").Groups[1].Value; }

        [Fact] // T1
        public void FileUploadSavesAPictureInTheMembersFolder()
        {
            int userid;
            string name;
            var cookies = site.SignUp("t", out userid, out name);
            string folder = SiteFixture.Root + "/site/o/" + userid + "/0/";
            foreach (string f in new[] { "note.txt", "it's.png" }) File.Delete(folder + f);   // left by an earlier database's user of this id
            byte[] png = Png(2, 2);
            var r = Upload("/Tools/FileUpload/default.aspx", "uploadFile", "it's.png", "image/png", png, cookies);
            Assert.Contains("window.parent.uploadFileCompleted('/o/" + userid + "/0/it\\u0027s.png');", r.Text);
            Assert.Equal(png, File.ReadAllBytes(folder + "it's.png"));
            r = Upload("/Tools/FileUpload/default.aspx", "uploadFile", "note.txt", "text/plain", Encoding.UTF8.GetBytes("hello"), cookies);
            Assert.Contains("window.parent.uploadFileCompleted('','uploadFile');", r.Text);   // only pictures
            Assert.False(File.Exists(folder + "note.txt"));
            r = Upload("/Tools/FileUpload/default.aspx", "uploadFile", "a.png", "image/png", png);   // not signed in
            Assert.Matches(@"uploadFileCompleted\('','[^']+'\);", r.Text);
            Assert.DoesNotContain("PrilaRio.Tools", r.Text);   // no stack trace
        }

        [Fact] // T3
        public void ExplorerListsAFolderAndHandsAPickedFileBack()
        {
            Directory.CreateDirectory(SiteFixture.Root + "/site/o/t15explorer/sub");
            File.WriteAllText(SiteFixture.Root + "/site/o/t15explorer/sub/a.txt", "a");
            string page = site.Send(Host, "/Tools/ServerExplorer.aspx?rootdir=/o/t15explorer&nodedir=sub&parentpagecontrolid=pic").Text;
            Assert.Contains("<h3>/o/t15explorer/sub/</h3>", page);
            Assert.Contains("<a href=\"/o/t15explorer/sub/a.txt\" onclick=\"(window.opener||window.parent).document.getElementById(&#39;pic&#39;).value=&#39;/o/t15explorer/sub/a.txt&#39;;", page);
            Assert.Contains("<input name=\"UploadFile\" id=\"UploadFile\" type=\"file\" />", page);
            page = site.Send(Host, "/Tools/ServerExplorer.aspx?rootdir=/o/t15explorer").Text;
            Assert.Contains("<a href=\"?rootdir=%2fo%2ft15explorer&parentpagecontrolid=&nodedir=sub\">sub</a>", page);
        }

        [Fact] // T4
        public void ExplorerUploadsAnAllowedFileForAnAdminOnly()
        {
            const string Page = "/Tools/ServerExplorer/Default.aspx?rootdir=/o/t15explorer&nodedir=up";
            string folder = SiteFixture.Root + "/site/o/t15explorer/up/";
            Directory.CreateDirectory(folder);
            foreach (string f in Directory.GetFiles(folder)) File.Delete(f);
            string viewState = ViewState(Page);
            var admin = SignIn("admin", "admin");
            var r = Upload(Page, "UploadFile", "b.txt", "text/plain", Encoding.UTF8.GetBytes("b"), admin, viewState);
            Assert.Equal(302, r.Status);
            Assert.Contains("<a href=\"/o/t15explorer/up/b.txt\">b.txt</a>", site.Send(Host, Page).Text);

            r = Upload(Page, "UploadFile", "c.aspx", "text/plain", Encoding.UTF8.GetBytes("c"), admin, viewState);
            Assert.Contains("<div class=\"message\">只允许上传以下格式的文件：gif|jpg|bmp|png|doc|xls|mdb|ppt|rar|zip|txt|swf</div>", r.Text);
            r = Upload(Page, "UploadFile", "d.txt", "text/plain", Encoding.UTF8.GetBytes("d"), null, viewState);
            Assert.Contains("<div class=\"message\">您不具备上传权限，请联系管理员！</div>", r.Text);
            Assert.Equal(new[] { "b.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).ToArray());
        }

        [Fact] // T3, T4: the listing stays inside the root; an AJAX call gets the listing alone; pictures get a thumbnail
        public void ExplorerStaysInsideItsRootAndAnswersAjaxWithTheListingAlone()
        {
            Directory.CreateDirectory(SiteFixture.Root + "/site/o/t15explorer/pics");
            File.WriteAllBytes(SiteFixture.Root + "/site/o/t15explorer/pics/wide.png", Png(300, 100));
            Assert.Contains("<h3>/o/t15explorer/</h3>", site.Send(Host, "/Tools/ServerExplorer/Default.aspx?rootdir=/o/t15explorer&nodedir=../../App_Data").Text);
            Assert.Contains("<h3>/</h3>", site.Send(Host, "/Tools/ServerExplorer.aspx?rootdir=/../../").Text);

            var request = SiteFixture.NewRequest(Host, "/Tools/ServerExplorer/Default.aspx?rootdir=/o/t15explorer&nodedir=pics");
            request.Headers["X-Requested-With"] = "XMLHttpRequest";
            string listing = SiteFixture.Read(request).Text;
            Assert.StartsWith("<div id=\"explorer\"><h3>/o/t15explorer/pics/</h3>", listing);
            Assert.EndsWith("</ul></div>", listing);
            Assert.Contains("<img src=\"ig/thumbnail/o_t15explorer_pics_wide.png\" alt=\"\" /> wide.png", listing);
            using (var thumb = Image.FromFile(SiteFixture.Root + "/site/Tools/ServerExplorer/ig/thumbnail/o_t15explorer_pics_wide.png"))
                Assert.Equal(100, thumb.Width);
        }

        [Fact] // T7
        public void AnUnknownUrlGivesTheNotFoundPageOrMovesToItsStaticCopy()
        {
            var r = site.Send(Host, "/no/such/page.htm");
            Assert.Equal(404, r.Status);
            Assert.Contains("<title>按字母选择城市 - ", r.Text);
            r = site.Send(Host, "/nosuch.aspx");
            Assert.Equal("/wizard/customerrors.aspx?aspxerrorpath=/nosuch.aspx", r.Headers["Location"]);
            Assert.Equal(404, site.Send(Host, r.Headers["Location"]).Status);

            Directory.CreateDirectory(SiteFixture.Root + "/site/html/t15");
            File.WriteAllText(SiteFixture.Root + "/site/html/t15/9.html", "copy");
            try
            {
                r = site.Send(Host, "/t15/9.htm");
                Assert.Equal(301, r.Status);
                Assert.Equal("/html/t15/9.html", r.Headers["Location"]);
            }
            finally { Directory.Delete(SiteFixture.Root + "/site/html/t15", true); }
        }

        [Fact] // T8
        public void FileNotFoundSendsTheVisitorToTheAlphabeticCityList()
        {
            var r = site.Send(Host, "/Help/FileNotFound.aspx");
            Assert.Equal(302, r.Status);
            Assert.Equal("http://www.portal.example/wizard/alphabetic.html?aspxerrorpath=/Help/FileNotFound.aspx", r.Headers["Location"]);
        }

        [Fact] // T9
        public void UploadImageSavesAScaledJpegAndHandsBackTheEditorLink()
        {
            string link = UploadPicture(1070, 800);
            Assert.EndsWith("&w=535&h=400", link);
            using (var saved = Image.FromFile(SiteFixture.Root + "/site" + Tool + Src(link)))
            {
                Assert.Equal(ImageFormat.Jpeg, saved.RawFormat);
                Assert.Equal(new Size(535, 400), saved.Size);
            }
            var r = Upload(Tool + "UploadImage.aspx", "uploadFile", "a.txt", "text/plain", Encoding.UTF8.GetBytes("a"), null, ViewState(Tool + "UploadImage.aspx"));
            Assert.Contains("p.asyncCompleted('','图片格式错误，请上传后缀为 jpg 或 gif 或 png 或 bmp 的图片格式。');", r.Text);
            r = Upload(Tool + "UploadImage.aspx", "uploadFile", "a.png", "image/png", Encoding.UTF8.GetBytes("a"), null, ViewState(Tool + "UploadImage.aspx"));   // not a picture
            Assert.Contains("p.asyncCompleted('','图片格式错误，请上传后缀为 jpg 或 gif 或 png 或 bmp 的图片格式。');", r.Text);
        }

        [Fact] // T10
        public void RemoteImageFetchesAPictureTheSiteServes()
        {
            string src = Src(UploadPicture(200, 300));
            string reply = site.Send(Host, Tool + "RemoteImage.aspx?src=http://127.0.0.1:" + SiteFixture.Port + Tool + src).Text;
            Assert.Matches(@"^designImage\.aspx\?src=ig/[0-9a-f-]+\.jpg&w=200&h=300$", reply);
            Assert.True(File.Exists(SiteFixture.Root + "/site" + Tool + Src(reply)));
            Assert.Equal("输入的图片链接地址格式不正确！", site.Send(Host, Tool + "RemoteImage.aspx?src=http://127.0.0.1/a.txt").Text);
            // an address that names a picture but answers with text: nothing is kept
            File.WriteAllText(SiteFixture.Root + "/site/o/t10.png", "not a picture");
            int kept = Directory.GetFiles(SiteFixture.Root + "/site" + Tool + "ig").Length;
            Assert.Equal("图片下载失败，请检查图片地址是否正确。", site.Send(Host, Tool + "RemoteImage.aspx?src=http://127.0.0.1:" + SiteFixture.Port + "/o/t10.png").Text);
            Assert.Equal(kept, Directory.GetFiles(SiteFixture.Root + "/site" + Tool + "ig").Length);
            File.Delete(SiteFixture.Root + "/site/o/t10.png");
        }

        [Fact] // T11
        public void GalleryShowsTheFoldersPictures()
        {
            string src = Src(UploadPicture(40, 30));
            string page = site.Send(Host, Tool + "GalleryImage.aspx?dir=" + Tool + "ig").Text;
            Assert.Contains("<img src=\"" + Tool + src + "\" />", page);
            Assert.DoesNotContain(".gitignore", page);
        }

        [Fact] // T12
        public void TheEditorCentresThePictureAndOffersTheInstalledFonts()
        {
            string link = UploadPicture(100, 50);
            string page = site.Send(Host, Tool + link).Text;
            Assert.Contains("background:url('ig\\00002F", page);
            Assert.Contains("width:100px;height:50px;left:217px;top:175px;}", page);
            Assert.Contains("<input type=\"hidden\" name=\"src\" id=\"src\" value=\"" + Src(link) + "\" />", page);
            Assert.Contains("<option>WenQuanYi Zen Hei</option>", page);
        }

        [Fact] // T13
        public void SuccessfullyDrawsChineseTextInTheChosenFontAndColour()
        {
            string src = Src(UploadPicture(300, 200));
            string page = site.Send(Host, Tool + "Successfully.aspx", "textBox=" + Uri.EscapeDataString("中文字") + "&fontFamily=WenQuanYi+Zen+Hei"
                + "&foreColor=%23ff0000&fontSize=40&Bold=1&Italic=&Underline=&x=10&y=10&w=300&h=200&src=" + src).Text;
            string result = Regex.Match(page, "src=\"(ig/lanberen-[0-9a-f-]+\\.jpg)\"").Groups[1].Value;
            Assert.Contains("图片格式：jpg", page);
            using (var bmp = new Bitmap(SiteFixture.Root + "/site" + Tool + result))
            {
                int red = 0;
                for (int x = 0; x < 150; x++)
                    for (int y = 0; y < 60; y++)
                    {
                        Color c = bmp.GetPixel(x, y);
                        if (c.R > 200 && c.G < 80 && c.B < 80) red++;
                    }
                Assert.True(red > 300, "red pixels: " + red);
                Color corner = bmp.GetPixel(290, 190);
                Assert.True(corner.R > 240 && corner.G > 240 && corner.B > 240);
            }
        }

        [Fact] // T13: a GIF picked from the gallery (w=0) gets the text drawn vertically from x, y; the GIF written is served
        public void SuccessfullyDrawsVerticalTextOnAGifFromTheGallery()
        {
            using (var gif = new Bitmap(new MemoryStream(Png(100, 200)))) gif.Save(SiteFixture.Root + "/site" + Tool + "ig/t13.gif", ImageFormat.Gif);
            Assert.Contains("name=\"w\" id=\"w\" value=\"100\"", site.Send(Host, Tool + "designImage.aspx?src=ig/t13.gif&w=0&h=0").Text);
            string page = site.Send(Host, Tool + "Successfully.aspx", "textBox=" + Uri.EscapeDataString("中文字") + "&fontFamily=WenQuanYi+Zen+Hei"
                + "&foreColor=%23ff0000&fontSize=40&Bold=&Italic=&Underline=&x=10&y=10&w=100&h=200&src=ig/t13.gif").Text;
            var r = site.Send(Host, Tool + Regex.Match(page, "src=\"(ig/lanberen-[0-9a-f-]+\\.gif)\"").Groups[1].Value);
            Assert.Equal(200, r.Status);
            using (var bmp = new Bitmap(new MemoryStream(r.Bytes)))
            {
                int inColumn = 0, beside = 0;
                for (int x = 0; x < 100; x++)
                    for (int y = 0; y < 200; y++)
                    {
                        Color c = bmp.GetPixel(x, y);
                        if (c.R > 200 && c.G < 80 && c.B < 80) { if (x < 60 && y < 140) inColumn++; else beside++; }
                    }
                Assert.True(inColumn > 300 && beside < 20, "red pixels in the column: " + inColumn + ", beside it: " + beside);
            }
        }

        [Fact] // T14
        public void TheRelayPassesTheMessageToTheGatewayAndShowsItsAnswer()
        {
            string form = "username=u15&password=p&mobiles=13800000000&content=" + Uri.EscapeDataString("明天见") + "&targetdate=&xmlmode=&posturl=" + Gateway;
            var r = site.Send(Host, "/Tools/SMSReceiver/Default.aspx", form);
            Assert.Equal("0 发送成功 13800000000 明天见", r.Text);
            Assert.StartsWith("text/html", r.Headers["Content-Type"]);
            r = site.Send(Host, "/Tools/SMSReceiver/Default.aspx?" + form.Replace("xmlmode=", "xmlmode=1"));
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><result><code>0</code><mobiles>13800000000</mobiles><content>明天见</content></result>", r.Text);
            Assert.StartsWith("text/xml", r.Headers["Content-Type"]);
            Assert.Contains("GET user=u15 to=13800000000 at=: 明天见", File.ReadAllText(SiteFixture.Root + "/run/smsgateway.log"));
            Assert.Equal("1 手机号码为空  明天见", site.Send(Host, "/Tools/SMSReceiver/Default.aspx", form.Replace("13800000000", "")).Text);
            Assert.Equal("0 发送成功 13800000000 1&lt;2 &amp; 3&gt;2", site.Send(Host, "/Tools/SMSReceiver/Default.aspx", form.Replace("%E6%98%8E%E5%A4%A9%E8%A7%81", "1%3C2%20%26%203%3E2")).Text);   // the answer as text in HTML
            Assert.Equal("", site.Send(Host, "/Tools/SMSReceiver/Default.aspx").Text);
        }

        [Fact] // T15
        public void TheRelaysSourceIsShown()
        {
            string page = site.Send(Host, "/Tools/SMSReceiver/GetSMSReceiverCode.aspx").Text;
            Assert.Contains("namespace&nbsp;&nbsp;NorlaVia.Tools.SMSReceiver<br/>", page);
            Assert.Contains("PostMethodRequest", page);
        }

        [Fact] // T16
        public void WebForm1ListsAPageOfRealtyAdsWithAPagingBar()
        {
            string connection = System.Xml.Linq.XDocument.Load(SiteFixture.Root + "/site/Web.config")
                .Root.Element("connectionStrings").Elements("add").ElementAt(1).Attribute("connectionString").Value;
            using (var db = new SqlConnection(connection))
            {
                db.Open();
                var insert = new SqlCommand("INSERT INTO [Realty] (userid, cityid, districtid, trans, bid, cid, title, agent, pubdate)"
                    + " VALUES (1, 26, 1, 1, 1, 1, @title, 0, @pubdate)", db);
                insert.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 50);
                insert.Parameters.Add("@pubdate", System.Data.SqlDbType.DateTime);
                try
                {
                    for (int i = 0; i < 11; i++)
                    {
                        insert.Parameters["@title"].Value = "t16 房 " + i;
                        insert.Parameters["@pubdate"].Value = new DateTime(2099, 1, 1).AddDays(i);
                        insert.ExecuteNonQuery();
                    }
                    string page = site.Send(Host, "/WebForm1.aspx").Text;
                    Assert.Contains("10=", page);
                    Assert.Matches(@"\(\d+\) \[ 2099-1-11 0:00:00\] t16 房 10<br />", page);
                    Assert.DoesNotContain("t16 房 0<br />", page);
                    Assert.Contains("<div id=\"pagingStrip\"", page);
                    Assert.Contains("t16 房 0<br />", site.Send(Host, "/WebForm1.aspx?pg=2").Text);
                }
                finally { new SqlCommand("DELETE FROM [Realty] WHERE title LIKE 't16 %'", db).ExecuteNonQuery(); }
            }
        }
    }
}
