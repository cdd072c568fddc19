// 替身 (stand-in) helper for the Jet engine (Microsoft.Jet.OLEDB.4.0), which exists only on Windows:
// turns the Jet SQL the site sends into SQLite SQL, and SQLite values into the types Jet gives.
// Used by the System.Data.OleDb stand-ins beside it and by JRO.JetEngine.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal static class JetSql
    {
        /// <summary>"Provider=...;Data Source=x" 中的 x（.mdb 的物理路径）</summary>
        internal static string DataSource(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    return part.Substring(eq + 1).Trim();
            }
            throw new ArgumentException("Data Source is missing: " + connectionString);
        }

        static readonly object BuildLock = new object();

        /// <summary>打开 .mdb（SQLite 文件）；文件不存在时先由旁边的同名 .sql 建成</summary>
        internal static SqliteConnection Open(string mdb)
        {
            if (!File.Exists(mdb))
            {
                string script = Path.ChangeExtension(mdb, ".sql");
                if (!File.Exists(script)) throw new FileNotFoundException("Could not find file '" + mdb + "'.", mdb);
                lock (BuildLock)
                {
                    if (!File.Exists(mdb))
                    {
                        // 先建到临时文件再改名，别的进程不会打开半成品
                        string tmp = mdb + "." + Guid.NewGuid().ToString("N");
                        using (var db = new SqliteConnection("Data Source=" + tmp))
                        {
                            db.Open();
                            using (var tx = db.BeginTransaction())
                            using (var cmd = db.CreateCommand())
                            {
                                cmd.CommandText = File.ReadAllText(script, Encoding.UTF8);
                                cmd.ExecuteNonQuery();
                                tx.Commit();
                            }
                        }
                        try { File.Move(tmp, mdb); }
                        catch (IOException) { File.Delete(tmp); if (!File.Exists(mdb)) throw; }
                    }
                }
            }
            var connection = new SqliteConnection("Data Source=" + mdb + ";Default Timeout=30");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Jet SQL -> SQLite：TOP n -> LIMIT n，Now() -> 本地时间，DELETE * FROM -> DELETE FROM，
        /// @@IDENTITY -> last_insert_rowid()；参数 ?、@x 以及 Jet 当作参数的未知名字（phantoms）
        /// 按出现顺序改为 @p0、@p1 ...（OLE DB 按位置绑定），placeholders 依次记下各参数的未知名字（或 null）。
        /// [name] SQLite 本身认得。
        /// </summary>
        internal static string Translate(string jet, ICollection<string> phantoms, List<string> placeholders)
        {
            StringBuilder sb = new StringBuilder(jet.Length + 16);
            Stack<KeyValuePair<int, string>> limits = new Stack<KeyValuePair<int, string>>(); // 括号深度, n
            int depth = 0, i = 0, len = jet.Length;
            string lastWord = null;
            while (i < len)
            {
                char c = jet[i];
                if (c == '\'')
                {
                    int j = i + 1;
                    while (j < len && !(jet[j] == '\'' && (j + 1 >= len || jet[j + 1] != '\''))) j += jet[j] == '\'' ? 2 : 1;
                    j = Math.Min(j + 1, len);
                    sb.Append(jet, i, j - i);
                    i = j;
                    lastWord = null;
                }
                else if (c == '[')
                {
                    int j = jet.IndexOf(']', i);
                    if (j < 0) j = len - 1;
                    string name = jet.Substring(i + 1, j - i - 1);
                    if (phantoms.Contains(name) && !EndsWith(sb, '.')) Placeholder(sb, placeholders, name);
                    else sb.Append(jet, i, j + 1 - i);
                    i = j + 1;
                    lastWord = name;
                }
                else if (c == '?')
                {
                    Placeholder(sb, placeholders, null);
                    i++;
                    lastWord = null;
                }
                else if (c == '@')
                {
                    bool system = i + 1 < len && jet[i + 1] == '@';
                    int j = i + (system ? 2 : 1);
                    while (j < len && (char.IsLetterOrDigit(jet[j]) || jet[j] == '_')) j++;
                    string name = jet.Substring(i, j - i);
                    if (!system) Placeholder(sb, placeholders, null);
                    else if (name.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) sb.Append("last_insert_rowid()");
                    else sb.Append(name);
                    i = j;
                    lastWord = null;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int j = i;
                    while (j < len && (char.IsLetterOrDigit(jet[j]) || jet[j] == '_')) j++;
                    string word = jet.Substring(i, j - i);
                    int k = j;
                    while (k < len && char.IsWhiteSpace(jet[k])) k++;
                    if (phantoms.Contains(word) && !EndsWith(sb, '.'))
                    {
                        Placeholder(sb, placeholders, word);
                    }
                    else if (word.Equals("TOP", StringComparison.OrdinalIgnoreCase) && (lastWord == "SELECT" || lastWord == "DISTINCT")
                             && k < len && char.IsDigit(jet[k]))
                    {
                        j = k;
                        while (j < len && char.IsDigit(jet[j])) j++;
                        limits.Push(new KeyValuePair<int, string>(depth, jet.Substring(k, j - k)));
                    }
                    else if (word.Equals("Now", StringComparison.OrdinalIgnoreCase) && k < len && jet[k] == '(')
                    {
                        int m = k + 1;
                        while (m < len && char.IsWhiteSpace(jet[m])) m++;
                        if (m < len && jet[m] == ')') { sb.Append("datetime('now','localtime')"); j = m + 1; }
                        else sb.Append(word);
                    }
                    else
                    {
                        sb.Append(word);
                        // DELETE * FROM -> DELETE FROM
                        if (word.Equals("DELETE", StringComparison.OrdinalIgnoreCase) && k < len && jet[k] == '*') j = k + 1;
                    }
                    i = j;
                    lastWord = word.ToUpperInvariant();
                }
                else if (char.IsDigit(c))
                {
                    int j = i;
                    while (j < len && (char.IsLetterOrDigit(jet[j]) || jet[j] == '.')) j++;
                    sb.Append(jet, i, j - i);
                    i = j;
                    lastWord = null;
                }
                else
                {
                    if (c == '(') depth++;
                    else if (c == ')')
                    {
                        if (limits.Count > 0 && limits.Peek().Key == depth) sb.Append(" LIMIT ").Append(limits.Pop().Value);
                        depth--;
                    }
                    else if (c == ';')
                    {
                        // Jet 一次只执行一条语句
                        if (jet.Substring(i + 1).Trim().Length > 0) throw new InvalidOperationException("Characters found after end of SQL statement.");
                        break;
                    }
                    if (!char.IsWhiteSpace(c)) lastWord = null;
                    sb.Append(c);
                    i++;
                }
            }
            while (limits.Count > 0) sb.Append(" LIMIT ").Append(limits.Pop().Value);
            return sb.ToString();
        }

        static void Placeholder(StringBuilder sb, List<string> placeholders, string phantom)
        {
            sb.Append("@p").Append(placeholders.Count);
            placeholders.Add(phantom);
        }

        static bool EndsWith(StringBuilder sb, char c)
        {
            return sb.Length > 0 && sb[sb.Length - 1] == c;
        }

        /// <summary>SQLite 报 "no such column: x" 时的 x（不带表名）；Jet 把这样的名字当作参数</summary>
        internal static string NoSuchColumn(SqliteException e)
        {
            var m = System.Text.RegularExpressions.Regex.Match(e.Message, @"no such column: (\w+)(?![.\w])");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>OLE DB 按参数的 OleDbType 转换值后交给 Jet（Yes/No 存 1/0，日期存 yyyy-MM-dd HH:mm:ss）</summary>
        internal static object ToSqlite(OleDbParameter p)
        {
            object v = p.Value;
            if (v == null || v is DBNull) return DBNull.Value;
            CultureInfo ci = CultureInfo.InvariantCulture;
            switch (p.OleDbType)
            {
                case OleDbType.VarChar: return Convert.ToString(v, ci);
                case OleDbType.TinyInt: return (long)Convert.ToSByte(v, ci);
                case OleDbType.SmallInt: return (long)Convert.ToInt16(v, ci);
                case OleDbType.Integer: return (long)Convert.ToInt32(v, ci);
                case OleDbType.BigInt: return Convert.ToInt64(v, ci);
                case OleDbType.Single: return (double)Convert.ToSingle(v, ci);
                case OleDbType.Double: return Convert.ToDouble(v, ci);
                case OleDbType.Decimal: return Convert.ToDecimal(v, ci).ToString(ci);
                case OleDbType.Boolean: return Convert.ToBoolean(v, ci) ? 1L : 0L;
                case OleDbType.Date: return Convert.ToDateTime(v, ci).ToString("yyyy-MM-dd HH:mm:ss", ci);
            }
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", ci);
            if (v is byte || v is sbyte || v is short || v is int) return Convert.ToInt64(v, ci);
            return v;
        }

        /// <summary>
        /// 列的声明类型 -> Jet 给出的类型：INTEGER（长整型、自动编号）Int32，BYTE Byte，BIT（是/否）Boolean，
        /// DATETIME DateTime，VARCHAR/LONGTEXT（文本、备注）String，CURRENCY Decimal，DOUBLE Double。
        /// 表达式（无声明类型）返回 null。
        /// </summary>
        internal static Type JetType(string declared)
        {
            if (string.IsNullOrEmpty(declared)) return null;
            int paren = declared.IndexOf('(');
            switch ((paren < 0 ? declared : declared.Substring(0, paren)).Trim().ToUpperInvariant())
            {
                case "INTEGER": case "LONG": case "COUNTER": return typeof(int);
                case "BYTE": return typeof(byte);
                case "BIT": case "YESNO": return typeof(bool);
                case "DATETIME": return typeof(DateTime);
                case "VARCHAR": case "TEXT": case "LONGTEXT": case "MEMO": return typeof(string);
                case "CURRENCY": return typeof(decimal);
                case "DOUBLE": return typeof(double);
            }
            return null;
        }

        /// <summary>SQLite 的值按 Jet 类型给出；表达式的整数（如 COUNT(*)）放得下时为 Int32（Jet 的长整型）</summary>
        internal static object ToJet(object v, Type jetType)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (jetType == null)
                return (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue) ? (object)(int)(long)v : v;
            if (jetType == typeof(DateTime) && v is string)
                return DateTime.Parse((string)v, CultureInfo.InvariantCulture);
            return jetType.IsInstanceOfType(v) ? v : Convert.ChangeType(v, jetType, CultureInfo.InvariantCulture);
        }
    }
}
