// 替身 (stand-in) for SQL Server, part 2: the T-SQL that the site and its schema send, run on SQLite.
// Control flow (DECLARE, SET, IF [NOT] EXISTS, ELSE, BEGIN..END, RETURN, EXEC proc / EXEC(@sql)) is
// interpreted here; each SELECT/INSERT/UPDATE/DELETE is translated (TOP n, N'..', GETDATE(), ISNULL, LEN, DATEDIFF(day,..),
// SCOPE_IDENTITY(), @@IDENTITY, @@ROWCOUNT, OFFSET..FETCH; IsNumeric and ParseName added as functions) and handed
// to SQLite with @variables bound.
// System objects the admin pages query: db..SysObjects (name, xtype), COL_LENGTH(), ::fn_ListExtendedProperty() (of
// what the schema's sp_addextendedproperty calls stored).
// Tables, views and procedures come from CREATE statements (site/App_Data/PrilaRioSqlDb.sql).
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public class TSqlException : Exception
{
    public int Number;
    public TSqlException(string message, int number = 50000) : base(message) { Number = number; }
}

public class Variable
{
    public string Type;
    public object Value;
}

enum K { Word, Quoted, Str, NStr, Num, Var, Global, Op, LParen, RParen, Comma, Semi, Dot }

class Tok
{
    public K Kind;
    public string Text;
    public string Up => Kind == K.Word ? Text.ToUpperInvariant() : null;
    public override string ToString() => Text;
}

class Proc
{
    public string Name;
    public List<(string Name, string Type, List<Tok> Default, bool Output)> Params = new();
    public List<Tok> Body;
}

class ReturnSignal : Exception { public long Value; }

class Engine
{
    readonly SqliteConnection db;
    readonly Dictionary<string, Proc> procs;
    long rowCount;

    public Engine(SqliteConnection db, Dictionary<string, Proc> procs)
    {
        this.db = db;
        this.procs = procs;
        // IsNumeric and ParseName (the list pages' price filter, Realty.Default.CreatePriceQuery); SQLite has the rest
        db.CreateFunction("IsNumeric", (object v) => v is long || v is double
            || v is string s && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? 1 : 0);
        db.CreateFunction("ParseName", (string s, long part) =>
        {
            var parts = s?.Split('.');
            return parts == null || parts.Length > 4 || part < 1 || part > parts.Length ? null : parts[parts.Length - part];
        });
        // DATEDIFF(day, a, b): whole days from a's date to b's (the datepart goes in as a string; only day)
        db.CreateFunction("DATEDIFF", (string part, string a, string b) =>
            a == null || b == null ? (long?)null : (long)(ParseDate(b).Date - ParseDate(a).Date).TotalDays);
        db.CreateFunction<string, string, int?>("COL_LENGTH", ColumnLength);
    }

    /// <summary>COL_LENGTH('table','column'): the column's length in bytes, from its declared type.</summary>
    int? ColumnLength(string table, string column)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = "SELECT type FROM pragma_table_info(@t) WHERE name = @c COLLATE NOCASE";
        cmd.Parameters.AddWithValue("@t", table);
        cmd.Parameters.AddWithValue("@c", column);
        if (cmd.ExecuteScalar() is not string declared) return null;
        var m = System.Text.RegularExpressions.Regex.Match(declared, @"\((\d+)");
        int n = m.Success ? int.Parse(m.Groups[1].Value) : -1;
        switch (BaseType(declared))
        {
            case "tinyint": case "bit": return 1;
            case "smallint": return 2;
            case "int": case "integer": case "smalldatetime": case "real": return 4;
            case "bigint": case "datetime": case "money": case "float": return 8;
            case "ntext": case "text": case "image": return 16;
            case "nvarchar": case "nchar": return n < 0 ? -1 : 2 * n;
            default: return n;
        }
    }

    /// <summary>The procedures, shared by every connection.</summary>
    public static Dictionary<string, Proc> NewProcStore() => new(StringComparer.OrdinalIgnoreCase);

    #region values
    public static string FormatDate(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    public static DateTime ParseDate(string s)
    {
        if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t)) return t;
        if (DateTime.TryParse(s.Replace('/', '-'), new CultureInfo("zh-CN"), DateTimeStyles.None, out t)) return t;
        return new DateTime(1900, 1, 1);
    }

    public static string AsString(object v) => v switch
    {
        null => null,
        double d => d.ToString(CultureInfo.InvariantCulture),
        decimal m => m.ToString(CultureInfo.InvariantCulture),
        byte[] b => Encoding.UTF8.GetString(b),
        _ => Convert.ToString(v, CultureInfo.InvariantCulture)
    };

    static string BaseType(string type)
    {
        type = (type ?? "").ToLowerInvariant().Trim();
        int p = type.IndexOf('(');
        return p < 0 ? type : type.Substring(0, p).Trim();
    }

    /// <summary>The client type of a declared SQL type, or null when the type says nothing.</summary>
    static string ClientType(string declared)
    {
        switch (BaseType(declared))
        {
            case "tinyint": return "tinyint";
            case "smallint": return "smallint";
            case "int": case "integer": return "int";
            case "bigint": return "bigint";
            case "bit": return "bit";
            case "datetime": case "smalldatetime": case "date": case "datetime2": return "datetime";
            case "money": case "smallmoney": return "money";
            case "decimal": case "numeric": return "decimal";
            case "float": case "real": return "float";
            case "image": case "varbinary": case "binary": return "varbinary";
            case "varchar": return "varchar";
            case "ntext": return "ntext";
            case "": return null;
            default: return "nvarchar";
        }
    }

    static object Coerce(object v, string type)
    {
        if (v == null || v is DBNull) return null;
        try
        {
            switch (ClientType(type))
            {
                case "tinyint": case "smallint": case "int": case "bigint": case "bit":
                    if (v is string s) return long.Parse(s.Trim(), CultureInfo.InvariantCulture);
                    return Convert.ToInt64(v);
                case "float": return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case "money": case "decimal": return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                case "datetime": return v is string ds ? FormatDate(ParseDate(ds)) : v;
                case "nvarchar": case "varchar": case "ntext": return AsString(v);
                default: return v;
            }
        }
        catch (FormatException)
        {
            throw new TSqlException("Conversion failed when converting the value '" + v + "' to data type " + type + ".", 245);
        }
    }
    #endregion

    #region lexer
    static List<Tok> Lex(string s)
    {
        var list = new List<Tok>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
            int start = i;
            if ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\'')
            {
                i++; list.Add(new Tok { Kind = K.NStr, Text = ReadQuoted(s, ref i, '\'') }); continue;
            }
            if (c == '\'') { list.Add(new Tok { Kind = K.Str, Text = ReadQuoted(s, ref i, '\'') }); continue; }
            if (c == '[')
            {
                int e = s.IndexOf(']', i);
                while (e + 1 < s.Length && s[e + 1] == ']') e = s.IndexOf(']', e + 2);
                list.Add(new Tok { Kind = K.Quoted, Text = s.Substring(i + 1, e - i - 1).Replace("]]", "]") });
                i = e + 1; continue;
            }
            if (c == '"') { int e = s.IndexOf('"', i + 1); list.Add(new Tok { Kind = K.Quoted, Text = s.Substring(i + 1, e - i - 1) }); i = e + 1; continue; }
            if (c == '@')
            {
                bool global = i + 1 < s.Length && s[i + 1] == '@';
                i += global ? 2 : 1;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                list.Add(new Tok { Kind = global ? K.Global : K.Var, Text = s.Substring(start, i - start) });
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && i + 1 < s.Length && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                { i += 2; while (i < s.Length && char.IsDigit(s[i])) i++; }
                list.Add(new Tok { Kind = K.Num, Text = s.Substring(start, i - start) });
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                list.Add(new Tok { Kind = K.Word, Text = s.Substring(start, i - start) });
                continue;
            }
            i++;
            switch (c)
            {
                case '(': list.Add(new Tok { Kind = K.LParen, Text = "(" }); break;
                case ')': list.Add(new Tok { Kind = K.RParen, Text = ")" }); break;
                case ',': list.Add(new Tok { Kind = K.Comma, Text = "," }); break;
                case ';': list.Add(new Tok { Kind = K.Semi, Text = ";" }); break;
                case '.': list.Add(new Tok { Kind = K.Dot, Text = "." }); break;
                default:
                    string op = c.ToString();
                    if (i < s.Length && "<>=!".IndexOf(c) >= 0 && "=>".IndexOf(s[i]) >= 0 && !(c == '=' )) { op += s[i]; i++; }
                    list.Add(new Tok { Kind = K.Op, Text = op });
                    break;
            }
        }
        return list;
    }

    static string ReadQuoted(string s, ref int i, char q)
    {
        var sb = new StringBuilder();
        i++;
        while (i < s.Length)
        {
            if (s[i] == q)
            {
                if (i + 1 < s.Length && s[i + 1] == q) { sb.Append(q); i += 2; continue; }
                i++; break;
            }
            sb.Append(s[i++]);
        }
        return sb.ToString();
    }
    #endregion

    #region statements
    static readonly HashSet<string> StatementStart = new(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "EXEC", "EXECUTE", "RETURN", "BEGIN", "CREATE" };

    static bool IsWord(List<Tok> t, int i, string w) => i < t.Count && t[i].Kind == K.Word && t[i].Up == w;

    /// <summary>Finds the end (exclusive) of a plain SQL statement starting at i.</summary>
    static int StatementEnd(List<Tok> t, int i)
    {
        string first = t[i].Up;
        int depth = 0, cases = 0;
        bool values = false;
        for (int j = i; j < t.Count; j++)
        {
            var k = t[j];
            if (k.Kind == K.LParen) depth++;
            else if (k.Kind == K.RParen) { if (depth == 0) return j; depth--; }
            else if (k.Kind == K.Semi && depth == 0) return j;
            else if (k.Kind == K.Word && depth == 0 && j > i)
            {
                string u = k.Up;
                if (u == "CASE") cases++;
                else if (u == "END") { if (cases > 0) cases--; else return j; }
                else if (u == "ELSE" && cases == 0) return j;
                else if (u == "VALUES") values = true;
                else if (u == "SELECT")
                {
                    if (first == "INSERT" && !values) continue;
                    return j;
                }
                else if (u == "SET" && first == "UPDATE") continue;
                else if (StatementStart.Contains(u) && u != "SET" || (u == "SET" && first != "UPDATE")) return j;
            }
            else if (k.Kind == K.Word && k.Up == "CASE") cases++;
            else if (k.Kind == K.Word && k.Up == "END" && cases > 0) cases--;
        }
        return t.Count;
    }

    /// <summary>Runs a T-SQL batch.</summary>
    public void RunBatch(string sql, Dictionary<string, Variable> vars, IResultSink sink)
    {
        var t = Lex(sql);
        int i = 0;
        try
        {
            while (i < t.Count) Statement(t, ref i, vars, sink);
        }
        catch (ReturnSignal) { }
    }

    void Statement(List<Tok> t, ref int i, Dictionary<string, Variable> vars, IResultSink sink)
    {
        while (i < t.Count && t[i].Kind == K.Semi) i++;
        if (i >= t.Count) return;
        var k = t[i];
        string u = k.Up;
        switch (u)
        {
            case "BEGIN":
                i++;
                while (true)
                {
                    while (i < t.Count && t[i].Kind == K.Semi) i++;
                    if (i >= t.Count || IsWord(t, i, "END")) break;
                    Statement(t, ref i, vars, sink);
                }
                i++;
                return;
            case "IF":
                {
                    int s = i + 1;
                    i = ConditionEnd(t, s);
                    bool cond = Condition(t.GetRange(s, i - s), vars);
                    if (cond) Statement(t, ref i, vars, sink); else Skip(t, ref i);
                    while (i < t.Count && t[i].Kind == K.Semi) i++;
                    if (IsWord(t, i, "ELSE"))
                    {
                        i++;
                        if (!cond) Statement(t, ref i, vars, sink); else Skip(t, ref i);
                    }
                    return;
                }
            case "DECLARE":
                {
                    i++;
                    while (i < t.Count && t[i].Kind == K.Var)
                    {
                        string name = t[i++].Text;
                        if (IsWord(t, i, "AS")) i++;
                        string type = TypeName(t, ref i);
                        object value = null;
                        if (i < t.Count && t[i].Kind == K.Op && t[i].Text == "=")
                        {
                            i++;
                            int e = ExpressionEnd(t, i);
                            value = Coerce(Eval(t.GetRange(i, e - i), vars), type);
                            i = e;
                        }
                        vars[name] = new Variable { Type = type, Value = value };
                        if (i < t.Count && t[i].Kind == K.Comma) i++;
                    }
                    return;
                }
            case "SET":
                {
                    if (i + 1 < t.Count && t[i + 1].Kind == K.Var)
                    {
                        string name = t[i + 1].Text;
                        i += 3;   // SET @x =
                        int e = ExpressionEnd(t, i);
                        var v = Lookup(vars, name);
                        v.Value = Coerce(Eval(t.GetRange(i, e - i), vars), v.Type);
                        i = e;
                        return;
                    }
                    // SET NOCOUNT ON, SET IDENTITY_INSERT [t] ON, SET ANSI_NULLS ON ...
                    i++;
                    while (i < t.Count && !(t[i].Kind == K.Word && (t[i].Up == "ON" || t[i].Up == "OFF"))) i++;
                    i++;
                    return;
                }
            case "RETURN":
                {
                    i++;
                    int e = ExpressionEnd(t, i);
                    long value = 0;
                    if (e > i) value = Convert.ToInt64(Eval(t.GetRange(i, e - i), vars) ?? 0L);
                    throw new ReturnSignal { Value = value };
                }
            case "EXEC": case "EXECUTE":
                Exec(t, ref i, vars, sink); return;
            case "CREATE":
                Create(t, ref i); return;
        }
        int end = StatementEnd(t, i);
        Plain(t.GetRange(i, end - i), vars, sink);
        i = end;
    }

    /// <summary>Skips one statement (IF/ELSE branches not taken).</summary>
    static void Skip(List<Tok> t, ref int i)
    {
        while (i < t.Count && t[i].Kind == K.Semi) i++;
        if (i >= t.Count) return;
        string u = t[i].Up;
        if (u == "BEGIN")
        {
            int depth = 0, cases = 0;
            for (; i < t.Count; i++)
            {
                string w = t[i].Up;
                if (w == "BEGIN") depth++;
                else if (w == "CASE") cases++;
                else if (w == "END") { if (cases > 0) cases--; else if (--depth == 0) { i++; return; } }
            }
            return;
        }
        if (u == "IF")
        {
            i = ConditionEnd(t, i + 1);
            Skip(t, ref i);
            while (i < t.Count && t[i].Kind == K.Semi) i++;
            if (IsWord(t, i, "ELSE")) { i++; Skip(t, ref i); }
            return;
        }
        if (u == "DECLARE" || u == "SET" || u == "RETURN")
        {
            i++;
            if (u == "SET" && i < t.Count && t[i].Kind != K.Var)
            {
                while (i < t.Count && !(t[i].Kind == K.Word && (t[i].Up == "ON" || t[i].Up == "OFF"))) i++;
                i++; return;
            }
            i = u == "DECLARE" ? DeclareEnd(t, i) : ExpressionEnd(t, u == "SET" ? i + 2 : i);
            return;
        }
        if (u == "EXEC" || u == "EXECUTE")
        {
            i++;
            if (i < t.Count && t[i].Kind == K.LParen) { int d = 0; do { if (t[i].Kind == K.LParen) d++; else if (t[i].Kind == K.RParen) d--; i++; } while (d > 0); return; }
            i = ExpressionEnd(t, i, true);
            return;
        }
        i = StatementEnd(t, i);
    }

    /// <summary>End of an IF condition: the statement that starts at depth 0.</summary>
    static int ConditionEnd(List<Tok> t, int s)
    {
        int i = s, depth = 0;
        for (; i < t.Count; i++)
        {
            if (t[i].Kind == K.LParen) depth++;
            else if (t[i].Kind == K.RParen) depth--;
            else if (depth == 0 && t[i].Kind == K.Word && StatementStart.Contains(t[i].Text) && i > s) break;
        }
        return i;
    }

    static int DeclareEnd(List<Tok> t, int i)
    {
        while (i < t.Count && t[i].Kind == K.Var)
        {
            i++;
            if (IsWord(t, i, "AS")) i++;
            TypeName(t, ref i);
            if (i < t.Count && t[i].Kind == K.Op && t[i].Text == "=") i = ExpressionEnd(t, i + 1);
            if (i < t.Count && t[i].Kind == K.Comma) i++;
        }
        return i;
    }

    /// <summary>End of an expression: ';', a statement keyword, END/ELSE or a comma at depth 0.</summary>
    static int ExpressionEnd(List<Tok> t, int i, bool allowCommas = false)
    {
        int depth = 0, cases = 0;
        for (int j = i; j < t.Count; j++)
        {
            var k = t[j];
            if (k.Kind == K.LParen) depth++;
            else if (k.Kind == K.RParen) { if (depth == 0) return j; depth--; }
            else if (depth == 0 && (k.Kind == K.Semi || (k.Kind == K.Comma && !allowCommas))) return j;
            else if (k.Kind == K.Word)
            {
                string u = k.Up;
                if (u == "CASE") cases++;
                else if (u == "END") { if (cases > 0) cases--; else if (depth == 0) return j; }
                else if (depth == 0 && cases == 0 && (u == "ELSE" || (StatementStart.Contains(u) && j > i))) return j;
            }
        }
        return t.Count;
    }

    static string TypeName(List<Tok> t, ref int i)
    {
        string type = t[i++].Text;
        if (i < t.Count && t[i].Kind == K.LParen)
        {
            int e = t.FindIndex(i, x => x.Kind == K.RParen);
            type += "(" + string.Join("", t.GetRange(i + 1, e - i - 1).Select(x => x.Text)) + ")";
            i = e + 1;
        }
        return type;
    }

    static Variable Lookup(Dictionary<string, Variable> vars, string name)
    {
        if (!vars.TryGetValue(name, out var v)) throw new TSqlException("Must declare the scalar variable \"" + name + "\".", 137);
        return v;
    }
    #endregion

    #region expressions and plain statements
    bool Condition(List<Tok> cond, Dictionary<string, Variable> vars)
    {
        var q = new List<Tok> { new() { Kind = K.Word, Text = "CASE" }, new() { Kind = K.Word, Text = "WHEN" } };
        q.AddRange(cond);
        q.AddRange(Lex("THEN 1 ELSE 0 END"));
        return Convert.ToInt64(Eval(q, vars) ?? 0L) == 1;
    }

    object Eval(List<Tok> expr, Dictionary<string, Variable> vars)
    {
        var q = new List<Tok> { new() { Kind = K.Word, Text = "SELECT" } };
        q.AddRange(expr);
        var rs = Query(q, vars, out _);
        return rs.Rows.Count > 0 ? rs.Rows[0][0] : null;
    }

    void Plain(List<Tok> t, Dictionary<string, Variable> vars, IResultSink sink)
    {
        if (t.Count == 0) return;
        string first = t[0].Up;
        // SELECT @x = expr, ... [FROM ...]: assignment, no result set
        if (first == "SELECT")
        {
            int s = 1;
            if (IsWord(t, s, "TOP")) s += t[s + 1].Kind == K.LParen ? 4 : 2;
            if (s + 1 < t.Count && t[s].Kind == K.Var && t[s + 1].Kind == K.Op && t[s + 1].Text == "=")
            {
                var names = new List<string>();
                var q = t.GetRange(0, s);
                int j = s, depth = 0;
                while (j < t.Count)
                {
                    if (depth == 0 && t[j].Kind == K.Var && j + 1 < t.Count && t[j + 1].Kind == K.Op && t[j + 1].Text == "=" &&
                        (j == s || t[j - 1].Kind == K.Comma)) { names.Add(t[j].Text); j += 2; continue; }
                    if (t[j].Kind == K.LParen) depth++;
                    else if (t[j].Kind == K.RParen) depth--;
                    q.Add(t[j]); j++;
                }
                var rs = Query(q, vars, out _);
                rowCount = rs.Rows.Count;
                if (rs.Rows.Count > 0)
                {
                    var last = rs.Rows[^1];
                    for (int n = 0; n < names.Count; n++) { var v = Lookup(vars, names[n]); v.Value = Coerce(last[n], v.Type); }
                }
                return;
            }
        }
        var result = Query(t, vars, out long changes);
        if (result.Columns.Count > 0)
        {
            rowCount = result.Rows.Count;
            sink.Result(result);
            sink.Done(result.Rows.Count, 0xC1);
        }
        else
        {
            rowCount = changes;
            sink.Done(changes, first == "INSERT" ? 0xC3 : first == "DELETE" ? 0xC4 : 0xC5);
        }
    }

    /// <summary>Translates and runs one statement on SQLite.</summary>
    ResultSet Query(List<Tok> t, Dictionary<string, Variable> vars, out long changes)
    {
        var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        string sql = Translate(t, used);
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var name in used)
        {
            object value = name == "@__rowcount" ? rowCount : Lookup(vars, name).Value;
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }
        var rs = new ResultSet();
        try
        {
            using var r = cmd.ExecuteReader();
            for (int c = 0; c < r.FieldCount; c++)
            {
                string decl = "";
                try { decl = r.GetDataTypeName(c); } catch { }
                var col = new Column { Name = r.GetName(c), Type = ClientType(decl) };
                if (col.Type == "decimal")
                {
                    var m = System.Text.RegularExpressions.Regex.Match(decl, @"\((\d+)\s*(?:,\s*(\d+))?\)");
                    if (m.Success) { col.Precision = byte.Parse(m.Groups[1].Value); col.Scale = m.Groups[2].Success ? byte.Parse(m.Groups[2].Value) : (byte)0; }
                }
                rs.Columns.Add(col);
            }
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int c = 0; c < r.FieldCount; c++) row[c] = r.IsDBNull(c) ? null : r.GetValue(c);
                rs.Rows.Add(row);
            }
            changes = r.RecordsAffected;
        }
        catch (SqliteException e)
        {
            throw new TSqlException(e.Message + " [" + sql + "]", 102);
        }
        for (int c = 0; c < rs.Columns.Count; c++)
        {
            if (rs.Columns[c].Type != null) continue;
            // an expression: integer that fits -> int, else bigint; real -> float; text -> nvarchar
            var values = rs.Rows.Select(x => x[c]).Where(x => x != null).ToList();
            if (values.Count == 0 || values.All(x => x is long))
                rs.Columns[c].Type = values.All(x => x == null || (long)x is >= int.MinValue and <= int.MaxValue) ? "int" : "bigint";
            else if (values.All(x => x is double || x is long)) rs.Columns[c].Type = "float";
            else if (values.All(x => x is byte[])) rs.Columns[c].Type = "varbinary";
            else rs.Columns[c].Type = "nvarchar";
        }
        return rs;
    }

    /// <summary>T-SQL tokens to SQLite text.</summary>
    static string Translate(List<Tok> src, HashSet<string> used)
    {
        var t = new List<Tok>(src);
        // TOP n -> LIMIT n at the end of that SELECT; OFFSET x ROWS FETCH NEXT y ROWS ONLY -> LIMIT y OFFSET x
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].Up == "TOP" && i > 0 && (t[i - 1].Up == "SELECT" || t[i - 1].Up == "DISTINCT"))
            {
                List<Tok> n;
                int len;
                if (t[i + 1].Kind == K.LParen) { int e = Close(t, i + 1); n = t.GetRange(i + 2, e - i - 2); len = e - i + 1; }
                else { n = new List<Tok> { t[i + 1] }; len = 2; }
                bool percent = IsWord(t, i + len, "PERCENT");
                t.RemoveRange(i, len + (percent ? 1 : 0));
                if (!percent)
                {
                    int end = ScopeEnd(t, i);
                    var ins = new List<Tok> { new() { Kind = K.Word, Text = "LIMIT" }, new() { Kind = K.LParen, Text = "(" } };
                    ins.AddRange(n); ins.Add(new Tok { Kind = K.RParen, Text = ")" });
                    t.InsertRange(end, ins);
                }
                i--;
            }
            else if (t[i].Up == "OFFSET")
            {
                int rows = t.FindIndex(i, x => x.Up == "ROWS");
                int fetch = rows + 1;
                if (rows < 0 || !IsWord(t, fetch, "FETCH")) continue;
                int rows2 = t.FindIndex(fetch, x => x.Up == "ROWS");
                var x1 = t.GetRange(i + 1, rows - i - 1);
                var y = t.GetRange(fetch + 2, rows2 - fetch - 2);
                int only = IsWord(t, rows2 + 1, "ONLY") ? rows2 + 2 : rows2 + 1;
                t.RemoveRange(i, only - i);
                var ins = new List<Tok> { new() { Kind = K.Word, Text = "LIMIT" }, new() { Kind = K.LParen, Text = "(" } };
                ins.AddRange(y);
                ins.AddRange(new[] { new Tok { Kind = K.RParen, Text = ")" }, new Tok { Kind = K.Word, Text = "OFFSET" }, new Tok { Kind = K.LParen, Text = "(" } });
                ins.AddRange(x1); ins.Add(new Tok { Kind = K.RParen, Text = ")" });
                t.InsertRange(i, ins);
            }
        }
        var sb = new StringBuilder();
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            string text;
            bool space = sb.Length > 0 && k.Kind != K.RParen && k.Kind != K.Comma && k.Kind != K.Dot
                && (k.Kind != K.LParen || t[i - 1].Kind != K.Word) && t[i - 1].Kind != K.Dot && t[i - 1].Kind != K.LParen;
            switch (k.Kind)
            {
                case K.Str: case K.NStr: text = "'" + k.Text.Replace("'", "''") + "'"; break;
                case K.Quoted: text = "\"" + k.Text.Replace("\"", "\"\"") + "\""; break;
                case K.Var: used.Add(k.Text); text = k.Text; break;
                case K.Global:
                    switch (k.Text.ToUpperInvariant())
                    {
                        case "@@IDENTITY": text = "last_insert_rowid()"; break;
                        case "@@ROWCOUNT": used.Add("@__rowcount"); text = "@__rowcount"; break;
                        default: text = "0"; break;
                    }
                    break;
                case K.Word:
                    {
                        string u = k.Up;
                        bool call = i + 1 < t.Count && t[i + 1].Kind == K.LParen;
                        if (u == "DBO" && i + 1 < t.Count && t[i + 1].Kind == K.Dot) { i++; continue; }
                        if (call && u == "GETDATE") { text = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')"; i += 2; }
                        else if (call && u == "SCOPE_IDENTITY") { text = "last_insert_rowid()"; i += 2; }
                        else if (call && u == "ISNULL") text = "IFNULL";
                        else if (call && u == "LEN") text = "LENGTH";
                        else if (call && u == "DATEDIFF") { text = k.Text; t[i + 2] = new Tok { Kind = K.Str, Text = t[i + 2].Text }; }
                        else if (i + 2 < t.Count && t[i + 1].Kind == K.Dot && t[i + 2].Kind == K.Dot) { i += 2; continue; }   // database..object
                        else if (u == "SYSOBJECTS")   // the catalogue's tables (U) and views (V)
                            text = " (SELECT name, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS xtype FROM sqlite_master"
                                + " WHERE type IN ('table','view') AND substr(name,1,2)<>'__' AND name NOT LIKE 'sqlite%')";
                        else if (call && u == "FN_LISTEXTENDEDPROPERTY")   // the properties sp_addextendedproperty kept, matched on the seven arguments
                        {
                            int e = Close(t, i + 1), a = i + 2;
                            var where = new List<string>();
                            foreach (var c in new[] { "name", "level0type", "level0name", "level1type", "level1name", "level2type", "level2name" })
                            {
                                int z = a; while (z < e && t[z].Kind != K.Comma) z++;
                                where.Add(c + " = " + Translate(t.GetRange(a, z - a), used) + " COLLATE NOCASE");
                                a = z + 1;
                            }
                            text = "(SELECT level2type AS objtype, level2name AS objname, name, value FROM __extendedproperties WHERE " + string.Join(" AND ", where) + ")";
                            i = e;
                        }
                        else text = k.Text;
                        break;
                    }
                case K.Op when k.Text == ":" && i + 1 < t.Count && t[i + 1].Text == ":": i++; continue;   // ::fn_...
                default: text = k.Text; break;
            }
            if (space) sb.Append(' ');
            sb.Append(text);
        }
        return sb.ToString();
    }

    static int Close(List<Tok> t, int open)
    {
        int d = 0;
        for (int j = open; j < t.Count; j++)
        {
            if (t[j].Kind == K.LParen) d++;
            else if (t[j].Kind == K.RParen && --d == 0) return j;
        }
        return t.Count - 1;
    }

    /// <summary>Where the SELECT at i ends: its closing parenthesis, ';' or the end.</summary>
    static int ScopeEnd(List<Tok> t, int i)
    {
        int d = 0;
        for (int j = i; j < t.Count; j++)
        {
            if (t[j].Kind == K.LParen) d++;
            else if (t[j].Kind == K.RParen) { if (d == 0) return j; d--; }
            else if (d == 0 && t[j].Kind == K.Semi) return j;
        }
        return t.Count;
    }
    #endregion

    #region procedures
    void Exec(List<Tok> t, ref int i, Dictionary<string, Variable> vars, IResultSink sink)
    {
        i++;
        if (t[i].Kind == K.LParen)
        {
            int e = Close(t, i);
            string sql = AsString(Eval(t.GetRange(i + 1, e - i - 1), vars)) ?? "";
            i = e + 1;
            RunBatch(sql, new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase), sink);
            return;
        }
        string resultVar = null;
        if (t[i].Kind == K.Var && t[i + 1].Text == "=") { resultVar = t[i].Text; i += 2; }
        string name = t[i++].Text;
        while (i < t.Count && t[i].Kind == K.Dot) { name = t[i + 1].Text; i += 2; }
        int end = ExpressionEnd(t, i, true);
        var args = new List<Argument>();
        var outputs = new List<(Argument, string)>();
        int j = i;
        while (j < end)
        {
            int e = j, depth = 0;
            while (e < end && !(depth == 0 && t[e].Kind == K.Comma)) { if (t[e].Kind == K.LParen) depth++; else if (t[e].Kind == K.RParen) depth--; e++; }
            var part = t.GetRange(j, e - j);
            var a = new Argument();
            if (part.Count > 2 && part[0].Kind == K.Var && part[1].Text == "=") { a.Name = part[0].Text; part = part.GetRange(2, part.Count - 2); }
            if (part.Count > 1 && (part[^1].Up == "OUTPUT" || part[^1].Up == "OUT"))
            {
                a.Output = true; part = part.GetRange(0, part.Count - 1);
                if (part.Count == 1 && part[0].Kind == K.Var) outputs.Add((a, part[0].Text));
            }
            a.Value = Eval(part, vars);
            args.Add(a);
            j = e + 1;
        }
        i = end;
        long status = Call(name, args, sink);
        foreach (var (a, v) in outputs) { var x = Lookup(vars, v); x.Value = Coerce(a.Value, x.Type); }
        if (resultVar != null) Lookup(vars, resultVar).Value = status;
    }

    /// <summary>An RPC call from the client.</summary>
    public int CallFromClient(string name, List<Argument> args, IResultSink sink)
    {
        name = name.Trim();
        int dot = name.LastIndexOf('.');
        if (dot >= 0) name = name.Substring(dot + 1);
        name = name.Trim('[', ']');
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
            var decl = args.Count > 1 ? Lex(AsString(args[1].Value) ?? "") : new List<Tok>();
            int k = 0;
            for (int a = 2; a < args.Count; a++)
            {
                string type = args[a].TypeName;
                while (k < decl.Count && decl[k].Kind != K.Var) k++;
                if (k < decl.Count && decl[k].Text.Equals(args[a].Name, StringComparison.OrdinalIgnoreCase)) { k++; type = TypeName(decl, ref k); }
                vars[args[a].Name] = new Variable { Type = type, Value = Coerce(args[a].Value, type) };
            }
            RunBatch(AsString(args[0].Value), vars, sink);
            for (int a = 2; a < args.Count; a++) if (args[a].Output) args[a].Value = vars[args[a].Name].Value;
            return 0;
        }
        return (int)Call(name, args, sink);
    }

    long Call(string name, List<Argument> args, IResultSink sink)
    {
        if (!procs.TryGetValue(name, out var p))
            throw new TSqlException("Could not find stored procedure '" + name + "'.", 2812);
        var vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        var given = new bool[p.Params.Count];
        for (int a = 0; a < args.Count; a++)
        {
            int idx = args[a].Name != null ? p.Params.FindIndex(x => x.Name.Equals(args[a].Name, StringComparison.OrdinalIgnoreCase)) : a;
            if (idx < 0 || idx >= p.Params.Count)
                throw new TSqlException("Procedure or function " + name + " has too many arguments specified.", 8144);
            given[idx] = true;
            vars[p.Params[idx].Name] = new Variable { Type = p.Params[idx].Type, Value = Coerce(args[a].Value, p.Params[idx].Type) };
        }
        for (int n = 0; n < p.Params.Count; n++)
        {
            if (given[n]) continue;
            if (p.Params[n].Default == null && !p.Params[n].Output)
                throw new TSqlException("Procedure or function '" + name + "' expects parameter '" + p.Params[n].Name + "', which was not supplied.", 201);
            vars[p.Params[n].Name] = new Variable { Type = p.Params[n].Type, Value = p.Params[n].Default == null ? null : Coerce(Eval(p.Params[n].Default, vars), p.Params[n].Type) };
        }
        long status = 0;
        try
        {
            int i = 0;
            while (i < p.Body.Count) Statement(p.Body, ref i, vars, sink);
        }
        catch (ReturnSignal r) { status = r.Value; }
        foreach (var a in args)
        {
            int idx = a.Name != null ? p.Params.FindIndex(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase)) : args.IndexOf(a);
            if (a.Output && idx >= 0) { a.Value = vars[p.Params[idx].Name].Value; a.TypeName ??= ClientType(p.Params[idx].Type); }
        }
        return status;
    }

    void Create(List<Tok> t, ref int i)
    {
        int start = i;
        string what = t[i + 1].Up;
        if (what == "PROC" || what == "PROCEDURE")
        {
            // the body runs to the END that closes its BEGIN, or to the end of the batch
            int j = i + 2;
            string name = t[j++].Text;
            while (j < t.Count && t[j].Kind == K.Dot) { name = t[j + 1].Text; j += 2; }
            var p = new Proc { Name = name };
            bool paren = j < t.Count && t[j].Kind == K.LParen;
            if (paren) j++;
            while (j < t.Count && t[j].Kind == K.Var)
            {
                string pn = t[j++].Text;
                if (IsWord(t, j, "AS")) j++;
                string type = TypeName(t, ref j);
                List<Tok> def = null;
                if (j < t.Count && t[j].Text == "=") { int e = j + 1; if (t[e].Kind == K.Op && t[e].Text == "-") e++; def = t.GetRange(j + 1, e - j); j = e + 1; }
                bool output = IsWord(t, j, "OUTPUT") || IsWord(t, j, "OUT");
                if (output) j++;
                p.Params.Add((pn, type, def, output));
                if (j < t.Count && t[j].Kind == K.Comma) j++;
            }
            if (paren) j++;
            while (!IsWord(t, j, "AS")) j++;
            j++;
            int bodyStart = j, end;
            if (IsWord(t, j, "BEGIN")) { Skip(t, ref j); end = j; }
            else end = t.Count;
            p.Body = t.GetRange(bodyStart, end - bodyStart);
            procs[name] = p;
            Sql("INSERT OR REPLACE INTO __procedures(name, body) VALUES (@n, @b)", ("@n", name),
                ("@b", string.Join(" ", t.GetRange(start, end - start).Select(Render))));
            i = end;
            return;
        }
        if (what == "VIEW")
        {
            int asAt = t.FindIndex(i, x => x.Up == "AS");
            int end = StatementEnd(t, asAt + 1);
            string name = t[asAt - 1].Text;
            Sql("DROP VIEW IF EXISTS \"" + name + "\"");
            Sql("CREATE VIEW \"" + name + "\" AS " + Translate(t.GetRange(asAt + 1, end - asAt - 1), new HashSet<string>()));
            i = end;
            return;
        }
        if (what == "TABLE")
        {
            int open = t.FindIndex(i, x => x.Kind == K.LParen);
            int close = Close(t, open);
            string name = t[open - 1].Text;
            var cols = new List<string>();
            int j = open + 1;
            while (j < close)
            {
                int e = j, depth = 0;
                while (e < close && !(depth == 0 && t[e].Kind == K.Comma)) { if (t[e].Kind == K.LParen) depth++; else if (t[e].Kind == K.RParen) depth--; e++; }
                var def = t.GetRange(j, e - j);
                j = e + 1;
                if (def.Count == 0 || def[0].Up == "CONSTRAINT" || def[0].Up == "PRIMARY") continue;
                var sb = new StringBuilder("\"" + def[0].Text + "\" ");
                int k = 1;
                string type = TypeName(def, ref k).Replace("(max)", "", StringComparison.OrdinalIgnoreCase).Replace("(MAX)", "");
                bool identity = def.Any(x => x.Up == "IDENTITY");
                if (identity) sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
                else
                {
                    sb.Append(type);
                    for (; k < def.Count; k++)
                    {
                        string u = def[k].Up;
                        if (u == "NOT" && IsWord(def, k + 1, "NULL")) { sb.Append(" NOT NULL"); k++; }
                        else if (u == "PRIMARY") { sb.Append(" PRIMARY KEY"); k++; if (IsWord(def, k + 1, "CLUSTERED")) k++; }
                        else if (u == "DEFAULT")
                        {
                            int de = k + 1;
                            if (def[de].Kind == K.LParen) de = Close(def, de) + 1;
                            else { if (def[de].Text == "-") de++; de++; }
                            sb.Append(" DEFAULT (" + Translate(def.GetRange(k + 1, de - k - 1), new HashSet<string>()) + ")");
                            k = de - 1;
                        }
                    }
                }
                cols.Add(sb.ToString());
            }
            Sql("CREATE TABLE IF NOT EXISTS \"" + name + "\" (" + string.Join(", ", cols) + ")");
            i = StatementEnd(t, close + 1) ;
            if (i < close + 1) i = close + 1;
            return;
        }
        // CREATE INDEX and the like: ignored
        i = StatementEnd(t, i + 1);
    }

    static string Render(Tok k) => k.Kind switch
    {
        K.Str => "'" + k.Text.Replace("'", "''") + "'",
        K.NStr => "N'" + k.Text.Replace("'", "''") + "'",
        K.Quoted => "[" + k.Text.Replace("]", "]]") + "]",
        _ => k.Text
    };

    void Sql(string sql, params (string, object)[] ps)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
        try { cmd.ExecuteNonQuery(); }
        catch (SqliteException e) { throw new TSqlException(e.Message + " [" + sql + "]", 102); }
    }

    /// <summary>Loads the procedures stored in the database.</summary>
    public void LoadProcedures()
    {
        Sql("CREATE TABLE IF NOT EXISTS __procedures(name TEXT PRIMARY KEY, body TEXT)");
        // the system procedure sp_addextendedproperty (MS_Description of a column): kept for ::fn_ListExtendedProperty
        Sql("CREATE TABLE IF NOT EXISTS __extendedproperties(name, value, level0type, level0name, level1type, level1name, level2type, level2name)");
        var sp = Lex("CREATE PROCEDURE sp_addextendedproperty @name nvarchar(128), @value nvarchar(4000) = NULL, @level0type varchar(128) = NULL,"
            + " @level0name nvarchar(128) = NULL, @level1type varchar(128) = NULL, @level1name nvarchar(128) = NULL, @level2type varchar(128) = NULL,"
            + " @level2name nvarchar(128) = NULL AS INSERT INTO __extendedproperties VALUES (@name, @value, @level0type, @level0name, @level1type,"
            + " @level1name, @level2type, @level2name)");
        int at = 0;
        Create(sp, ref at);
        var bodies = new List<string>();
        using (var cmd = db.CreateCommand())
        {
            cmd.CommandText = "SELECT body FROM __procedures";
            using var r = cmd.ExecuteReader();
            while (r.Read()) bodies.Add(r.GetString(0));
        }
        foreach (var b in bodies) { var t = Lex(b); int i = 0; Create(t, ref i); }
    }
    #endregion
}
