using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using WebUti;
using Xunit;

namespace Site.Tests
{
    /// <summary>WebUti's SQL Server calls, run in this process against the stand-in that ./start.sh started.</summary>
    [Collection("site")]
    public class SqlDatabaseTests
    {
        public SqlDatabaseTests(SiteFixture site)
        {
            // the test host reads no config file: give SqlDatabase the site's connection string (site/Web.config, index 1)
            typeof(SqlDatabase).GetField("CONNECTIONSTRING").SetValue(null, SiteFixture.ConnectionString);
            // the request these classes read (?pg=2); /xml/ holds this test's procedure description
            TestRequest.Begin(SiteFixture.Root + "/tests", "pg=2");
            SqlDatabase.ExecuteNonQuery("CREATE PROCEDURE [sp_Test_City] @spell varchar(20), @identity int OUTPUT AS BEGIN"
                + " SELECT @identity = cityid FROM [Area_City] WHERE spell=@spell;"
                + " SELECT cityname FROM [Area_City] WHERE spell=@spell; SELECT COUNT(*) FROM [Area_Province]; RETURN 0; END");
        }


        [Fact]
        public void TextQueriesReturnSeveralTablesWithSqlServerTypes()
        {
            DataTableCollection tables = SqlDatabase.GetDataTables("SELECT cityid,cityname,state FROM [Area_City] WHERE spell='zz';SELECT signupdate,qq_openid FROM [Users] WHERE userid=1");
            Assert.Equal(2, tables.Count);
            Assert.Equal(26, (int)tables[0].Rows[0][0]);
            Assert.Equal("郑州", tables[0].Rows[0][1]);
            Assert.IsType<byte>(tables[0].Rows[0][2]);
            Assert.IsType<DateTime>(tables[1].Rows[0][0]);
            Assert.Equal(DBNull.Value, tables[1].Rows[0][1]);
            Assert.True((int)SqlDatabase.ExecuteScalar("SELECT COUNT(*) FROM [Area_City] WHERE provinceid=16") >= 3);
            Assert.Equal("洛阳", SqlDatabase.SingleRow("SELECT TOP 1 cityname FROM [Area_City] WHERE spell='ly'")[0]);
            Assert.Null(SqlDatabase.SingleRow("SELECT cityname FROM [Area_City] WHERE spell='none'"));
            object[,] fields = SqlDatabase.GetColumnFields("SELECT * FROM [Area_City] WHERE cityid=26");
            Assert.Equal("spell", fields[0, 3]);
            Assert.Equal("zz", fields[1, 3]);
        }

        [Fact]
        public void NonQueryReturnsTheProcedureResultAndRowCountTheRowsChanged()
        {
            Assert.Equal(0, SqlDatabase.ExecuteNonQuery("UPDATE [Area_City] SET pri=pri WHERE provinceid=16"));
            Assert.Equal(3, SqlDatabase.ExecuteNonQueryReturnRowCount("UPDATE [Area_City] SET pri=pri WHERE provinceid=16 AND cityid<29"));
        }

        [Fact]
        public void ASqlErrorReachesTheCallerAsSqlException()
        {
            Assert.Throws<SqlException>(() => SqlDatabase.GetDataSet("SELECT x FROM [NoSuchTable]"));
        }

        [Fact]
        public void ProceduresTakeParametersAndGiveOutputValues()
        {
            var names = new[] { "spell" };
            var sizes = new[] { 20 };
            var types = new[] { SqlDbType.VarChar };
            Assert.Equal(27, SqlDatabase.UpdateReturnInteger("sp_Test_City", "identity", names, new object[] { "ly" }, sizes, types));
            DataSet ds = SqlDatabase.UpdateReturnDataSet("sp_Test_City", names, new object[] { "zz" }, sizes, types);
            Assert.Equal("郑州", ds.Tables[0].Rows[0][0]);
            Assert.Equal(2, ds.Tables.Count);
            Assert.True(SqlDatabase.IsExists("sp_Test_City", names, new object[] { "kf" }, sizes, types));
            Assert.Equal("开封", SqlDatabase.GetDataRow("sp_Test_City", names, new object[] { "kf" }, sizes, types)[0]);
            string[] columns, typeNames;
            SqlDatabase.ColumnPropertiy("SELECT TOP 1 * FROM [Area_City]", out columns, out typeNames);
            Assert.Equal("cityid", columns[1]);
            Assert.Equal("tinyint", typeNames[7]);
        }

        [Fact]
        public void XmlDescribedProceduresRunWithTheGivenValues()
        {
            Assert.Equal(28, SqlDatabase.ExecuteStoreProcedureReturnInteger("identity", "/xml/sp_Test_City.xml", new object[] { "kf" }));
            Assert.Equal("北京", SqlDatabase.ExecuteStoreProcedureReturnDataSet("/xml/sp_Test_City.xml", new object[] { "bj" }).Tables[0].Rows[0][0]);
        }

        [Fact]
        public void SqlPagingReadsThePageAndBuildsItsBar()
        {
            var paging = new SqlPaging { TbName = "[Area_City]", Fields = "cityid,cityname", PrimaryKey = "cityid", PageSize = 2, Ascending = true };
            DataSet ds = paging.GetDataSet();
            Assert.Equal(4, paging.RecordCount);
            Assert.Equal(new object[] { 27, 28 }, new[] { ds.Tables[0].Rows[0][0], ds.Tables[0].Rows[1][0] });
            Assert.Contains("pg=1", paging.GetPagingBar("/list.aspx?"));
        }

        [Fact]
        public void SqlPaginationPagesThroughSpPagination()
        {
            var paging = new SQLPagination { TbName = "[Area_City]", Fields = "cityid,cityname", Column = "cityid", PageSize = 3, Ascending = false };
            DataRowCollection rows = paging.GetDataRows();
            Assert.Equal(4, paging.RecordCount);
            Assert.Single(rows);
            Assert.Equal(1, rows[0][0]);
        }
    }
}
