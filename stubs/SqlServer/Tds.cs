// 替身 (stand-in) for SQL Server, part 1: the TDS 7.4 protocol, as much of it as Mono's System.Data.SqlClient
// speaks: PRELOGIN (no encryption), LOGIN7, SQL batches, RPC calls (by name, and sp_executesql by id 10),
// and attention. Replies carry COLMETADATA/ROW, DONE*, RETURNSTATUS,
// RETURNVALUE and ERROR tokens. The T-SQL itself runs in TSql.cs.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>One column of a result set, with the SQL Server type that goes back to the client.</summary>
public class Column
{
    public string Name;
    public string Type;      // int tinyint smallint bigint bit datetime money decimal float varchar nvarchar ntext varbinary
    public byte Precision = 18, Scale;
}

public class ResultSet
{
    public List<Column> Columns = new();
    public List<object[]> Rows = new();
}

/// <summary>Where the statements of a request send their results.</summary>
public interface IResultSink
{
    void Result(ResultSet rs);
    void Done(long? rowCount, int command);
}

class TdsConnection : IResultSink
{
    const int PacketSize = 4096;
    readonly NetworkStream stream;
    readonly Engine engine;
    readonly MemoryStream reply = new();
    bool inProc;
    static readonly Encoding Ucs2 = Encoding.Unicode;
    // Chinese_PRC_CI_AS: LCID 0x0804, so the client sends VarChar in code page 936
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };

    public TdsConnection(NetworkStream stream, Engine engine) { this.stream = stream; this.engine = engine; }

    public void Run()
    {
        while (true)
        {
            var (type, data) = ReadMessage();
            if (data == null) return;
            reply.SetLength(0);
            switch (type)
            {
                case 0x12: PreLogin(); break;
                case 0x10: Login(); break;
                case 0x01: Batch(data); break;
                case 0x03: Rpc(data); break;
                case 0x06: DoneToken(0xFD, 0x20, 0, null); break;
                default: DoneToken(0xFD, 0, 0, null); break;
            }
            Send(type == 0x12 ? (byte)0x04 : (byte)0x04);
        }
    }

    (byte, byte[]) ReadMessage()
    {
        var ms = new MemoryStream();
        byte type = 0;
        var head = new byte[8];
        while (true)
        {
            if (!ReadFull(head)) return (0, null);
            type = head[0];
            int len = (head[2] << 8) | head[3];
            var body = new byte[len - 8];
            if (!ReadFull(body)) return (0, null);
            ms.Write(body);
            if ((head[1] & 0x01) != 0) return (type, ms.ToArray());
        }
    }

    bool ReadFull(byte[] buf)
    {
        int off = 0;
        while (off < buf.Length)
        {
            int n = stream.Read(buf, off, buf.Length - off);
            if (n <= 0) return false;
            off += n;
        }
        return true;
    }

    void Send(byte type)
    {
        var data = reply.ToArray();
        int off = 0; byte id = 1;
        do
        {
            int n = Math.Min(PacketSize - 8, data.Length - off);
            bool last = off + n >= data.Length;
            var pkt = new byte[n + 8];
            pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
            pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
            pkt[6] = id++;
            Array.Copy(data, off, pkt, 8, n);
            stream.Write(pkt);
            off += n;
        } while (off < data.Length);
        stream.Flush();
    }

    #region writing tokens
    void U8(int v) => reply.WriteByte((byte)v);
    void U16(int v) { U8(v); U8(v >> 8); }
    void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)((v >> 16) & 0xFFFF)); }
    void U64(long v) { U32(v & 0xFFFFFFFF); U32((v >> 32) & 0xFFFFFFFF); }
    void Bytes(byte[] b) => reply.Write(b);
    void BVarChar(string s) { U8(s.Length); Bytes(Ucs2.GetBytes(s)); }
    void USVarChar(string s) { U16(s.Length); Bytes(Ucs2.GetBytes(s)); }

    void PreLogin()
    {
        // options: VERSION, ENCRYPTION (0x02 = not supported), terminator
        byte[] opts = { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF };
        Bytes(opts);
        Bytes(new byte[] { 16, 0, 0x07, 0xD0, 0, 0 });
        U8(0x02);
    }

    void Login()
    {
        var ms = new MemoryStream();
        // ENVCHANGE database
        EnvChange(1, "PrilaRioSqlDb", "master");
        // ENVCHANGE collation (type 7)
        U8(0xE3); U16(1 + 1 + 5 + 1); U8(7); U8(5); Bytes(Collation); U8(0);
        EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
        // LOGINACK
        string prog = "Microsoft SQL Server";
        U8(0xAD); U16(1 + 4 + 1 + prog.Length * 2 + 4);
        U8(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(prog);
        Bytes(new byte[] { 12, 0, 0, 0 });
        DoneToken(0xFD, 0, 0, null);
    }

    void EnvChange(int type, string nv, string ov)
    {
        U8(0xE3); U16(1 + 1 + nv.Length * 2 + 1 + ov.Length * 2);
        U8(type); BVarChar(nv); BVarChar(ov);
    }

    void DoneToken(int token, int status, int curCmd, long? count)
    {
        U8(token); U16(status | (count.HasValue ? 0x10 : 0)); U16(curCmd); U64(count ?? 0);
    }

    void Error(string message, int number)
    {
        string server = "PRILARIO";
        int len = 4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4;
        U8(0xAA); U16(len); U32(number); U8(1); U8(16);
        USVarChar(message); BVarChar(server); U8(0); U32(1);
    }
    #endregion

    #region requests
    static int SkipAllHeaders(byte[] data) => BitConverter.ToInt32(data, 0);

    void Batch(byte[] data)
    {
        int off = SkipAllHeaders(data);
        string sql = Ucs2.GetString(data, off, data.Length - off);
        inProc = false;
        try
        {
            engine.RunBatch(sql, new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase), this);
            DoneToken(0xFD, 0, 0, null);
        }
        catch (TSqlException e)
        {
            Error(e.Message, e.Number);
            DoneToken(0xFD, 0x02, 0, null);
        }
    }

    void Rpc(byte[] data)
    {
        var r = new Reader(data, SkipAllHeaders(data));
        string proc;
        int nameLen = r.U16();
        if (nameLen == 0xFFFF) proc = r.U16() == 10 ? "sp_executesql" : "sp_unknown";
        else proc = r.Ucs2(nameLen);
        r.U16(); // option flags
        var args = new List<Argument>();
        while (r.Pos < data.Length && data[r.Pos] != 0x80 && data[r.Pos] != 0xFF)
            args.Add(r.Param());
        inProc = true;
        try
        {
            int status = engine.CallFromClient(proc, args, this);
            U8(0x79); U32(status);
            int ordinal = 0;
            foreach (var a in args)
            {
                if (a.Output) WriteReturnValue(ordinal, a);
                ordinal++;
            }
            DoneToken(0xFE, 0, 0xE0, null);
        }
        catch (TSqlException e)
        {
            Error(e.Message, e.Number);
            DoneToken(0xFE, 0x02, 0xE0, null);
        }
    }

    void WriteReturnValue(int ordinal, Argument a)
    {
        U8(0xAC); U16(ordinal); BVarChar(a.Name); U8(0x01); U32(0); U16(0);
        var col = new Column { Name = a.Name, Type = a.TypeName };
        WriteTypeInfo(col, false);
        WriteValue(col, a.Value);
    }
    #endregion

    #region results
    public void Result(ResultSet rs)
    {
        foreach (var c in rs.Columns)
            if ((c.Type == "nvarchar" || c.Type == "varchar") && rs.Rows.Any(r => r[rs.Columns.IndexOf(c)] is string s && s.Length > 4000))
                c.Type = "ntext";
        U8(0x81); U16(rs.Columns.Count);
        foreach (var c in rs.Columns)
        {
            U32(0); U16(0x01 | 0x08);   // user type; flags: nullable, updateable unknown
            WriteTypeInfo(c, true);
            BVarChar(c.Name ?? "");
        }
        foreach (var row in rs.Rows)
        {
            U8(0xD1);
            for (int i = 0; i < row.Length; i++) WriteValue(rs.Columns[i], row[i]);
        }
    }

    public void Done(long? rowCount, int command) => DoneToken(inProc ? 0xFF : 0xFD, 0x01, command, rowCount);

    void WriteTypeInfo(Column c, bool metadata)
    {
        switch (c.Type)
        {
            case "tinyint": U8(0x26); U8(1); break;
            case "smallint": U8(0x26); U8(2); break;
            case "int": U8(0x26); U8(4); break;
            case "bigint": U8(0x26); U8(8); break;
            case "bit": U8(0x68); U8(1); break;
            case "datetime": U8(0x6F); U8(8); break;
            case "float": U8(0x6D); U8(8); break;
            case "money": U8(0x6E); U8(8); break;
            case "decimal": U8(0x6A); U8(17); U8(c.Precision); U8(c.Scale); break;
            case "varbinary": U8(0xA5); U16(8000); break;
            case "varchar": U8(0xA7); U16(8000); Bytes(Collation); break;
            case "ntext":
                U8(0x63); U32(0x7FFFFFFF); Bytes(Collation);
                if (metadata) { U8(1); USVarChar("t"); }
                break;
            default: U8(0xE7); U16(8000); Bytes(Collation); break;
        }
    }

    static readonly DateTime Epoch = new(1900, 1, 1);

    void WriteValue(Column c, object v)
    {
        if (v == null || v is DBNull)
        {
            switch (c.Type)
            {
                case "varbinary": case "nvarchar": case "varchar": U16(0xFFFF); break;
                case "ntext": U8(0); break;
                default: U8(0); break;
            }
            return;
        }
        switch (c.Type)
        {
            case "tinyint": U8(1); U8((int)Convert.ToInt64(v)); break;
            case "smallint": U8(2); U16((int)Convert.ToInt64(v)); break;
            case "int": U8(4); U32(Convert.ToInt64(v)); break;
            case "bigint": U8(8); U64(Convert.ToInt64(v)); break;
            case "bit": U8(1); U8(Convert.ToInt64(v) != 0 ? 1 : 0); break;
            case "float": U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
            case "money":
                {
                    long m = (long)Math.Round(Convert.ToDecimal(v) * 10000m);
                    U8(8); U32((m >> 32) & 0xFFFFFFFF); U32(m & 0xFFFFFFFF);
                    break;
                }
            case "decimal":
                {
                    decimal d = Math.Round(Convert.ToDecimal(v), c.Scale);
                    var scaled = new System.Numerics.BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, c.Scale));
                    var b = scaled.ToByteArray();
                    U8(17); U8(d < 0 ? 0 : 1);
                    var buf = new byte[16]; Array.Copy(b, buf, Math.Min(16, b.Length)); Bytes(buf);
                    break;
                }
            case "datetime":
                {
                    DateTime t = v is DateTime dt ? dt : Engine.ParseDate(v.ToString());
                    var span = t - Epoch;
                    int days = (int)Math.Floor(span.TotalDays);
                    long ticks = (long)Math.Round((span - TimeSpan.FromDays(days)).TotalMilliseconds * 0.3);
                    U8(8); U32(days); U32(ticks);
                    break;
                }
            case "varbinary":
                {
                    var b = v as byte[] ?? Encoding.UTF8.GetBytes(v.ToString());
                    U16(b.Length); Bytes(b); break;
                }
            case "varchar":
                {
                    var b = Encoding.GetEncoding(936).GetBytes(Engine.AsString(v));
                    U16(b.Length); Bytes(b); break;
                }
            case "ntext":
                {
                    var b = Ucs2.GetBytes(Engine.AsString(v));
                    U8(16); Bytes(new byte[16]); Bytes(new byte[8]); U32(b.Length); Bytes(b); break;
                }
            default:
                {
                    var b = Ucs2.GetBytes(Engine.AsString(v));
                    U16(b.Length); Bytes(b); break;
                }
        }
    }
    #endregion
}

/// <summary>A parameter of an RPC call.</summary>
public class Argument
{
    public string Name;
    public bool Output;
    public string TypeName;
    public object Value;
}

/// <summary>Reads the parameters of an RPC request.</summary>
class Reader
{
    readonly byte[] d;
    public int Pos;
    public Reader(byte[] data, int pos) { d = data; Pos = pos; }
    public int U8() => d[Pos++];
    public int U16() { int v = BitConverter.ToUInt16(d, Pos); Pos += 2; return v; }
    public long U32() { long v = BitConverter.ToUInt32(d, Pos); Pos += 4; return v; }
    public byte[] Take(int n) { var b = new byte[n]; Array.Copy(d, Pos, b, 0, n); Pos += n; return b; }
    public string Ucs2(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    static Encoding CodePage(byte[] collation)
    {
        int lcid = collation[0] | (collation[1] << 8) | ((collation[2] & 0x0F) << 16);
        int cp = lcid switch { 0x0804 or 0x1004 => 936, 0x0404 or 0x0C04 => 950, 0x0411 => 932, 0x0412 => 949, _ => 1252 };
        return Encoding.GetEncoding(cp);
    }

    byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(d, Pos); Pos += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true)
        {
            int n = (int)U32();
            if (n == 0) break;
            ms.Write(Take(n));
        }
        return ms.ToArray();
    }

    public Argument Param()
    {
        var a = new Argument();
        a.Name = Ucs2(U8());
        a.Output = (U8() & 0x01) != 0;
        int type = U8();
        switch (type)
        {
            case 0x26: { U8(); int n = U8(); a.TypeName = n switch { 1 => "tinyint", 2 => "smallint", 8 => "bigint", _ => "int" };
                    a.Value = n == 0 ? null : n switch { 1 => (long)d[Pos], 2 => (long)BitConverter.ToInt16(d, Pos), 4 => (long)BitConverter.ToInt32(d, Pos), _ => BitConverter.ToInt64(d, Pos) };
                    if (a.TypeName == "int" && n == 0) a.TypeName = "int"; Pos += n; break; }
            case 0x30: a.TypeName = "tinyint"; a.Value = (long)U8(); break;
            case 0x34: a.TypeName = "smallint"; a.Value = (long)(short)U16(); break;
            case 0x38: a.TypeName = "int"; a.Value = (long)(int)U32(); break;
            case 0x7F: a.TypeName = "bigint"; a.Value = BitConverter.ToInt64(Take(8)); break;
            case 0x68: { U8(); int n = U8(); a.TypeName = "bit"; a.Value = n == 0 ? null : (long)U8(); break; }
            case 0x32: a.TypeName = "bit"; a.Value = (long)U8(); break;
            case 0x6D: { U8(); int n = U8(); a.TypeName = "float"; a.Value = n == 0 ? null : n == 4 ? (double)BitConverter.ToSingle(Take(4)) : BitConverter.ToDouble(Take(8)); break; }
            case 0x3E: a.TypeName = "float"; a.Value = BitConverter.ToDouble(Take(8)); break;
            case 0x6E: { U8(); int n = U8(); a.TypeName = "money";
                    if (n == 4) a.Value = (int)U32() / 10000m;
                    else if (n == 8) { long hi = (int)U32(); long lo = U32(); a.Value = ((hi << 32) | lo) / 10000m; }
                    break; }
            case 0x6F: { U8(); int n = U8(); a.TypeName = "datetime";
                    if (n == 8) { int days = (int)U32(); long t = U32(); a.Value = Engine.FormatDate(new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(t / 0.3)); }
                    else if (n == 4) { int days = U16(); int mins = U16(); a.Value = Engine.FormatDate(new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins)); }
                    break; }
            case 0x6A: case 0x6C: { U8(); U8(); int scale = U8(); int n = U8(); a.TypeName = "decimal";
                    if (n > 0) { int sign = U8(); var mag = new System.Numerics.BigInteger(Take(n - 1), true);
                        a.Value = (decimal)mag / (decimal)Math.Pow(10, scale) * (sign == 0 ? -1 : 1); }
                    break; }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                {
                    int max = U16(); var coll = Take(5);
                    bool uni = type == 0xE7 || type == 0xEF;
                    a.TypeName = uni ? "nvarchar" : "varchar";
                    byte[] b;
                    if (max == 0xFFFF) b = Plp();
                    else { int n = U16(); b = n == 0xFFFF ? null : Take(n); }
                    if (b != null) a.Value = uni ? Encoding.Unicode.GetString(b) : CodePage(coll).GetString(b);
                    break;
                }
            case 0x23: case 0x63:
                {
                    U32(); var coll = Take(5);
                    a.TypeName = "nvarchar";
                    int n = (int)U32();
                    if (n != -1 && n != 0xFFFFFFFF) { var b = Take(n); a.Value = type == 0x63 ? Encoding.Unicode.GetString(b) : CodePage(coll).GetString(b); }
                    break;
                }
            case 0xA5: case 0xAD:
                {
                    int max = U16(); a.TypeName = "varbinary";
                    if (max == 0xFFFF) a.Value = Plp();
                    else { int n = U16(); a.Value = n == 0xFFFF ? null : Take(n); }
                    break;
                }
            case 0x22: { U32(); a.TypeName = "varbinary"; int n = (int)U32(); if (n > 0) a.Value = Take(n); break; }
            case 0x24: { U8(); int n = U8(); a.TypeName = "nvarchar"; if (n > 0) a.Value = new Guid(Take(n)).ToString(); break; }
            default: throw new TSqlException("Unsupported parameter type 0x" + type.ToString("X2"));
        }
        return a;
    }
}
