// 替身 (stand-in): System.Data.OleDb.OleDbConnection with the Microsoft.Jet.OLEDB.4.0 provider. Mono's OleDb
// throws NotImplementedException (and the half-made connection's finaliser then kills the process), and Jet
// is Windows-only. Compiled into Site.dll, where it takes the place of the framework type (warning CS0436).
// The "Data Source" .mdb is an SQLite file opened through Mono.Data.Sqlite; when it is missing it is built
// from the plain SQL file beside it (dat.mdb <- dat.sql). Only the members the site calls.
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        private readonly string m_DataSource;
        private SqliteConnection m_Sqlite;
        private readonly List<OleDbDataReader> m_Readers = new List<OleDbDataReader>();

        public OleDbConnection(string connectionString)
        {
            m_DataSource = JetSql.DataSource(connectionString);
        }

        public void Open()
        {
            if (m_Sqlite != null) throw new InvalidOperationException("The connection is already open.");
            m_Sqlite = JetSql.Open(m_DataSource);
        }

        /// <summary>关闭连接，也关闭其上还开着的读取器（SQLite 要先结束语句才能关闭）</summary>
        public void Close()
        {
            if (m_Sqlite == null) return;
            SqliteConnection sqlite = m_Sqlite;
            m_Sqlite = null;
            foreach (OleDbDataReader reader in m_Readers.ToArray()) reader.Close();
            sqlite.Dispose();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>打开着的 SQLite 连接；未打开时为 null</summary>
        internal SqliteConnection Sqlite
        {
            get { return m_Sqlite; }
        }

        internal List<OleDbDataReader> Readers
        {
            get { return m_Readers; }
        }
    }
}
