// 替身 (stand-in): System.Data.OleDb.OleDbDataAdapter (Mono's OleDb is not implemented). Compiled into
// Site.dll, where it takes the place of the framework type (warning CS0436). Only the members the site
// calls: Fill(DataSet) puts the rows of the select command into a table named "Table", with Jet's column
// types, opening and closing the connection itself when it finds it closed, as DbDataAdapter does.
using System.Collections.Generic;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter
    {
        private readonly OleDbCommand m_SelectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            m_SelectCommand = selectCommand;
        }

        public int Fill(DataSet dataSet)
        {
            OleDbConnection connection = m_SelectCommand.Connection;
            bool opened = connection.Sqlite == null;
            if (opened) connection.Open();
            try
            {
                using (OleDbDataReader reader = m_SelectCommand.ExecuteReader(CommandBehavior.Default))
                {
                    int n = reader.FieldCount;
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] values = new object[n];
                        for (int i = 0; i < n; i++) values[i] = reader.GetValue(i);
                        rows.Add(values);
                    }
                    DataTable table = new DataTable("Table");
                    for (int i = 0; i < n; i++)
                    {
                        // 表达式列取第一个非空值的类型；同名的列如 DbDataAdapter 那样加 1、2 ...
                        Type type = reader.GetJetType(i);
                        for (int r = 0; type == null && r < rows.Count; r++)
                            if (!(rows[r][i] is DBNull)) type = rows[r][i].GetType();
                        string name = reader.GetName(i);
                        for (int k = 1; table.Columns.Contains(name); k++) name = reader.GetName(i) + k;
                        table.Columns.Add(name, type ?? typeof(object));
                    }
                    foreach (object[] values in rows) table.Rows.Add(values);
                    table.AcceptChanges();
                    dataSet.Tables.Add(table);
                    return rows.Count;
                }
            }
            finally
            {
                if (opened) connection.Close();
            }
        }
    }
}
