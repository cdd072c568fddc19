using System;
using System.IO;
using System.Net;
using Xunit;

namespace Site.Tests
{
    [Collection("site")]
    public class AccountTests
    {
        const string Host = "zz.portal.example";
        const string Engine = "/module/backroom/engine.aspx";
        readonly SiteFixture site;
        public AccountTests(SiteFixture site) { this.site = site; }

        static string NewName() { return "u" + DateTime.Now.Ticks % 100000000; }

        /// <summary>Fetches a captcha like the sign-up page does and returns its code, kept in the session item sn.</summary>
        string Captcha(CookieContainer cookies)
        {
            site.Send(Host, "/Tools/DrawImage/Default.aspx?n=1", null, cookies);
            return site.SessionItem(Host, cookies, "sn");
        }

        string SignBar(CookieContainer cookies)
        {
            string page = site.Send(Host, "/default.aspx", null, cookies).Text;
            int at = page.IndexOf("<div class=\"signbar\">");
            return page.Substring(at, page.IndexOf("</div>", at) - at);
        }

        [Fact] // A1
        public void TheSignInPageHasTheSignUpAndSignInForms()
        {
            string page = site.Send(Host, "/login.aspx").Text;
            Assert.Contains("name=\"act\" value=\"requestsignup\"", page);
            Assert.Contains("name=\"pd2\"", page);
            Assert.Contains("name=\"act\" value=\"requestsignin\"", page);
            Assert.Contains("/Tools/DrawImage/Default.aspx?n=1", page);
        }

        [Fact] // A2
        public void ATakenNameIsNotFreeAndANewOneIs()
        {
            Assert.Contains("该账号已经存在", site.Send(Host, "/login.aspx", "act=checkuid&uid=admin").Text);
            Assert.Contains("恭喜，该账号有效", site.Send(Host, "/login.aspx", "act=checkuid&uid=" + NewName()).Text);
            Assert.Contains("该账号已经存在", site.Send(Host, Engine, "act=validateusername&un=admin").Text);
        }

        [Fact] // A3
        public void SignUpNeedsTheCaptchaAndEveryFieldThenMakesTheUserAndFolders()
        {
            var cookies = new CookieContainer();
            string sn = Captcha(cookies), name = NewName();
            Assert.Equal("验证码输入不正确！", site.Send(Host, "/login.aspx", "act=requestsignup&uid=" + name + "&pwd=pw&pd2=pw&sex=1&sn=zzzz", cookies).Text);
            var chosen = new CookieContainer();   // a code the client picks itself, in cookie and field alike, is no captcha
            chosen.Add(new Cookie("sn", "abcd", "/", Host));
            Assert.Equal("验证码输入不正确！", site.Send(Host, "/login.aspx", "act=requestsignup&uid=" + name + "&pwd=pw&pd2=pw&sex=1&sn=abcd", chosen).Text);
            Assert.Equal("验证码输入不正确！", site.Send(Host, Engine, "act=signup&un=" + name + "&pd=pw&p2=pw&gn=0&sn=abcd", chosen).Text);
            Assert.Equal("请输入确认密码！", site.Send(Host, "/login.aspx", "act=requestsignup&uid=" + name + "&pwd=pw&pd2=&sex=1&sn=" + sn, cookies).Text);
            int userid = int.Parse(site.Send(Host, "/login.aspx", "act=requestsignup&uid=" + name + "&pwd=pw&pd2=pw&sex=1&sn=" + sn, cookies).Text);
            Assert.True(Directory.Exists(SiteFixture.Root + "/site/o/" + userid + "/19"));
            Assert.Equal(DBNull.Value, SiteFixture.Scalar("SELECT original FROM [Users] WHERE userid=" + userid));   // no recoverable password
            Assert.Equal("用户名已经存在，请重新选择！", site.Send(Host, "/login.aspx", "act=requestsignup&uid=" + name + "&pwd=pw&pd2=pw&sex=1&sn=" + sn, cookies).Text);
            string other = NewName() + "e";
            int second = int.Parse(site.Send(Host, Engine, "act=signup&un=" + other + "&pd=pw&p2=pw&gn=0&sn=" + Captcha(cookies), cookies).Text);
            Assert.True(second > userid);
            Assert.Equal(DBNull.Value, SiteFixture.Scalar("SELECT original FROM [Users] WHERE userid=" + second));
        }

        [Fact] // A4, A5
        public void SignInSetsTheCookiesAndTheSignBarAndLogoutClearsThem()
        {
            var cookies = new CookieContainer();
            Assert.Equal("您的帐号或密码错误，请重新输入！", site.Send(Host, "/login.aspx", "act=requestsignin&uid=admin&pwd=wrong", cookies).Text);
            Assert.Equal("1", site.Send(Host, "/login.aspx", "act=requestsignin&uid=admin&pwd=admin", cookies).Text);
            CookieCollection set = cookies.GetCookies(new Uri("http://ly.portal.example/"));
            Assert.Equal("1", set["userid"].Value);
            Assert.Equal("1", set["permission"].Value);
            Assert.Contains("欢迎您，管理员", SignBar(cookies));
            Assert.Contains("登录", site.Send(Host, "/login.aspx", "act=logout", cookies).Text);
            Assert.DoesNotContain("欢迎您", SignBar(cookies));

            string sn = Captcha(cookies);   // a code used to sign in is used up
            Assert.Equal("1", site.Send(Host, Engine, "act=signin&un=admin&pd=admin&sn=" + sn, cookies).Text);
            Assert.Equal("", site.SessionItem(Host, cookies, "sn"));
            Assert.Contains("欢迎您，管理员", SignBar(cookies));
            Assert.Equal("0", site.Send(Host, Engine, "act=logout&url=http://zz.portal.example:8080/a.htm", cookies, null, "http://zz.portal.example:8080/a.htm").Text);
            Assert.DoesNotContain("欢迎您", SignBar(cookies));

            var noAgent = SiteFixture.NewRequest(Host, "/login.aspx"); // a client that sends no User-Agent
            noAgent.UserAgent = null;
            noAgent.Method = "POST";
            noAgent.ContentType = "application/x-www-form-urlencoded";
            using (var s = noAgent.GetRequestStream()) { byte[] body = System.Text.Encoding.UTF8.GetBytes("act=requestsignin&uid=admin&pwd=admin"); s.Write(body, 0, body.Length); }
            Assert.Equal("1", SiteFixture.Read(noAgent).Text);
        }

        [Fact] // A6
        public void ThePasswordCheckMatchesOnlyTheRightPassword()
        {
            Assert.Equal("1", site.Send(Host, Engine, "act=validatepassword&uid=1&pwd=admin").Text);
            Assert.Equal("密码不正确！", site.Send(Host, Engine, "act=validatepassword&uid=1&pwd=nimda").Text);
        }

        [Fact] // A8, A9
        public void QQSignInSignsANewQQUserUpThenTheSameAccountInAgain()
        {
            string account = new Random().Next(100000000, 999999999).ToString();
            int first = 0;
            for (int time = 0; time < 2; time++)
            {
                var cookies = new CookieContainer();
                var start = site.Send(Host, "/OAuth/QZone/Get_Request_Token.aspx", null, cookies);
                Assert.Contains("/oauth/qzoneoauth_authorize?oauth_consumer_key=", start.Headers["Location"]);
                var request = (HttpWebRequest)WebRequest.Create(start.Headers["Location"] + "&account=" + account);
                request.AllowAutoRedirect = false;
                string callback;
                using (var response = (HttpWebResponse)request.GetResponse()) callback = response.Headers["Location"];
                var done = site.Send(Host, callback.Replace("http://" + Host + "/", "/"), null, cookies);
                Assert.Equal(302, done.Status);
                int userid = int.Parse(cookies.GetCookies(new Uri("http://" + Host + "/"))["userid"].Value);
                Assert.True(userid > 1);
                if (time == 0) first = userid; else Assert.Equal(first, userid);
                Assert.True(System.IO.Directory.Exists(SiteFixture.Root + "/site/o/" + userid + "/19"));
                Assert.Contains("欢迎您，QQ用户" + account, SignBar(cookies));
            }
        }
    }
}
