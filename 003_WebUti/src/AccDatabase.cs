/*
 * Runs SQL against a Microsoft Access database file through the Jet OLE DB provider and hands the
 * results back as a DataSet, a scalar, a single row, a reader or a count of affected rows. Nearly
 * every method opens its own OleDbConnection inside a using block, runs one command and closes the
 * connection in a finally block, so no connection outlives a call except the one behind the reader
 * returned by GetDataReader. The connection string is built once, when the type is initialized,
 * from HttpContext.Current.Server.MapPath, so the class must first be touched during an HTTP
 * request; otherwise the static initializer fails and the type cannot be used. Each public method
 * first increments the shared static counter AccQueryAnalyzer, and the two-argument overloads take
 * a physical file path in place of the default database.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;

namespace WebUti
{
    /// <summary>
    /// Summary description for AccDatabase
    /// </summary>
    public class AccDatabase
    {
        /// <summary>
        /// "/App_Data/dat.mdb"
        /// </summary>
        public const string RELATIVE_MDB_PATH = "/App_Data/dat.mdb";

        /// <summary>
        /// "Provider=Microsoft.Jet.OLEDB.4.0;Data Source="
        /// </summary>
        public const string DATABASE_PROVIDER = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";

        /// <summary>
        /// Mapped physical path of the default database file
        /// </summary>
        public static readonly string ABSOLUTE_MDB_PATH = System.Web.HttpContext.Current.Server.MapPath(RELATIVE_MDB_PATH);

        /// <summary>
        /// "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ABSOLUTE_MDB_PATH;
        /// </summary>
        public static readonly string CONNECTIONSTRING = DATABASE_PROVIDER + ABSOLUTE_MDB_PATH;

        /// <summary>
        /// Number of database calls made
        /// </summary>
        public static byte AccQueryAnalyzer = 0;

        /// <summary>
        /// Get DataSet from the default database
        /// </summary>
        /// <returns></returns>
        public static DataSet GetDataSet(string query)
        {
            // The counter goes up before any database work, so a call that later throws is still
            // counted; it is a byte, so in the default unchecked context it wraps from 255 back to
            // 0.
            ++AccQueryAnalyzer;
            DataSet ds;
            // The connection is never opened here because DataAdapter.Fill opens a closed
            // connection itself and closes it again when it finishes.
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    ds = new DataSet();
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myCommand.Parameters.Add("@query", OleDbType.VarChar, query.Length, "query");
                    myCommand.Parameters[0].Value = query;
                    OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                    // Fill adds one DataTable to ds for each result set the query returns, named
                    // Table, Table1 and so on.
                    myDataAdapter.Fill(ds);
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return ds;
        }

        /// <summary>
        /// Get DataSet from the given database file
        /// </summary>
        /// <param name="query"></param>
        /// <param name="databasePath">mapping path</param>
        /// <returns></returns>
        public static DataSet GetDataSet(string query, string databasePath)
        {
            ++AccQueryAnalyzer;
            DataSet ds;
            // databasePath is appended directly after "Data Source=", so it must already be a
            // physical path such as the result of Server.MapPath, not a site-relative one.
            using (OleDbConnection myConnection = new OleDbConnection(DATABASE_PROVIDER + databasePath))
            {
                try
                {
                    ds = new DataSet();
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myCommand.Parameters.Add("@query", OleDbType.VarChar, query.Length, "query");
                    myCommand.Parameters[0].Value = query;
                    OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                    myDataAdapter.Fill(ds);
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return ds;
        }

        /// <summary>
        /// Get DataSet from the default database with parameters
        /// </summary>
        /// <param name="query"></param>
        /// <param name="fieldsName"></param>
        /// <param name="fieldsSize"></param>
        /// <param name="oleDbTypes"></param>
        /// <param name="fieldsValue"></param>
        /// <returns></returns>
        public static DataSet GetDataSet(string query, string[] fieldsName, int[] fieldsSize, OleDbType[] oleDbTypes, object[] fieldsValue)
        {
            ++AccQueryAnalyzer;
            DataSet ds = null;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    ds = new DataSet();
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    // The four arrays are read in parallel by index, and the loop runs to
                    // fieldsName.Length, so the other three must be at least that long or an
                    // IndexOutOfRangeException is thrown. The OLE DB provider binds parameters by
                    // position to the ? placeholders in the query, so the array order must match
                    // the placeholder order.
                    for (int i = 0; i < fieldsName.Length; i++)
                    {
                        // Parameters[i] on the next line points at the parameter just added only
                        // because the collection starts empty and each pass adds exactly one.
                        myCommand.Parameters.Add("@" + fieldsName[i], oleDbTypes[i], fieldsSize[i], fieldsName[i]);
                        myCommand.Parameters[i].Value = fieldsValue[i];
                    }
                    OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myCommand);
                    myDataAdapter.Fill(ds);
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return ds;
        }

        /// <summary>
        /// Get the record count of a COUNT(*) query
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static int GetRecordCount(string query)
        {
            ++AccQueryAnalyzer;
            int result = 0;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myCommand.Parameters.Add("@query", OleDbType.VarChar, query.Length, "query");
                    myCommand.Parameters[0].Value = query;
                    myConnection.Open();
                    // ExecuteScalar returns the first column of the first row; the unboxing cast
                    // needs a boxed Int32, so a value of another type throws InvalidCastException
                    // and a query returning no rows (null) throws NullReferenceException.
                    result = (int)myCommand.ExecuteScalar();
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Whether the query returns a result
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static bool Exists(string query)
        {
            ++AccQueryAnalyzer;
            bool result = false;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myConnection.Open();
                    // ExecuteScalar gives null only when the query returns no rows, so any row
                    // makes this true, including one whose first column is database NULL, because
                    // that comes back as DBNull.Value rather than null.
                    result = (null == myCommand.ExecuteScalar()) ? false : true;
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Get the first row as (column name, value) pairs
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static object[,] GetColumnFields(string query)
        {
            ++AccQueryAnalyzer;
            object[,] fields = null;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                OleDbDataReader myDataReader = null;
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myConnection.Open();
                    // SingleRow lets the provider stop after one row; any further rows the query
                    // would return are not read.
                    myDataReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    if (myDataReader.Read())
                    {
                        // Row 0 of the array holds column names and row 1 the values, one column
                        // per field; for columns Id = 5 and Name = "a" the result is {{"Id",
                        // "Name"}, {5, "a"}}. When the query returns no row, fields stays null and
                        // null is returned.
                        fields = new object[2, myDataReader.FieldCount];
                        for (int i = 0; i < myDataReader.FieldCount; i++)
                        {
                            fields[0, i] = myDataReader.GetName(i);
                            fields[1, i] = myDataReader.GetValue(i);
                        }
                    }
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                    if (null != myDataReader)
                    {
                        myDataReader.Close();
                        myDataReader = null;
                    }
                }
                // The value is returned from inside the using block, after the finally block has
                // already released the connection and reader.
                return fields;
            }
        }

        /// <summary>
        /// get DataReader data
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static OleDbDataReader GetDataReader(string query)
        {
            ++AccQueryAnalyzer;
            // The connection is not wrapped in using here because it must stay open while the
            // caller reads.
            OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING);
            OleDbCommand myCommand = new OleDbCommand(query, myConnection);
            myConnection.Open();
            // CloseConnection ties the connection to the reader, so the caller owns the reader and
            // must close or dispose it to release the connection; if ExecuteReader throws, the
            // opened connection is not closed by this method.
            return myCommand.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// get SingleRow data
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static object[] SingleRow(string query)
        {
            ++AccQueryAnalyzer;
            object[] fields = null;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                OleDbDataReader myDataReader = null;
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myConnection.Open();
                    myDataReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    if (myDataReader.Read())
                    {
                        // The array has one slot per column of the first row, in column order;
                        // with no row it stays null, which is what the caller receives.
                        fields = new object[myDataReader.FieldCount];
                        for (int i = 0; i < myDataReader.FieldCount; i++)
                        {
                            fields[i] = myDataReader.GetValue(i);
                        }
                    }
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                    if (null != myDataReader)
                    {
                        myDataReader.Close();
                        myDataReader.Dispose();
                        myDataReader = null;
                    }
                }
            }
            return fields;
        }

        /// <summary>
        /// Execute Scalar
        /// </summary>
        /// <param name="query"></param>
        public static object ExecuteScalar(string query)
        {
            ++AccQueryAnalyzer;
            object result = null;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myConnection.Open();
                    // The raw first-column value is passed through: null when no row is returned,
                    // DBNull.Value when the stored value is NULL.
                    result = myCommand.ExecuteScalar();
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Execute NonQuery
        /// </summary>
        /// <param name="query"></param>
        public static void ExecuteNonQuery(string query)
        {
            ++AccQueryAnalyzer;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myConnection.Open();
                    // Any rows-affected count from ExecuteNonQuery is discarded here;
                    // ExecuteNonQueryReturnRowCount is the variant that returns it.
                    myCommand.ExecuteNonQuery();
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Execute NonQuery
        /// </summary>
        /// <param name="query"></param>
        /// <returns>row count</returns>
        public static int ExecuteNonQueryReturnRowCount(string query)
        {
            ++AccQueryAnalyzer;
            int result = 0;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myConnection.Open();
                    // For INSERT, UPDATE and DELETE this is the number of rows affected; for other
                    // statements ADO.NET reports -1.
                    result = myCommand.ExecuteNonQuery();
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        ///  Insert And Update; id above 0 updates, otherwise inserts and returns the new id
        /// </summary>
        /// <param name="query">sql like:</param>
        public static int InsertAndUpdate(string query, int id, string[] fieldsName, int[] fieldsSize, OleDbType[] oleDbTypes, object[] fieldsValue)
        {
            ++AccQueryAnalyzer;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    // Field parameters are added first, in array order, so their ? placeholders
                    // must come before any id placeholder in the query.
                    for (int i = 0; i < fieldsName.Length; i++)
                    {
                        myCommand.Parameters.Add("@" + fieldsName[i], oleDbTypes[i], fieldsSize[i], fieldsName[i]);
                        myCommand.Parameters[i].Value = fieldsValue[i];
                    }
                    // A positive id means update: the id is appended as the last parameter, so the
                    // query's final placeholder, typically in its WHERE clause, receives it. With
                    // id = 7 and fields Name and Age, the parameters bind as Name, Age, 7 and the
                    // method returns 7.
                    if (id > 0)
                    {
                        myCommand.Parameters.Add("@id", OleDbType.Integer, 4, "id");
                        myCommand.Parameters[fieldsName.Length].Value = id;
                    }
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    // Any id of zero or less is treated as an insert, and the new key is read back
                    // instead of the passed value being returned.
                    if (id < 1)
                    {
                        // The same command and still-open connection are reused because Jet
                        // reports @@IDENTITY per connection; after the connection closes, the
                        // generated key can no longer be read this way.
                        myCommand.CommandText = "SELECT @@IDENTITY";
                        // The cast needs the identity to come back as a boxed Int32; after
                        // inserting a row that receives AutoNumber 42, the method returns 42.
                        id = (int)myCommand.ExecuteScalar();
                    }
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
                return id;
            }
        }

        /// <summary>
        ///  Insert And Update
        /// </summary>
        /// <param name="query">sql like:</param>
        /// <param name="identityName">Identity Name</param>
        /// <param name="identityValue">Identity Value</param>
        /// <returns>Return Identity Name</returns>
        public static int InsertAndUpdate(string query, string identityName, int identityValue, string[] fieldsName, int[] fieldsSize, OleDbType[] oleDbTypes, object[] fieldsValue)
        {
            ++AccQueryAnalyzer;
            using (OleDbConnection myConnection = new OleDbConnection(CONNECTIONSTRING))
            {
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    for (int i = 0; i < fieldsName.Length; i++)
                    {
                        myCommand.Parameters.Add("@" + fieldsName[i], oleDbTypes[i], fieldsSize[i], fieldsName[i]);
                        myCommand.Parameters[i].Value = fieldsValue[i];
                    }
                    // Works like the other InsertAndUpdate, except the key parameter is named
                    // after identityName; because binding is positional, that name does not affect
                    // which placeholder it fills, which is still the last one.
                    if (identityValue > 0)
                    {
                        myCommand.Parameters.Add("@" + identityName, OleDbType.Integer, 4, identityName);
                        myCommand.Parameters[fieldsName.Length].Value = identityValue;
                    }
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    if (identityValue < 1)
                    {
                        myCommand.CommandText = "SELECT @@IDENTITY";
                        // A value of zero or less is replaced by the key generated by the insert,
                        // read on the same connection before it closes.
                        identityValue = (int)myCommand.ExecuteScalar();
                    }
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
                return identityValue;
            }
        }

        /// <summary>
        /// Maps the runtime type of a value to an OleDbType by checking the types in a fixed order
        /// and returning the first match. For example 3.5f gives Single, 3.5 gives Double and
        /// (byte)1 gives TinyInt. Null, a char or any other unlisted type matches none of the
        /// checks and falls through to PropVariant.
        /// </summary>
        private static OleDbType GetDbType(object oValue)
        {
            // An is check matches only the exact boxed value type here, so an Int32 is not
            // reported as Int64 or Decimal even though it would fit them.
            if (oValue is System.Int32)
                return System.Data.OleDb.OleDbType.Integer;
            if (oValue is System.Int16)
                return System.Data.OleDb.OleDbType.SmallInt;
            if (oValue is System.Decimal)
                return System.Data.OleDb.OleDbType.Decimal;
            if (oValue is System.Int64)
                return System.Data.OleDb.OleDbType.BigInt;
            if (oValue is System.Single)
                return System.Data.OleDb.OleDbType.Single;
            if (oValue is System.Double)
                return System.Data.OleDb.OleDbType.Double;
            if (oValue is System.DateTime)
                return System.Data.OleDb.OleDbType.Date;
            if (oValue is System.String)
                return System.Data.OleDb.OleDbType.VarChar;
            if (oValue is System.Boolean)
                return System.Data.OleDb.OleDbType.Boolean;
            if (oValue is byte)
                return System.Data.OleDb.OleDbType.TinyInt;
            // Reached for null as well, because "is" is false for a null reference.
            return System.Data.OleDb.OleDbType.PropVariant;
        }

        /// <summary>
        /// Get the record count from the given database file
        /// Default: /App_Data/dat.mdb
        /// </summary>
        /// <param name="query"></param>
        /// <param name="databasePath">mapping path</param>
        /// <returns></returns>
        public static int GetRecordCount(string query, string databasePath)
        {
            ++AccQueryAnalyzer;
            int result = 0;
            // As in the other path overload, databasePath must be a physical file path because it
            // is appended unchanged to the provider prefix.
            using (OleDbConnection myConnection = new OleDbConnection(DATABASE_PROVIDER + databasePath))
            {
                try
                {
                    OleDbCommand myCommand = new OleDbCommand(query, myConnection);
                    myCommand.Parameters.Add("@query", OleDbType.VarChar, query.Length, "query");
                    myCommand.Parameters[0].Value = query;
                    myConnection.Open();
                    // Same rule as the default-database GetRecordCount: the first value must be a
                    // boxed Int32, otherwise the cast throws.
                    result = (int)myCommand.ExecuteScalar();
                }
                finally
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return result;
        }
    }
}
