using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace Site.Tests
{
    /// <summary>Starts the site with ./start.sh once for all tests and sends the requests a browser sends.</summary>
    public class SiteFixture : IDisposable
    {
        public static readonly string Root = FindRoot();

        /// <summary>The site's SQL Server connection string (site/Web.config, index 1) and nginx's port.</summary>
        public static readonly string ConnectionString = System.Xml.Linq.XDocument.Load(Root + "/site/Web.config")
            .Root.Element("connectionStrings").Elements("add").ElementAt(1).Attribute("connectionString").Value;
        public static readonly string Port = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(Root + "/conf/nginx.conf"), @"listen 127\.0\.0\.1:(\d+)").Groups[1].Value;

        public static object Scalar(string sql)
        {
            using (var conn = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                conn.Open();
                return new System.Data.SqlClient.SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public SiteFixture()
        {
            var start = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root, UseShellExecute = false });
            start.WaitForExit();
            if (start.ExitCode != 0) throw new Exception("./start.sh failed");
        }

        public void Dispose()
        {
            Process.Start(new ProcessStartInfo("bash", "start.sh stop") { WorkingDirectory = Root, UseShellExecute = false }).WaitForExit();
        }

        public class Reply
        {
            public int Status;
            public WebHeaderCollection Headers;
            public byte[] Bytes;
            public CookieCollection Cookies;
            public string Text { get { return Encoding.UTF8.GetString(Bytes); } }
        }

        /// <summary>A browser's request for http://{host}:{Port}{path}; nginx on 127.0.0.1 serves as the proxy, so no name lookup is needed.</summary>
        public static HttpWebRequest NewRequest(string host, string path, CookieContainer cookies = null)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://" + host + ":" + Port + path);
            request.Proxy = new WebProxy("http://127.0.0.1:" + Port);
            request.AllowAutoRedirect = false;
            request.UserAgent = "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36";
            request.CookieContainer = cookies ?? new CookieContainer();
            return request;
        }

        /// <summary>The reply to a request, whatever its status.</summary>
        public static Reply Read(HttpWebRequest request)
        {
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                return new Reply { Status = (int)response.StatusCode, Headers = response.Headers, Bytes = ms.ToArray(), Cookies = response.Cookies };
            }
        }

        /// <summary>GET (form == null) or POST a form.</summary>
        public Reply Send(string host, string path, string form = null, CookieContainer cookies = null, string forwardedFor = null, string referer = null)
        {
            var request = NewRequest(host, path, cookies);
            if (referer != null) request.Referer = referer;
            if (forwardedFor != null) { request.Headers["Via"] = "1.1 proxy"; request.Headers["X-Forwarded-For"] = forwardedFor; }
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (var s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            return Read(request);
        }

        /// <summary>POSTs a multipart form with one file (and the page's __VIEWSTATE when given), as a browser's file form does.</summary>
        public Reply SendFile(string host, string path, string field, string fileName, string contentType, byte[] data, CookieContainer cookies = null, string viewState = null)
        {
            var request = NewRequest(host, path, cookies);
            request.Method = "POST";
            string boundary = "----" + Guid.NewGuid().ToString("N");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            var body = new MemoryStream();
            Action<string> write = text => { byte[] b = Encoding.UTF8.GetBytes(text); body.Write(b, 0, b.Length); };
            if (viewState != null)
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"__VIEWSTATE\"\r\n\r\n" + viewState + "\r\n");
            write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + contentType + "\r\n\r\n");
            body.Write(data, 0, data.Length);
            write("\r\n--" + boundary + "--\r\n");
            using (var s = request.GetRequestStream()) body.WriteTo(s);
            return Read(request);
        }

        /// <summary>A visitor's session item as the admin's session list shows it: the visitor's session cookie and the
        /// admin's permission, sent in a container of their own.</summary>
        public string SessionItem(string host, CookieContainer visitor, string key)
        {
            var admin = new CookieContainer();
            admin.Add(new Cookie("ASP.NET_SessionId", visitor.GetCookies(new Uri("http://" + host + "/"))["ASP.NET_SessionId"].Value, "/", host));
            admin.Add(new Cookie("permission", "1", "/", host));
            string list = Send(host, "/_sa/MgmtBasicinfo/Default.aspx?act=sessionlist", null, admin).Text;
            return System.Text.RegularExpressions.Regex.Match(list, "<tr><td>" + key + "</td><td>([^<]*)</td>").Groups[1].Value;
        }

        /// <summary>Signs a new user up (captcha from the session item sn) and in, as the sign-in page does; returns the user's cookies.</summary>
        public CookieContainer SignUp(string prefix, out int userid, out string name)
        {
            var cookies = new CookieContainer();
            name = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
            Send("zz.portal.example", "/Tools/DrawImage/Default.aspx?n=1", null, cookies);
            string sn = SessionItem("zz.portal.example", cookies, "sn");
            userid = int.Parse(Send("zz.portal.example", "/login.aspx", "act=requestsignup&uid=" + name + "&pwd=pw&pd2=pw&sex=1&sn=" + sn, cookies).Text);
            Assert.Equal(userid.ToString(), Send("zz.portal.example", "/login.aspx", "act=requestsignin&uid=" + name + "&pwd=pw", cookies).Text);
            return cookies;
        }
    }

    /// <summary>The request that WebUti's classes read in this process; virtual paths map into physicalRoot.
    /// What the response writes reaches output when it is flushed.</summary>
    public class TestRequest : System.Web.Hosting.SimpleWorkerRequest
    {
        readonly string root;
        TestRequest(string physicalRoot, string query, TextWriter output) : base("/", physicalRoot, "test.aspx", query, output) { root = physicalRoot; }
        public override string MapPath(string virtualPath) { return Path.Combine(root, virtualPath.TrimStart('/')); }

        public static void Begin(string physicalRoot, string query = "", TextWriter output = null)
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", physicalRoot + "/");
            System.Web.HttpContext.Current = new System.Web.HttpContext(new TestRequest(physicalRoot, query, output ?? new StringWriter()));
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
