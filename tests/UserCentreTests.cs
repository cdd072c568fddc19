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
    /// <summary>The user centre /_su/ (U1-U5), signed in as users of its own.</summary>
    [Collection("site")]
    public class UserCentreTests
    {
        const string Www = "www.portal.example";
        const string List = "/_su/?a=1&t=1&spell=zz";
        readonly SiteFixture site;
        public UserCentreTests(SiteFixture site) { this.site = site; }


        static string Unique(string s) { return s + Guid.NewGuid().ToString("N").Substring(0, 8); }

        CookieContainer SignUp(out int userid, out string name)
        {
            return site.SignUp("s", out userid, out name);
        }

        CookieContainer SignUp(out int userid)
        {
            string name;
            return SignUp(out userid, out name);
        }

        /// <summary>Posts a realty ad (trans 1) in 郑州 through the wizard; returns its id.</summary>
        int Post(CookieContainer cookies, int userid, string title, string igs = "")
        {
            string reply = site.Send(Www, "/wizard/realty/?spell=zz", "act=sp_realty&id=0&userid=" + userid + "&cityid=26&districtid=1&trans=1&bid=5&cid=5"
                + "&title=" + Uri.EscapeDataString(title) + "&price=1200&agent=0&room=2&hall=1&toilet=1&kitchen=1&area=80"
                + "&address=a&content=c&name=Li&mobile=139&tel=&qq=&igs=" + igs, cookies).Text;
            return int.Parse(Regex.Match(reply, @"/realty/(\d+)\.htm").Groups[1].Value);
        }

        string Upload(CookieContainer cookies, byte[] bytes)
        {
            return site.SendFile(Www, "/wizard/UploadFiles/Default.aspx", "Filedata", "su.png", "image/png", bytes, cookies).Text;
        }

        [Fact] // U1
        public void TheListShowsOnlyTheUsersOwnAds()
        {
            int userid, other;
            var cookies = SignUp(out userid);
            var otherCookies = SignUp(out other);
            string mine = Unique("我的"), theirs = Unique("别人的");
            int id = Post(cookies, userid, mine);
            Post(otherCookies, other, theirs);

            string page = site.Send(Www, List, null, cookies).Text;
            Assert.Contains(">" + mine + "</a>", page);
            Assert.Contains("onclick=\"remove(this," + id + ")\"", page);
            Assert.DoesNotContain(theirs, page);
        }

        [Fact] // U2
        public void RefreshMovesAnAdToTheTop()
        {
            int userid;
            var cookies = SignUp(out userid);
            int first = Post(cookies, userid, Unique("先")), second = Post(cookies, userid, Unique("后"));
            SiteFixture.Scalar("UPDATE [Realty] SET pubdate='2020-01-01 00:00:00' WHERE id=" + first + ";UPDATE [Realty] SET pubdate='2020-01-02 00:00:00' WHERE id=" + second);
            string page = site.Send(Www, List, null, cookies).Text;
            Assert.True(page.IndexOf("refresh(this," + second + ")") < page.IndexOf("refresh(this," + first + ")"));

            Assert.Equal("0", site.Send(Www, List, "act=refresh&id=" + first, cookies).Text);
            page = site.Send(Www, List, null, cookies).Text;
            Assert.True(page.IndexOf("refresh(this," + first + ")") < page.IndexOf("refresh(this," + second + ")"));
        }

        [Fact] // U3
        public void DeleteRemovesTheAdAndItsPicturesAndRepliesItsId()
        {
            int userid;
            var cookies = SignUp(out userid);
            string src = Upload(cookies, new byte[] { 9 });
            int id = Post(cookies, userid, Unique("删"), src);
            Assert.True(File.Exists(SiteFixture.Root + "/site" + src));

            Assert.Equal(id.ToString(), site.Send(Www, List, "act=remove&id=" + id, cookies).Text);
            Assert.Equal(0, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty] WHERE id=" + id));
            Assert.False(File.Exists(SiteFixture.Root + "/site" + src));
        }

        [Fact] // U4
        public void ThePasswordChangesOnlyWithTheRightOldPassword()
        {
            int userid;
            string name;
            var cookies = SignUp(out userid, out name);
            const string Page = "/_su/Users/UpdatePassword.aspx";
            Assert.Contains("name=\"rep_password\"", site.Send(Www, Page, null, cookies).Text);
            Assert.Equal("0", site.Send(Www, Page, "act=UpdatePassword&old_password=wrong&new_password=new&rep_password=new", cookies).Text);
            Assert.Equal("1", site.Send(Www, Page, "act=UpdatePassword&old_password=pw&new_password=new&rep_password=new", cookies).Text);
            Assert.Equal(DBNull.Value, SiteFixture.Scalar("SELECT original FROM [Users] WHERE userid=" + userid));   // the new password is kept only hashed
            Assert.Equal("您的帐号或密码错误，请重新输入！", site.Send("zz.portal.example", "/login.aspx", "act=requestsignin&uid=" + name + "&pwd=pw").Text);
            Assert.Equal(userid.ToString(), site.Send("zz.portal.example", "/login.aspx", "act=requestsignin&uid=" + name + "&pwd=new").Text);
        }

        [Fact] // U5
        public void ContactDetailsAreSavedAndShown()
        {
            int userid;
            var cookies = SignUp(out userid);
            const string Page = "/_su/Users/UpdateUserInfo.aspx?spell=zz";
            string form = site.Send(Www, Page, null, cookies).Text;
            Assert.Contains("e('userid'," + userid + ")", form);
            Assert.Contains("name=\"act\" value=\"sp_UpdateUserInfo\"", form);

            string reply = site.Send(Www, Page, "act=sp_UpdateUserInfo&userid=" + userid + "&nickname=" + Uri.EscapeDataString("小王")
                + "&gender=0&name=" + Uri.EscapeDataString("王五") + "&mobile=13800000000&tel=0371-1&qq=123", cookies).Text;
            Assert.Contains("联系方式修改成功！", reply);
            Assert.Contains("<a href=\"/_su/?spell=zz\">", reply);
            string select = site.Send(Www, Regex.Match(reply, "<li><a href=\"([^\"]+)\"").Groups[1].Value).Text;
            Assert.Contains("<a href=\"/wizard/hunting/\">", select);
            form = site.Send(Www, Page, null, cookies).Text;
            Assert.Contains("e('name','王五');e('mobile','13800000000');e('tel','0371-1');e('qq','123');", form);
            Assert.Contains("e('nickname','小王');e('gender','0');", form);
        }

        [Fact]
        public void AnotherUsersAdIsNotTouchedAndAVisitorGetsNotFound()
        {
            int userid, other;
            var cookies = SignUp(out userid);
            var otherCookies = SignUp(out other);
            int id = Post(cookies, userid, Unique("守"));
            SiteFixture.Scalar("UPDATE [Realty] SET pubdate='2020-01-01 00:00:00' WHERE id=" + id);

            site.Send(Www, List, "act=refresh&id=" + id, otherCookies);
            Assert.Equal(new DateTime(2020, 1, 1), SiteFixture.Scalar("SELECT pubdate FROM [Realty] WHERE id=" + id));
            Assert.Equal("删除失败", site.Send(Www, List, "act=remove&id=" + id, otherCookies).Text);
            Assert.Equal(1, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty] WHERE id=" + id));
            // the other user has no ads of that kind: the list says so and links to the wizard
            Assert.Contains("您没有发布出租，<a href=\"/wizard/realty/?spell=zz\">", site.Send(Www, List, null, otherCookies).Text);

            var visitor = site.Send(Www, List, "act=remove&id=" + id);
            Assert.Equal(404, visitor.Status);
            Assert.Equal(1, SiteFixture.Scalar("SELECT COUNT(*) FROM [Realty] WHERE id=" + id));

            // the other user's ad shows the first user's picture as its mobile image: deleting the ad leaves that picture
            string src = Upload(cookies, new byte[] { 7 });
            int theirs = Post(otherCookies, other, Unique("借图"));
            SiteFixture.Scalar("UPDATE [Realty] SET content=N'<img src=\"" + src + "\" id=\"igMobile\" />' WHERE id=" + theirs);
            Assert.Equal(theirs.ToString(), site.Send(Www, List, "act=remove&id=" + theirs, otherCookies).Text);
            Assert.True(File.Exists(SiteFixture.Root + "/site" + src));
        }

        [Fact]
        public void TwoDifferentNewPasswordsAreRefused()
        {
            int userid;
            var cookies = SignUp(out userid);
            object hash = SiteFixture.Scalar("SELECT password FROM [Users] WHERE userid=" + userid);
            Assert.Equal("两次密码不一样", site.Send(Www, "/_su/Users/UpdatePassword.aspx", "act=UpdatePassword&old_password=pw&new_password=a&rep_password=b", cookies).Text);
            Assert.Equal(hash, SiteFixture.Scalar("SELECT password FROM [Users] WHERE userid=" + userid));
        }
    }
}
