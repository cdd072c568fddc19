// 替身 (stand-in) for SQL Server (SQL Server can't be had here): listens on 127.0.0.1, speaks TDS 7.4 to
// Mono's System.Data.SqlClient (Tds.cs) and runs the T-SQL it receives on SQLite (TSql.cs).
// Usage: SqlServer <port> <sqlite file> <schema .sql>. The SQLite file is built from the schema when it
// is missing or older than the schema.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;
using SqlServerStandIn;

Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
int port = int.Parse(args[0]);
string dbFile = Path.GetFullPath(args[1]);
string schema = Path.GetFullPath(args[2]);
string connectionString = "Data Source=" + dbFile + ";Default Timeout=30";
var procStore = Engine.NewProcStore();

bool build = !File.Exists(dbFile) || File.GetLastWriteTimeUtc(schema) > File.GetLastWriteTimeUtc(dbFile);
if (build)
    foreach (var file in new[] { dbFile, dbFile + "-wal", dbFile + "-shm" }) File.Delete(file);
using (var db = new SqliteConnection(connectionString))
{
    db.Open();
    var engine = new Engine(db, procStore);
    if (build)
        using (var wal = db.CreateCommand()) { wal.CommandText = "PRAGMA journal_mode=WAL"; wal.ExecuteNonQuery(); }
    engine.LoadProcedures();   // the procedures stored in the file (none in a new one)
    if (build) engine.RunBatch(File.ReadAllText(schema), new(StringComparer.OrdinalIgnoreCase), new NullSink());
}

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + port + ", database " + dbFile);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() =>
    {
        try
        {
            using (client)
            using (var db = new SqliteConnection(connectionString))
            {
                db.Open();
                new TdsConnection(client.GetStream(), new Engine(db, procStore)).Run();
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }) { IsBackground = true }.Start();
}

class NullSink : IResultSink
{
    public void Result(ResultSet rs) { }
    public void Done(long? rowCount, int command) { }
}
