using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Site.Tests
{
    /// <summary>The admin pages of 002_NorlaVia: menus, start frame, categories, rotator, procedure generator, logs.</summary>
    [Collection("site")]
    public class NorlaViaAdminTests
    {
        const string Host = "zz.portal.example";
        static readonly string Site = SiteFixture.Root + "/site";
        readonly SiteFixture site;
        public NorlaViaAdminTests(SiteFixture site) { this.site = site; }

        static CookieContainer Admin(string permission = "1")
        {
            var cookies = new CookieContainer();
            cookies.Add(new Cookie("userid", "1", "/", Host));
            cookies.Add(new Cookie("permission", permission, "/", Host));
            return cookies;
        }

        string Get(string path) { return site.Send(Host, path, null, Admin()).Text; }
        string Post(string path, string form) { return site.Send(Host, path, form, Admin()).Text; }

        /// <summary>Runs the body, then puts the files back as they were (the pages rewrite them).</summary>
        static void Restoring(Action body, params string[] files)
        {
            var saved = files.ToDictionary(f => f, f => File.Exists(Site + f) ? File.ReadAllBytes(Site + f) : null);
            try { body(); }
            finally
            {
                foreach (var f in saved)
                    if (f.Value != null) File.WriteAllBytes(Site + f.Key, f.Value); else File.Delete(Site + f.Key);
            }
        }

        static string Read(string file) { return File.ReadAllText(Site + file); }

        [Fact] // M7
        public void EachAdminMenuEditChangesTheXmlAndItsScript()
        {
            const string page = "/_sa/mgmt/menu/SaConfig.aspx";
            Restoring(() =>
            {
                string insert = Post(page, "act=CLS_INSERT&clsid=0&text=测试菜单");
                string aid = insert.Split('卍')[1];
                Assert.Equal("CLS_INSERT卍" + aid + "卍测试菜单", insert);
                Assert.Contains("<aid>" + aid + "</aid>", Read("/App_Data/mgmt/_saClsMgmtMenu.xml"));
                Assert.Contains("'测试菜单'", Read("/_sa/mgmt/js/sa_a.js"));

                string sub = Post(page, "act=SUB_INSERT&clsid=" + aid + "&subid=0&text=测试项&link=/test.aspx");
                string bid = sub.Split('卍')[1];
                Assert.Equal("SUB_INSERT卍" + bid + "卍测试项", sub);   // one reply, with the new id
                Assert.Equal("SUB_UPDATE卍" + bid + "卍测试项二", Post(page, "act=SUB_UPDATE&clsid=" + aid + "&subid=" + bid + "&text=测试项二&link=/test2.aspx"));
                Assert.Contains("'/test2.aspx'", Read("/_sa/mgmt/js/sa_b.js"));
                string list = Get(page + "?aid=" + aid);
                Assert.Contains("测试项二", list);
                Assert.Contains("function sub_d(", list);   // the rows' delete call

                Assert.Equal("SUB_DELETE卍" + aid + "卍x卍" + bid, Post(page, "act=SUB_DELETE&clsid=" + aid + "&subid=" + bid + "&text=x&link=x"));
                Assert.DoesNotContain("/test2.aspx", Read("/App_Data/mgmt/_saSubMgmtMenu.xml") + Read("/_sa/mgmt/js/sa_b.js"));
                Post(page, "act=CLS_DELETE&clsid=" + aid + "&text=x");
                Assert.DoesNotContain("测试菜单", Read("/App_Data/mgmt/_saClsMgmtMenu.xml") + Read("/_sa/mgmt/js/sa_a.js"));
            }, "/App_Data/mgmt/_saClsMgmtMenu.xml", "/App_Data/mgmt/_saSubMgmtMenu.xml", "/_sa/mgmt/js/sa_a.js", "/_sa/mgmt/js/sa_b.js");
        }

        [Fact] // M8
        public void TheUserCentreMenuHasItsOwnXmlAndScripts()
        {
            const string page = "/_sa/mgmt/menu/SuConfig.aspx";
            Restoring(() =>
            {
                string aid = Post(page, "act=CLS_INSERT&clsid=0&text=测试中心").Split('卍')[1];
                Assert.Contains("测试中心", Read("/App_Data/mgmt/_suClsMgmtMenu.xml") + Read("/_sa/mgmt/js/su_a.js"));
                Assert.DoesNotContain("测试中心", Read("/App_Data/mgmt/_saClsMgmtMenu.xml") + Read("/_sa/mgmt/js/sa_a.js"));
                Post(page, "act=SUB_INSERT&clsid=" + aid + "&subid=0&text=测试中心项&link=/su.aspx");
                Assert.Contains("'/su.aspx'", Read("/_sa/mgmt/js/su_b.js"));
                Assert.Contains("测试中心项", Get(page + "?aid=" + aid));
            }, "/App_Data/mgmt/_suClsMgmtMenu.xml", "/App_Data/mgmt/_suSubMgmtMenu.xml", "/_sa/mgmt/js/su_a.js", "/_sa/mgmt/js/su_b.js");
        }

        [Fact] // M9
        public void TheStartFrameShowsTheHostAndSiteName()
        {
            string page = Get("/_sa/mgmt/MainFrame.aspx");
            Assert.Contains("zz.portal.example<br />", page);
            Assert.Contains("分类信息网 WEB 管理系统", page);
        }

        [Fact] // M22
        public void TopLevelCategoriesAreListedWithTheirSubCategoryCount()
        {
            Assert.Matches("<table[^>]*><tr><th>.*<td><a href=\"TransList.aspx\\?aid=1\">房产 \\(6\\)</a></td><td>realty</td>.*</table>", Get("/_sa/Categories/Category_A.aspx"));
            Assert.Equal("/_sa/MgmtTrans/Default.aspx?aid=1", new Uri(site.Send(Host, "/_sa/Categories/TransList.aspx?aid=1", null, Admin()).Headers["Location"]).PathAndQuery);
        }

        [Fact] // M23
        public void TheSubCategoriesOfOneCategoryAreListed()
        {
            string page = Get("/_sa/Categories/Category_B.aspx?aid=1&trans=0");
            Assert.Matches("<table[^>]*><tr><th>.*<a href=\"Category_C.aspx\\?aid=1&bid=5&trans=0\">住宅 \\(3\\)</a>.*</table>", page);
            Assert.Equal("/_sa/MgmtCategories/Categories_C.aspx?aid=1&bid=5&trans=0", new Uri(site.Send(Host, "/_sa/Categories/Category_C.aspx?aid=1&bid=5&trans=0", null, Admin()).Headers["Location"]).PathAndQuery);
            Assert.DoesNotContain("招聘", page);
        }

        [Fact] // M32
        public void ARotatorPictureIsListedAndDeletedFromTheXml()
        {
            const string xml = "/xml/viewerData.xml";
            Restoring(() =>
            {
                File.WriteAllText(Site + xml, Read(xml).Replace("</viewer>",
                    "<item id=\"914\" title=\"测试图片\" src=\"/ig/t.jpg\" smallsrc=\"/ig/ts.jpg\" link=\"/\" /></viewer>"));
                Assert.Contains("<td>测试图片</td><td><a href=\"/ig/t.jpg\"", Get("/_sa/XmlRotator/Default.aspx"));
                Assert.Contains("删除成功", Get("/_sa/XmlRotator/Default.aspx?removexml=1&id=914"));
                Assert.DoesNotContain("id=\"914\"", Read(xml));
                Assert.Contains("id=\"1\"", Read(xml));
            }, xml);
        }

        static readonly string ConnectionString = System.Xml.Linq.XDocument.Load(Site + "/Web.config")
            .Root.Element("connectionStrings").Elements("add").ElementAt(1).Attribute("connectionString").Value;

        static object Sql(string sql)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                return new SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        [Fact] // M33
        public void TheGeneratorWritesTheSaveMapTheWizardReads()
        {
            string form = Get("/_sa/CreateStoreProcedure/Default.aspx");   // the page's own form posts the fields the code reads
            Assert.Contains("<option>Realty</option><option>Realty_Images</option>", form);
            foreach (string field in new[] { "select name=\"tableName\"", "name=\"spTargetUrl\"", "name=\"storeProcedureSqlURL\"", "name=\"storeProcedureTxtURL\"", "type=\"submit\"" })
                Assert.Contains(field, form.Substring(0, form.IndexOf("</form>")));
            object id = Sql("INSERT INTO [Realty] (userid,cityid,districtid,trans,bid,cid,title,agent) VALUES (1,26,0,1,5,0,N'生成器测试',0); SELECT SCOPE_IDENTITY();");
            Restoring(() =>
            {
                string reply = Post("/_sa/CreateStoreProcedure/Default.aspx", "tableName=realty&spTargetUrl=/wizard/realty/"
                    + "&storeProcedureSqlURL=/_sa/CreateStoreProcedure/tpls/storeProcedure.sql&storeProcedureTxtURL=/_sa/CreateStoreProcedure/tpls/storeProcedure.txt");
                Assert.Contains("/wizard/realty/xml/sp_realty.xml", reply);
                // the file the wizard loads as "xml/sp_" + table + ".xml" from /wizard/realty/
                var root = System.Xml.Linq.XDocument.Load(Site + "/wizard/realty/xml/sp_realty.xml").Root;
                Assert.Equal("sp_realty", root.Attributes().First().Value);
                var nodes = root.Elements("node").ToDictionary(n => n.Element("columnName").Value, n => n.Element("sqlDbType").Value + " " + n.Element("size").Value);
                Assert.Equal("nvarchar 50", nodes["title"]);
                Assert.Equal("varchar 20", nodes["price"]);
                Assert.Equal("ntext 320000", nodes["content"]);
                Assert.Equal("tinyint 1", nodes["trans"]);
                Assert.Equal("datetime 8", nodes["pubdate"]);
                string sql = Read("/wizard/realty/sql/sp_realty.sql");
                Assert.Contains("@address nvarchar (100), --地址", sql);   // the column's MS_Description
                Assert.Contains("@content ntext , --", sql);   // a text column gets no length of the column before it
                Assert.Contains("INSERT INTO [realty]", sql);

                // the files go inside /wizard/ only, the templates come from the page's tpls folder only
                const string refused = "生成目录须在 /wizard/ 之内，模板须在 /_sa/CreateStoreProcedure/tpls/ 之内";
                Assert.Equal(refused, Post("/_sa/CreateStoreProcedure/Default.aspx", "tableName=realty&spTargetUrl=/"
                    + "&storeProcedureSqlURL=/_sa/CreateStoreProcedure/tpls/storeProcedure.sql&storeProcedureTxtURL=/_sa/CreateStoreProcedure/tpls/storeProcedure.txt"));
                Assert.False(File.Exists(Site + "/xml/sp_realty.xml"));
                Assert.Equal(refused, Post("/_sa/CreateStoreProcedure/Default.aspx", "tableName=realty&spTargetUrl=/wizard/realty/"
                    + "&storeProcedureSqlURL=/_sa/CreateStoreProcedure/tpls/storeProcedure.sql&storeProcedureTxtURL=/Web.config"));
            }, "/wizard/realty/xml/sp_realty.xml", "/wizard/realty/sql/sp_realty.sql");
            Sql("DELETE FROM [Realty] WHERE id=" + id);
        }

        [Fact] // M34
        public void TheGeneratorPreviewsAFieldForEachColumnOfATableWithItsDescription()
        {
            object id = Sql("INSERT INTO [Realty] (userid,cityid,districtid,trans,bid,cid,title,agent) VALUES (1,26,0,1,5,0,N'预览测试',0); SELECT SCOPE_IDENTITY();");
            string page = Get("/_sa/CreateStoreProcedure/Default.aspx?tableName=Realty");
            Sql("DELETE FROM [Realty] WHERE id=" + id);
            Assert.Equal(23, System.Text.RegularExpressions.Regex.Matches(page, "<dl><dt>").Count);
            Assert.Contains("<dl><dt>标题：</dt>", page);
        }

        [Fact] // M35
        public void TheLogFolderIsBrowsed()
        {
            string page = Get("/_sa/MgmtLogFiles/Default.aspx?act=subdirectory");
            Assert.Contains("<a href=\"?act=subdirectory\" class=\"r\">W3SVC1</a>", page);
            Assert.Contains("<a href=\"?act=logdetails&url=%2fLogFiles%2fW3SVC1/ex110501.log\" class=\"sf\">ex110501.log</a>", page);
        }

        [Fact] // M36
        public void ALogIsShownWithItsUrlsIpsAndStatusesMarkedUp()
        {
            string page = Get("/_sa/MgmtLogFiles/Default.aspx?act=logdetails&url=%2fLogFiles%2fW3SVC1/ex110501.log");
            Assert.Contains("<a href=\"http://zz.portal.example/\" target=\"_blank\">http://zz.portal.example/</a>", page);
            Assert.Contains("<a href=\"\" onclick=\"ipv(this);\">123.118.2.3</a>", page);
            Assert.Contains("<b class=\"404\">404</b> 0 2\r<br />", page);   // an IIS log ends its lines in CRLF
            Assert.False(File.Exists(Site + "/LogFiles/tmp.log.txt"));

            // a visitor's query with markup is shown as text; only files inside /LogFiles are shown
            Restoring(() =>
            {
                File.WriteAllText(Site + "/LogFiles/W3SVC1/ex110502.log", "2011-05-02 00:00:01 W3SVC1 192.168.0.2 GET /realty/a1.htm wd=<b>新房</b> 80 - 1.193.2.3 Mozilla/4.0 - 200 0 0\r\n");
                Assert.Contains(" wd=&lt;b&gt;新房&lt;/b&gt; 80 ", Get("/_sa/MgmtLogFiles/Default.aspx?act=logdetails&url=%2fLogFiles%2fW3SVC1/ex110502.log"));
            }, "/LogFiles/W3SVC1/ex110502.log");
            Assert.Equal("只能查看 /LogFiles 之内的日志文件", Get("/_sa/MgmtLogFiles/Default.aspx?act=logdetails&url=/Web.config"));
        }

        [Fact] // guard of M7-M9, M22, M23, M32, M35, M36
        public void OnlyPermissionOneOrTwoOpensTheAdminPages()
        {
            var none = site.Send(Host, "/_sa/mgmt/MainFrame.aspx");
            Assert.Equal(302, none.Status);
            Assert.Contains("/signin.html?done=", none.Headers["Location"]);
            Assert.Equal(302, site.Send(Host, "/_sa/MgmtLogFiles/Default.aspx", null, Admin("3")).Status);
            Assert.Equal(200, site.Send(Host, "/_sa/MgmtLogFiles/Default.aspx", null, Admin("2")).Status);
        }
    }
}
