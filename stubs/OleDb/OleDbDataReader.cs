// 替身 (stand-in): System.Data.OleDb.OleDbDataReader for the Jet provider (Mono's OleDb is not implemented).
// Compiled into Site.dll, where it takes the place of the framework type (warning CS0436). It reads the
// SQLite result and gives what Jet gives: values in Jet's types (JetSql.JetType), an unnamed expression
// column named Expr1000 + its ordinal, and a column name that occurs twice prefixed with its table (or the
// table's alias), e.g. "A.tit". Only the members the site calls.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : IDisposable
    {
        private readonly SqliteCommand m_Command;
        private readonly SqliteDataReader m_Reader;
        private readonly CommandBehavior m_Behavior;
        private readonly OleDbConnection m_Connection;
        private readonly string[] m_Names;
        private readonly Type[] m_Types;
        private int m_RowsRead;
        private bool m_Closed;

        internal OleDbDataReader(SqliteCommand command, SqliteDataReader reader, string jet, List<string> placeholders,
                                 CommandBehavior behavior, OleDbConnection connection)
        {
            m_Command = command;
            m_Reader = reader;
            m_Behavior = behavior;
            m_Connection = connection;
            connection.Readers.Add(this);
            int n = reader.FieldCount;
            m_Names = new string[n];
            m_Types = new Type[n];
            bool duplicates = false;
            for (int i = 0; i < n; i++)
            {
                m_Types[i] = JetSql.JetType(reader.GetDataTypeName(i));
                string name = reader.GetName(i);
                int k;
                if (name.StartsWith("@p") && int.TryParse(name.Substring(2), out k) && k < placeholders.Count && placeholders[k] != null)
                    name = placeholders[k];
                else if (!Regex.IsMatch(name, @"^\w+$"))
                    name = "Expr" + (1000 + i);
                for (int j = 0; j < i; j++)
                    if (string.Equals(m_Names[j], name, StringComparison.OrdinalIgnoreCase)) duplicates = true;
                m_Names[i] = name;
            }
            if (duplicates)
            {
                DataTable schema = reader.GetSchemaTable();
                string[] names = (string[])m_Names.Clone();
                for (int i = 0; i < n; i++)
                {
                    string table = schema.Rows[i]["BaseTableName"] as string;
                    if (string.IsNullOrEmpty(table) || Array.FindAll(names, x => string.Equals(x, names[i], StringComparison.OrdinalIgnoreCase)).Length < 2)
                        continue;
                    Match alias = Regex.Match(jet, @"\[?\b" + Regex.Escape(table) + @"\b\]?\s+AS\s+\[?(\w+)", RegexOptions.IgnoreCase);
                    m_Names[i] = (alias.Success ? alias.Groups[1].Value : table) + "." + names[i];
                }
            }
        }

        public int FieldCount
        {
            get { return m_Names.Length; }
        }

        public bool Read()
        {
            if ((m_Behavior & CommandBehavior.SingleRow) != 0 && m_RowsRead > 0) return false;
            if (!m_Reader.Read()) return false;
            m_RowsRead++;
            return true;
        }

        public string GetName(int i)
        {
            return m_Names[i];
        }

        public object GetValue(int i)
        {
            return JetSql.ToJet(m_Reader.GetValue(i), m_Types[i]);
        }

        /// <summary>列的 Jet 类型；表达式列为 null</summary>
        internal Type GetJetType(int i)
        {
            return m_Types[i];
        }

        public void Close()
        {
            if (m_Closed) return;
            m_Closed = true;
            m_Reader.Dispose();
            m_Command.Dispose();
            m_Connection.Readers.Remove(this);
            if ((m_Behavior & CommandBehavior.CloseConnection) != 0) m_Connection.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
