extern alias site;
using System;
using System.Data;
using System.IO;
using WebUti;
using Xunit;
using OleDbType = site::System.Data.OleDb.OleDbType;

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

    /// <summary>WebUti.AccDatabase, WebUti.AccPaging and NorlaVia.Tools.BankQuery.AccPaging on the Access files
    /// (dat.mdb, bank.mdb), run in this process.</summary>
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
        public void ReadsGiveJetTypesAndValues()
        {
            DataTable a = AccDatabase.GetDataSet("SELECT aid,tit,pri,state FROM [A] ORDER BY pri DESC,aid").Tables[0];
            Assert.Equal(3, a.Rows.Count);
            Assert.Equal(new object[] { 1, "生活服务", (byte)9, (byte)1 }, a.Rows[0].ItemArray);

            // Module/Services/Details: the names that occur twice come with their table (or alias), as Jet names them
            DataTable s = AccDatabase.GetDataSet("SELECT [A].tit,[B].tit,[C].tit,[S].* FROM ((([services] AS [S] INNER JOIN [A] ON [S].aid=[A].aid) LEFT JOIN [B] ON [B].bid=[S].bid) LEFT JOIN [C] ON [C].cid=[S].cid) WHERE [S].id=3").Tables[0];
            DataRow dr = s.Rows[0];
            Assert.Equal(new[] { "A.tit", "B.tit", "C.tit", "id", "aid" }, new[] { s.Columns[0].ColumnName, s.Columns[1].ColumnName, s.Columns[2].ColumnName, s.Columns[3].ColumnName, s.Columns[4].ColumnName });
            Assert.Equal(new object[] { "生活服务", "搬家公司", DBNull.Value, 1, 2, 0, "蚂蚁搬家", "电话：0371-60000003" },
                new[] { dr[0], dr[1], dr[2], dr[4], dr[5], dr[6], dr[8], dr[16] });
            Assert.Equal("S.tit", s.Columns[8].ColumnName);
            Assert.Equal(new DateTime(2026, 1, 7, 9, 0, 0), dr["pubdate"]);
            Assert.Equal(true, dr["fontBold"]);

            DataTable b = AccDatabase.GetDataSet("SELECT bid,tit FROM [B] WHERE aid=? AND state=? ORDER BY bid", new[] { "aid", "state" },
                new[] { 4, 1 }, new[] { OleDbType.Integer, OleDbType.TinyInt }, new object[] { 1, (byte)1 }).Tables[0];
            Assert.Equal(new object[] { 1, 2 }, new[] { b.Rows[0][0], b.Rows[1][0] });

            // a name Jet does not know is a parameter, filled here by the query text GetDataSet binds first
            string nav = "SELECT aid,tit,pri,imageShowMode,displayNumber,slideEffect FROM [Partners_Category] WHERE aid=2";
            DataRow category = AccDatabase.GetDataSet(nav).Tables[0].Rows[0];
            Assert.Equal(new object[] { 2, "合作伙伴", (byte)8, true, (byte)10, nav }, category.ItemArray);

            Assert.Equal(6, AccDatabase.GetRecordCount("SELECT COUNT(*) FROM [Services] WHERE cityid=26"));
            Assert.True(AccDatabase.Exists("SELECT aid FROM [A] WHERE aid=2"));
            Assert.False(AccDatabase.Exists("SELECT aid FROM [A] WHERE aid=99"));

            object[,] fields = AccDatabase.GetColumnFields("SELECT * FROM [SASubMgmtMenus] WHERE bid=12");
            Assert.Equal(new object[] { "aid", "bid", "tit", "url", "pri" }, new[] { fields[0, 0], fields[0, 1], fields[0, 2], fields[0, 3], fields[0, 4] });
            Assert.Equal(new object[] { 4, 12, "服务分类", "/_sa/MgmtAccessData/A.aspx", (byte)9 }, new[] { fields[1, 0], fields[1, 1], fields[1, 2], fields[1, 3], fields[1, 4] });
            fields = AccDatabase.GetColumnFields("SELECT COUNT(*) FROM [SUClsMgmtMenus]");
            Assert.Equal(new object[] { "Expr1000", 2 }, new[] { fields[0, 0], fields[1, 0] });

            var reader = AccDatabase.GetDataReader("SELECT TOP 2 id,tit,pubdate FROM [Services] ORDER BY id DESC");
            Assert.True(reader.Read());
            Assert.Equal(new object[] { 6, "市中心医院急诊", new DateTime(2026, 1, 10, 9, 0, 0) }, new[] { reader.GetValue(0), reader.GetValue(1), reader.GetValue(2) });
            Assert.True(reader.Read());
            Assert.Equal(5, reader.GetValue(0));
            Assert.False(reader.Read());
            reader.Close();

            Assert.Equal(new object[] { "洁家保洁服务部", 0, (byte)5 }, AccDatabase.SingleRow("SELECT tit,hits,pri FROM [Services] WHERE id=1"));
            Assert.Null(AccDatabase.SingleRow("SELECT tit FROM [Services] WHERE id=99"));
            Assert.Equal("", AccDatabase.ExecuteScalar("SELECT src FROM [Services] WHERE id=1"));
            Assert.Null(AccDatabase.ExecuteScalar("SELECT src FROM [Services] WHERE id=99"));
        }

        [Fact]
        public void EveryCallCountsInAccQueryAnalyzer()
        {
            byte before = AccDatabase.AccQueryAnalyzer;
            AccDatabase.Exists("SELECT aid FROM [A]");
            AccDatabase.ExecuteScalar("SELECT tit FROM [A] WHERE aid=1");
            AccDatabase.GetRecordCount("SELECT COUNT(*) FROM [Banks]", files.BankMdb);
            Assert.Equal((byte)(before + 3), AccDatabase.AccQueryAnalyzer);
        }

        [Fact]
        public void WritesInsertUpdateAndDeleteTheirOwnRows()
        {
            // SAClsMgmtMenuBaseClass.Cls_Update / Sub_Update: InsertAndUpdate(query, id, ...); the update also gets the surplus @id
            string[] names = { "tit", "pri" };
            int[] sizes = { 20, 1 };
            OleDbType[] types = { OleDbType.VarChar, OleDbType.TinyInt };
            int aid = AccDatabase.InsertAndUpdate("INSERT INTO [SAClsMgmtMenus] (tit,pri) VALUES (?,?)", 0, names, sizes, types, new object[] { "测试菜单", (byte)3 });
            Assert.True(aid > 5);
            Assert.Equal(aid, AccDatabase.InsertAndUpdate("UPDATE [SAClsMgmtMenus] SET tit=?,pri=? WHERE aid=" + aid, aid, names, sizes, types, new object[] { "改过的菜单", (byte)4 }));
            Assert.Equal(new object[] { "改过的菜单", (byte)4 }, AccDatabase.SingleRow("SELECT tit,pri FROM [SAClsMgmtMenus] WHERE aid=" + aid));
            int bid = AccDatabase.InsertAndUpdate("INSERT INTO [SASubMgmtMenus] (aid,tit,url,pri) VALUES (?,?,?,?)", 0,
                new[] { "aid", "tit", "url", "pri" }, new[] { 4, 20, 200, 1 }, new[] { OleDbType.Integer, OleDbType.VarChar, OleDbType.VarChar, OleDbType.TinyInt },
                new object[] { aid.ToString(), "子菜单", "/_sa/x.aspx", (byte)1 });
            Assert.Equal(aid, AccDatabase.ExecuteScalar("SELECT aid FROM [SASubMgmtMenus] WHERE bid=" + bid));

            // JALMENIA/MgmtAccessData/Post: InsertAndUpdate(query, identityName, identityValue, ...) with Yes/No and Memo
            string[] columns = { "cityid", "aid", "bid", "cid", "tit", "url", "src", "pri", "state", "alphabet", "foreColor", "backColor", "fontBold", "cssText", "summary", "content" };
            int[] lengths = { 4, 4, 4, 4, 50, 255, 1000, 1, 1, 1, 20, 20, 1, 255, 255, 10 };
            OleDbType[] dbTypes = { OleDbType.Integer, OleDbType.Integer, OleDbType.Integer, OleDbType.Integer, OleDbType.VarChar, OleDbType.VarChar, OleDbType.VarChar,
                OleDbType.TinyInt, OleDbType.TinyInt, OleDbType.VarChar, OleDbType.VarChar, OleDbType.VarChar, OleDbType.Boolean, OleDbType.VarChar, OleDbType.VarChar, OleDbType.VarChar };
            object[] values = { 26, 1, 1, 1, "测试条目", "", "", (byte)2, (byte)1, "C", "", "", true, "", "电话：1", "<p>内容</p>" };
            int id = AccDatabase.InsertAndUpdate("INSERT INTO [Services] (cityid,aid,bid,cid,tit,url,src,pri,state,alphabet,foreColor,backColor,fontBold,cssText,summary,content) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)",
                "id", 0, columns, lengths, dbTypes, values);
            Assert.True(id > 6);
            values[4] = "改过的条目";
            values[12] = false;
            Assert.Equal(id, AccDatabase.InsertAndUpdate("UPDATE [Services] SET cityid=?,aid=?,bid=?,cid=?,tit=?,url=?,src=?,pri=?,state=?,pubdate=Now(),alphabet=?,foreColor=?,backColor=?,fontBold=?,cssText=?,summary=?,content=? WHERE id=" + id,
                "id", id, columns, lengths, dbTypes, values));
            object[] row = AccDatabase.SingleRow("SELECT tit,fontBold,hits,pubdate,content FROM [Services] WHERE id=" + id);
            Assert.Equal(new object[] { "改过的条目", false, 0, "<p>内容</p>" }, new[] { row[0], row[1], row[2], row[4] });
            Assert.InRange((DateTime)row[3], DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            // Module/Services/Details counts a hit; A.cs deletes with Jet's DELETE * FROM
            Assert.Equal(1, AccDatabase.ExecuteNonQueryReturnRowCount("UPDATE [Services] SET hits=hits+1 WHERE id=" + id));
            Assert.Equal(1, AccDatabase.ExecuteScalar("SELECT hits FROM [Services] WHERE id=" + id));
            AccDatabase.ExecuteNonQuery("DELETE * FROM [Services] WHERE id=" + id);
            AccDatabase.ExecuteNonQuery("DELETE * FROM [SAClsMgmtMenus] WHERE aid=" + aid);
            Assert.Equal(1, AccDatabase.ExecuteNonQueryReturnRowCount("DELETE * FROM [SASubMgmtMenus] WHERE aid=" + aid));
            Assert.False(AccDatabase.Exists("SELECT id FROM [Services] WHERE id=" + id));
            Assert.Equal(6, AccDatabase.GetRecordCount("SELECT COUNT(*) FROM [Services]"));
            Assert.Equal(5, AccDatabase.GetRecordCount("SELECT COUNT(*) FROM [SAClsMgmtMenus]"));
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

            var readerPaging = new AccPaging { TbName = "Services", Fields = "id,tit", PrimaryKey = "id", PageSize = 2 };
            var reader = readerPaging.GetDataReader();
            Assert.True(reader.Read());
            Assert.Equal(4, reader.GetValue(0));
            reader.Close();

            // _SA/MgmtPartners/Default on page 1: the last column counts the category's links
            TestRequest.Begin(files.Root);
            var categories = new AccPaging { TbName = "Partners_Category", PrimaryKey = "aid", Column = "pri DESC,aid DESC", PageSize = 1,
                Fields = "aid,tit,pri,imageShowMode,displayNumber,isRunSlideEffect,slideEffectScript,(select count(*) from [Partners_DataList] where [Partners_DataList].aid=[Partners_Category].aid)" };
            DataRow category = categories.GetDataSet().Tables[0].Rows[0];
            Assert.Equal(new object[] { 1, "友情链接", (byte)9, false, (byte)20, false, "", 2 }, category.ItemArray);

            // _SA/MgmtPartners/DataList on page 2, and the bar it writes to the response (ShowPagingBar)
            var output = new StringWriter();
            TestRequest.Begin(files.Root, "pg=2", output);
            var links = new AccPaging { TbName = "Partners_DataList", Fields = "pri,aid,id,tit", Where = "aid=1", Column = "pri DESC,id DESC", PageSize = 1 };
            DataRow link = links.GetDataSet().Tables[0].Rows[0];
            Assert.Equal(new object[] { (byte)8, 1, 1, "郑州生活网" }, link.ItemArray);
            links.ShowPagingBar(null);
            System.Web.HttpContext.Current.Response.Flush();
            Assert.Contains("<div id=\"pagingStrip\">&nbsp;<a href=\"?pg=1\" target=\"_self\">上一页</a>&nbsp;&nbsp;<a href=\"?pg=1\" target=\"_self\">[1]</a>&nbsp;&nbsp;2&nbsp;</div>", output.ToString());
        }

        [Fact]
        public void BankQueryPagingReadsTheGivenFile()
        {
            // Tools/BankQuery/Default: Server.MapPath("bank.mdb"), 10 a page, page 2 (?pg=2)
            var paging = new NorlaVia.Tools.BankQuery.AccPaging(files.BankMdb) { TbName = "Banks", Fields = "netkName,address,tel", PrimaryKey = "id", Where = "cityid=26 AND bankiypeid=1", PageSize = 10, PageNumber = 5 };
            DataTable page = paging.GetDataSet().Tables[0];
            Assert.Equal(12, paging.RecordCount);
            Assert.Equal(new object[] { "工商银行郑州大学路支行", "二七区大学路17号", "0371-67900002" }, page.Rows[0].ItemArray);
            Assert.Equal("工商银行郑州中原路支行", page.Rows[1][0]);
            string bar = paging.GetPagingBar("/Tools/BankQuery/Default.aspx?pov=1&cty=26&bnk=1&dst=0&pg=2");
            Assert.Contains("<a id=\"first\" href=\"/Tools/BankQuery/Default.aspx?pov=1&amp;cty=26&amp;bnk=1&amp;dst=0&amp;pg=1\"", bar);
            Assert.Contains("第2页/共2页", bar);

            Assert.Equal(3, AccDatabase.GetRecordCount("SELECT COUNT(*) FROM Banks WHERE cityid=26 AND districtid=4 AND bankiypeid=1", files.BankMdb));
            DataTable beijing = AccDatabase.GetDataSet("SELECT id,netkName,tel FROM Banks WHERE cityid=1 ORDER BY id", files.BankMdb).Tables[0];
            Assert.Equal(new object[] { 17, "工商银行北京西单支行", "" }, beijing.Rows[0].ItemArray);
        }
    }
}
