using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>The posting wizard /wizard/{table}/?spell= (W1-W7), signed in as a user of its own.</summary>
    [Collection("site")]
    public class WizardTests
    {
        const string Www = "www.portal.example";
        readonly SiteFixture site;
        public WizardTests(SiteFixture site) { this.site = site; }


        static string Unique(string s) { return s + Guid.NewGuid().ToString("N").Substring(0, 8); }

        CookieContainer SignUp(out int userid)
        {
            string name;
            return site.SignUp("w", out userid, out name);
        }

        string Upload(CookieContainer cookies, string fileName, byte[] bytes)
        {
            return site.SendFile(Www, "/wizard/UploadFiles/Default.aspx", "Filedata", fileName, "image/png", bytes, cookies).Text;
        }

        static string Realty(int userid, int id, string title, string igs = "", int cityid = 26)
        {
            return "act=sp_realty&id=" + id + "&userid=" + userid + "&cityid=" + cityid + "&districtid=1&trans=1&bid=5&cid=5"
                + "&title=" + Uri.EscapeDataString(title) + "&price=1200&agent=0&room=2&hall=1&toilet=1&kitchen=1&area=80"
                + "&address=" + Uri.EscapeDataString("文化路1号") + "&content=" + Uri.EscapeDataString("南北通透") + "&name=Li&mobile=13900000000&tel=&qq=&igs=" + igs;
        }

        static int NewId(string reply, string table)
        {
            return int.Parse(Regex.Match(reply, "/" + table + @"/(\d+)\.htm").Groups[1].Value);
        }

        [Fact] // W1
        public void ARealtyAdWithTwoPicturesIsSavedAndThenEdited()
        {
            int userid;
            var cookies = SignUp(out userid);
            string form = site.Send(Www, "/wizard/realty/?spell=zz", null, cookies).Text;
            Assert.Contains("e('userid'," + userid + ")", form);
            string a = Upload(cookies, "a.png", new byte[] { 1 }), b = Upload(cookies, "b.png", new byte[] { 2 });
            string title = Unique("两室一厅");
            string reply = site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, title, a + "," + b), cookies).Text;
            int id = NewId(reply, "realty");
            Assert.Contains("http://zz.portal.example/realty/" + id + ".htm", reply);
            Assert.Equal(title, SiteFixture.Scalar("SELECT title FROM [v_realty] WHERE cityid=26 AND userid=" + userid));
            Assert.Equal(2, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty_Images] WHERE id=" + id));

            string edit = site.Send(Www, "/wizard/realty/?spell=zz&id=" + id, null, cookies).Text;
            Assert.Contains("e('title','" + title + "')", edit);
            Assert.Contains("<img src=\"" + b + "\"", edit);
            string saved = site.Send(Www, "/wizard/realty/?spell=zz&id=" + id, Realty(userid, id, title + "'s & 改"), cookies).Text;
            Assert.Equal(title + "'s & 改", SiteFixture.Scalar("SELECT title FROM [Realty] WHERE id=" + id));
            // a title with an apostrophe and an ampersand: encoded in the reply's links and in the edit page's script
            Assert.Contains("<a href=\"/wizard/realty/?spell=zz&amp;id=" + id + "\">修改【" + title + "&#39;s &amp; 改】</a>", saved);
            Assert.Contains("e('title','" + title + "\\u0027s & 改')", site.Send(Www, "/wizard/realty/?spell=zz&id=" + id, null, cookies).Text);
            site.Send(Www, "/wizard/realty/?spell=zz&id=" + id, Realty(userid, id, title).Replace("&qq=", ""), cookies); // a form without the QQ field
            Assert.Equal("", SiteFixture.Scalar("SELECT qq FROM [Realty] WHERE id=" + id));
        }

        [Fact] // W2
        public void AResumeIsSavedOncePerUserAndShownForEditing()
        {
            int userid;
            var cookies = SignUp(out userid);
            string resume = "&cityid=26&districtid=1&bid=11&cid=10&name=Me&sex=" + Uri.EscapeDataString("男") + "&age=30&degree=3&workyears=2&salary=5"
                + "&eduexperience=uni&workexperience=x&content=&mobile=139&tel=&email=&qq=&website=&igs=&act=sp_hunting&id=0&userid=" + userid;
            string src = Upload(cookies, "cv.png", new byte[] { 8 });
            string reply = site.Send(Www, "/wizard/hunting/?spell=zz", "title=Java&introduce=first" + resume.Replace("&igs=", "&igs=" + src), cookies).Text;
            Assert.Contains("/hunting/" + userid + ".htm", reply);
            site.Send(Www, "/wizard/hunting/?spell=zz", "title=Java&introduce=second" + resume, cookies);
            Assert.Equal(1, SiteFixture.Scalar("SELECT COUNT(*) FROM [Hunting] WHERE userid=" + userid));
            Assert.Contains(">second</textarea>", site.Send(Www, "/wizard/hunting/?spell=zz", null, cookies).Text);

            // the résumé's number is the userid: its page shows its picture, the user centre links it, the admin deletes it
            Assert.Contains("<img src=\"http://www.portal.example/" + src + "\"", site.Send("zz.portal.example", "/hunting/" + userid + ".htm").Text);
            Assert.Contains("<a href=\"http://zz.portal.example/hunting/" + userid + ".htm\"", site.Send(Www, "/_su/?a=2&t=2&spell=zz", null, cookies).Text);
            var admin = new CookieContainer();
            admin.Add(new Cookie("userid", "1", "/", ".portal.example"));
            Assert.Equal("remove file successfully ", site.Send("zz.portal.example", "/hunting/" + userid + ".htm?del=1", null, admin).Text);
            Assert.Equal(0, SiteFixture.Scalar("SELECT COUNT(*) FROM [Hunting] WHERE userid=" + userid));
            Assert.False(File.Exists(SiteFixture.Root + "/site" + src));
        }

        [Fact] // W3
        public void AJobOpeningNeedsTheCompanyProfileFirst()
        {
            int userid;
            var cookies = SignUp(out userid);
            var redirect = site.Send(Www, "/wizard/recruit/?spell=zz", null, cookies);
            Assert.Equal(302, redirect.Status);
            Assert.EndsWith("/wizard/users_company/?spell=zz", redirect.Headers["Location"]);
            string form = site.Send(Www, "/wizard/users_company/?spell=zz", null, cookies).Text;
            Assert.Contains("<input type=\"hidden\" name=\"title\" value=\"公司资料\" />", form);
            Assert.Contains("<option value=\"4\">私营企业</option>", form);
            string saved = site.Send(Www, "/wizard/users_company/?spell=zz", "act=sp_users_company&id=0&userid=" + userid + "&title=" + Uri.EscapeDataString("公司资料")
                + "&cityid=26&districtid=1&type=4&scale=2&address=a&website=&company=ACME's&introduce=i&name=Wang&mobile=138&tel=&fax=&email=&qq=&igs=", cookies).Text;
            Assert.Contains("公司资料发布成功！", saved);
            // the page it sends to is the company page, keyed by the userid
            Assert.Contains("http://zz.portal.example/users_company/" + userid + ".htm", saved);
            Assert.Contains("公司性质：私营企业　公司规模：20-99人", site.Send("zz.portal.example", "/users_company/" + userid + ".htm").Text);

            Assert.Contains("e('company','ACME\\u0027s')", site.Send(Www, "/wizard/recruit/?spell=zz", null, cookies).Text);
            string job = "&userid=" + userid + "&cityid=26&districtid=1&bid=11&cid=10&degree=3&workyears=2&salary=5&content=c&name=&mobile=&tel=&qq=&igs=";
            int id = NewId(site.Send(Www, "/wizard/recruit/?spell=zz", "act=sp_recruit&id=0&title=" + Unique("dev") + job, cookies).Text, "recruit");
            site.Send(Www, "/wizard/recruit/?spell=zz&id=" + id, "act=sp_recruit&id=" + id + "&title=lead's" + job, cookies);
            Assert.Equal("lead's", SiteFixture.Scalar("SELECT title FROM [Recruit] WHERE userid=" + userid));
            Assert.Contains("e('title','lead\\u0027s')", site.Send(Www, "/wizard/recruit/?spell=zz&id=" + id, null, cookies).Text);
        }

        [Fact] // W1: the pet form's newness is shown as chosen
        public void APetsNewnessIsShownAsChosen()
        {
            int userid;
            var cookies = SignUp(out userid);
            string newold = Regex.Match(site.Send(Www, "/wizard/pet/?spell=zz", null, cookies).Text, "<option value=\"(\\d+)\">五成新").Groups[1].Value;
            string reply = site.Send(Www, "/wizard/pet/?spell=zz", "act=sp_pet&id=0&userid=" + userid + "&cityid=26&districtid=1&trans=1&bid=34&cid=0&title=" + Unique("cage")
                + "&price=50&agent=0&newold=" + newold + "&content=&name=&mobile=1&tel=&qq=&igs=", cookies).Text;
            Assert.Contains("新旧：5成新", site.Send("zz.portal.example", "/pet/" + NewId(reply, "pet") + ".htm").Text);
        }

        [Fact] // W4
        public void RemovingAnImageDeletesItsRowAndFile()
        {
            int userid;
            var cookies = SignUp(out userid);
            string src = Upload(cookies, "x.png", new byte[] { 3 });
            int id = NewId(site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, Unique("图"), src), cookies).Text, "realty");
            int igid = (int)SiteFixture.Scalar("SELECT igid FROM [Realty_Images] WHERE id=" + id);
            // another user can neither put this picture in his ad nor remove it from this one
            int other;
            var otherCookies = SignUp(out other);
            int theirs = NewId(site.Send(Www, "/wizard/realty/?spell=zz", Realty(other, 0, Unique("借图"), src), otherCookies).Text, "realty");
            Assert.Equal(0, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty_Images] WHERE id=" + theirs));
            site.Send(Www, "/wizard/realty/?spell=zz", "act=removeimage&igid=" + igid, otherCookies);
            Assert.Equal(1, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty_Images] WHERE id=" + id));
            Assert.True(File.Exists(SiteFixture.Root + "/site" + src));
            Assert.Equal("0", site.Send(Www, "/wizard/realty/?spell=zz&id=" + id, "act=removeimage&igid=" + igid, cookies).Text);
            Assert.Equal(0, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty_Images] WHERE id=" + id));
            Assert.False(File.Exists(SiteFixture.Root + "/site" + src));
        }

        [Fact] // W5
        public void DeletingAnAdRemovesItsRowAndPicturesAndAResumeDeletesTheUsersOwn()
        {
            int userid;
            var cookies = SignUp(out userid);
            string src = Upload(cookies, "d.png", new byte[] { 4 });
            int id = NewId(site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, Unique("删"), src), cookies).Text, "realty");
            Assert.Equal("删除完毕", site.Send(Www, "/wizard/realty/?spell=zz&act=del&id=" + id, null, cookies).Text);
            Assert.Equal(0, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty] WHERE id=" + id));
            Assert.False(File.Exists(SiteFixture.Root + "/site" + src));

            // the résumé's key is the userid: the delete must hit the row of that user
            site.Send(Www, "/wizard/hunting/?spell=zz", "act=sp_hunting&id=0&userid=" + userid + "&cityid=26&districtid=1&bid=11&cid=10&title=t&name=n&sex=&age=1"
                + "&degree=0&workyears=0&salary=0&introduce=&eduexperience=&workexperience=&content=&mobile=1&tel=&email=&qq=&website=&igs=", cookies);
            Assert.Equal("删除完毕", site.Send(Www, "/wizard/hunting/?spell=zz&act=del", null, cookies).Text);
            Assert.Equal(0, SiteFixture.Scalar("SELECT COUNT(*) FROM [Hunting] WHERE userid=" + userid));
        }

        [Fact] // W6
        public void AWizardPageWritesItsCategoryArraysOnce()
        {
            int userid;
            var cookies = SignUp(out userid);
            string file = SiteFixture.Root + "/site/js/category/pet.js";
            File.Delete(file);
            site.Send(Www, "/wizard/pet/?spell=zz", null, cookies);
            Assert.EndsWith("var pet_arraylist=[[27,27,27,28,28],[29,30,31,32,33],['泰迪','金毛','哈士奇','波斯猫','英国短毛猫']];", File.ReadAllText(file));
        }

        [Fact] // W7
        public void AnUploadGoesToTheUsersFolderAndNeedsASignIn()
        {
            int userid;
            var cookies = SignUp(out userid);
            Assert.Equal("/o/" + userid + "/0/photo.png", Upload(cookies, "photo.PNG", new byte[] { 5, 6 }));
            Assert.Equal(new byte[] { 5, 6 }, File.ReadAllBytes(SiteFixture.Root + "/site/o/" + userid + "/0/photo.png"));
            Assert.Matches(@"^/o/\d+/0/[0-9a-f-]{36}\.png$", Upload(cookies, "照片.png", new byte[] { 7 }));
            Assert.Equal("请先登录再上传！", Upload(new CookieContainer(), "photo.png", new byte[] { 5 }));
            Assert.Equal("只能上传 jpg、jpeg、gif、png、bmp 格式的图片！", Upload(cookies, "page.aspx", new byte[] { 5 }));
            Assert.False(File.Exists(SiteFixture.Root + "/site/o/" + userid + "/0/page.aspx"));
        }

        [Fact]
        public void APostIsRefusedWithoutSignInCityTitleOrOwnershipAndWhenRepeated()
        {
            int userid, other;
            var cookies = SignUp(out userid);
            var otherCookies = SignUp(out other);
            Assert.Contains("/signin.html?done=", site.Send(Www, "/wizard/realty/?spell=zz", null).Text);

            Assert.Equal("invalid cityid", site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, Unique("c"), "", 0), cookies).Text);
            Assert.Equal("请不要发布重复数据，谢谢！", site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, ""), cookies).Text);
            string title = Unique("重复");
            int id = NewId(site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, title), cookies).Text, "realty");
            Assert.Equal("请不要发布重复数据，谢谢！", site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, title), cookies).Text);
            // another user's ad: the edit changes nothing
            Assert.Equal("请不要发布重复数据，谢谢！", site.Send(Www, "/wizard/realty/?spell=zz&id=" + id, Realty(other, id, "x"), otherCookies).Text);
            Assert.Equal(title, SiteFixture.Scalar("SELECT title FROM [Realty] WHERE id=" + id));
            // nor does its delete
            Assert.Equal("删除失败", site.Send(Www, "/wizard/realty/?spell=zz&act=del&id=" + id, null, otherCookies).Text);
            // a form with fewer than 15 fields is not a post: the form comes back
            Assert.Contains("<form id=\"wizard\"", site.Send(Www, "/wizard/realty/?spell=zz", "act=sp_realty&id=0&cityid=26&title=t", cookies).Text);
            Assert.Equal(1, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty] WHERE userid=" + userid));
        }

        [Fact]
        public void AUserPostsAtMostTenAdsOfAKindADay()
        {
            int userid;
            var cookies = SignUp(out userid);
            for (int i = 0; i < 10; i++)
                Assert.Contains("发布成功", site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, Unique("第" + i)), cookies).Text);
            Assert.Equal("请不要发布重复数据，谢谢！", site.Send(Www, "/wizard/realty/?spell=zz", Realty(userid, 0, Unique("多")), cookies).Text);
            Assert.Equal(10, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty] WHERE userid=" + userid));
        }
    }
}
