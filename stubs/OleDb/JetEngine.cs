// 替身 (stand-in): the COM class JRO.JetEngine (Microsoft Jet and Replication Objects), which exists only on
// Windows. Only the member the site calls: CompactDatabase, on the SQLite files that stand in for the .mdb
// (see System.Data.OleDb.OleDbConnection): the source is written compacted to the destination
// (VACUUM INTO). As with Jet, the destination must not exist yet and the source is left as it is.
using System.Data.OleDb;
using System.IO;
using Mono.Data.Sqlite;

namespace JRO
{
    public class JetEngine
    {
        public void CompactDatabase(string sourceConnection, string destConnection)
        {
            string source = JetSql.DataSource(sourceConnection);
            string dest = JetSql.DataSource(destConnection);
            if (!File.Exists(source)) throw new FileNotFoundException("Could not find file '" + source + "'.", source);
            if (File.Exists(dest)) throw new IOException("Database already exists.");
            using (SqliteConnection db = new SqliteConnection("Data Source=" + source))
            {
                db.Open();
                using (SqliteCommand command = db.CreateCommand())
                {
                    command.CommandText = "VACUUM INTO @dest";
                    command.Parameters.Add(new SqliteParameter("@dest", dest));
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
