// 替身 (stand-in): System.Data.OleDb.OleDbCommand for the Jet provider (Mono's OleDb is not implemented, Jet
// is Windows-only). Compiled into Site.dll, where it takes the place of the framework type (warning CS0436).
// The Jet SQL is translated for SQLite (JetSql.Translate) and the parameters fill its placeholders by
// position, as in OLE DB; surplus parameters are left over, as Jet leaves them. A name Jet does not know is
// a parameter to Jet: when SQLite reports "no such column: x", x is bound as the next positional parameter.
// Only the members the site calls.
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand
    {
        private readonly OleDbConnection m_Connection;
        private readonly OleDbParameterCollection m_Parameters = new OleDbParameterCollection();

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            m_Connection = connection;
        }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters
        {
            get { return m_Parameters; }
        }

        internal OleDbConnection Connection
        {
            get { return m_Connection; }
        }

        public int ExecuteNonQuery()
        {
            return Run(delegate(SqliteCommand command, List<string> placeholders)
            {
                using (command) return command.ExecuteNonQuery();
            });
        }

        /// <summary>第一行第一列；没有行时为 null</summary>
        public object ExecuteScalar()
        {
            using (OleDbDataReader reader = ExecuteReader(CommandBehavior.SingleRow))
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        public OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Run(delegate(SqliteCommand command, List<string> placeholders)
            {
                return new OleDbDataReader(command, command.ExecuteReader(), CommandText, placeholders, behavior, m_Connection);
            });
        }

        private T Run<T>(Func<SqliteCommand, List<string>, T> run)
        {
            if (m_Connection.Sqlite == null) throw new InvalidOperationException("The connection's current state is closed.");
            List<string> phantoms = new List<string>();
            while (true)
            {
                List<string> placeholders = new List<string>();
                SqliteCommand command = m_Connection.Sqlite.CreateCommand();
                command.CommandText = JetSql.Translate(CommandText, phantoms, placeholders);
                if (placeholders.Count > m_Parameters.Count)
                {
                    command.Dispose();
                    throw new InvalidOperationException("No value given for one or more required parameters.");
                }
                for (int i = 0; i < placeholders.Count; i++)
                    command.Parameters.Add(new SqliteParameter("@p" + i, JetSql.ToSqlite(m_Parameters[i])));
                try
                {
                    return run(command, placeholders);
                }
                catch (SqliteException e)
                {
                    command.Dispose();
                    string name = JetSql.NoSuchColumn(e);
                    if (name == null || phantoms.Contains(name)) throw;
                    phantoms.Add(name);
                }
            }
        }
    }
}
