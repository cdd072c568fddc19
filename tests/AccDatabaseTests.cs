using System;
using System.Data;
using System.IO;
using WebUti;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// A web root of its own for the Access tests: the site's dat.sql and bank.sql copied into a temporary folder,
    /// so the .mdb files are built from them at first open and what the tests write never reaches site/.
    /// </summary>
    public class AccessFilesCopy : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "site-tests-access-" + Guid.NewGuid().ToString("N"));
        public string BankMdb { get { return Path.Combine(Root, "Tools/BankQuery/bank.mdb"); } }

        public AccessFilesCopy()
        {
            Directory.CreateDirectory(Path.Combine(Root, "App_Data"));
            Directory.CreateDirectory(Path.Combine(Root, "Tools/BankQuery"));
            File.Copy(Path.Combine(SiteFixture.Root, "site/App_Data/dat.sql"), Path.Combine(Root, "App_Data/dat.sql"));
            File.Copy(Path.Combine(SiteFixture.Root, "site/Tools/BankQuery/bank.sql"), Path.Combine(Root, "Tools/BankQuery/bank.sql"));
            // AccDatabase maps /App_Data/dat.mdb once, with the request current at its first use
            TestRequest.Begin(Root);
            string mapped = MappedPath();
            if (mapped != Path.Combine(Root, "App_Data/dat.mdb"))
                throw new Exception("AccDatabase was first used with another web root: " + mapped);
        }

        // a method of its own: Mono runs AccDatabase's type initializer when it compiles the method that reads the field
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string MappedPath()
        {
            return AccDatabase.ABSOLUTE_MDB_PATH;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }

    /// <summary>WebUti.AccPaging and NorlaVia.Tools.BankQuery.AccPaging on the Access files (dat.mdb, bank.mdb), run in this process.</summary>
    [Collection("site")]
    public class AccDatabaseTests : IClassFixture<AccessFilesCopy>
    {
        readonly AccessFilesCopy files;

        public AccDatabaseTests(AccessFilesCopy files)
        {
            this.files = files;
            TestRequest.Begin(files.Root, "pg=2");
        }

        [Fact]
        public void AccPagingPagesByTheKeyAndBuildsItsBars()
        {
            // Module/Services/Default on page 2 (?pg=2): Column is set on page 1 only
            var paging = new AccPaging { TbName = "Services", Fields = "id,tit", PrimaryKey = "id", Ascending = false, PageSize = 2, PageNumber = 5 };
            DataTable page = paging.GetDataSet().Tables[0];
            Assert.Equal(new[] { 6, 3 }, new[] { paging.RecordCount, paging.PageCount });
            Assert.Equal(new object[] { 4, "出租车调度中心", 3 }, new[] { page.Rows[0][0], page.Rows[0][1], page.Rows[1][0] });
            string bar = paging.GetPagingBar("/services/a1.htm?");
            Assert.Contains("<a href=\"/services/a1.htm?pg=3\" target=\"_self\">下一页</a>", bar);
            Assert.Contains("共[6]条数据，合计[3]页，每页显示[2]条，当前第[2]页", bar);
            TestRequest.Begin(files.Root, "pg=2&wd=搬家"); // without a URL the bar links the request's own
            Assert.Contains("wd=搬家&amp;pg=3\"", paging.GetPagingBar(null));
        }

        [Fact]
        public void AccPagingsReaderPagesInTheColumnOrderAsItsDataSetDoes()
        {
            foreach (int pg in new[] { 1, 2, 9 }) // pg=9: a link from when there were more pages, the last page
            {
                TestRequest.Begin(files.Root, "pg=" + pg);
                var paging = new AccPaging { TbName = "Services", Fields = "id", PrimaryKey = "id", Column = "pri", Ascending = false, PageSize = 2 };
                var ids = new System.Collections.Generic.List<int>();
                using (var reader = paging.GetDataReader()) while (reader.Read()) ids.Add(Convert.ToInt32(reader.GetValue(0)));
                Assert.Equal(pg == 1 ? new[] { 6, 5 } : pg == 2 ? new[] { 4, 3 } : new[] { 1, 2 }, ids);
            }
        }

        [Fact]
        public void BankQueryPagingReadsTheGivenFile()
        {
            // Tools/BankQuery/Default: Server.MapPath("bank.mdb"), 10 a page; ?pg=9, a link from when there were more pages, is the last page 2
            TestRequest.Begin(files.Root, "pg=9");
            var paging = new NorlaVia.Tools.BankQuery.AccPaging(files.BankMdb) { TbName = "Banks", Fields = "netkName,address,tel", PrimaryKey = "id", Where = "cityid=26 AND bankiypeid=1", PageSize = 10, PageNumber = 5 };
            DataTable page = paging.GetDataSet().Tables[0];
            Assert.Equal(12, paging.RecordCount);
            Assert.Equal(new object[] { "工商银行郑州大学路支行", "二七区大学路17号", "0371-67900002" }, page.Rows[0].ItemArray);
            Assert.Equal("工商银行郑州中原路支行", page.Rows[1][0]);
            string bar = paging.GetPagingBar("/Tools/BankQuery/Default.aspx?pov=1&cty=26&bnk=1&dst=0&pg=2");
            Assert.Contains("<a id=\"first\" href=\"/Tools/BankQuery/Default.aspx?pov=1&amp;cty=26&amp;bnk=1&amp;dst=0&amp;pg=1\"", bar);
            Assert.Contains("第2页/共2页", bar);
        }
    }
}
