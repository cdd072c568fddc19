/*
 * Provides static SQL Server data-access helpers built on ADO.NET, in two families. The
 * query-string methods send raw SQL text as the single parameter @query of the stored procedure
 * sp_CustomProc. The parameterized methods take a procedure name and the parallel arrays
 * columnNames, values, sizes and sqlDbTypes, which are read together by index. Each call creates
 * its own connection from CONNECTIONSTRING, bumps the shared SqlQueryAnalyzer counter, and closes
 * the connection in a finally block, so no connection outlives a call. GetDataRow calls
 * GetDataRows, which calls GetDataTable, which calls GetDataSet. The XML-driven methods build the
 * parallel arrays from a procedure description file and then hand off to UpdateReturnDataSet or
 * UpdateReturnInteger.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace WebUti
{
	/// <SUMMARY>
	/// SqlDatabase.cs SQL操作
	/// </SUMMARY>
	public class SqlDatabase
	{
		#region SELF
		
		public const int MaximalChars = 320000;
		
		/// <summary>
		/// Read once, when the class is first used. Index 1 is a position in the configured
		/// connection strings collection, not a name, so adding or reordering entries, inherited
		/// ones included, changes which database every method uses.
		/// </summary>
		public static readonly string CONNECTIONSTRING = ConfigurationManager.ConnectionStrings[1].ToString();
		/// <summary>
		/// Shared call counter, incremented once per database method call. GetDataSets counts once
		/// for the whole batch, and ColumnProperty never increments it. Being a byte, it wraps from
		/// 255 back to 0.
		/// </summary>
		public static byte SqlQueryAnalyzer = 0;
		
		const string SP_CUSTOM_PROC_NAME = "sp_CustomProc";
		const string SP_CUSTOM_PROC_PARM = "query";
		
		/// <SUMMARY>
		/// 把两个SQL语句合并起来（AND关系）
		/// 如：AppendSqlQuery("item.name = 'sample'","item.createTime >= '2005-06-12'")
		/// 返回item.name = 'sample' AND item.createTime >= '2005-06-12'
		/// </SUMMARY>
		public static string AppendSqlQuery(string old_query, string new_query)
		{
			// A null or empty first condition returns the second one unchanged, so the first
			// condition built never starts with AND. ("", "a=1") gives "a=1" and ("a=1", "b=2")
			// gives "a=1 AND b=2". The second argument is not checked, so ("a=1", "") gives "a=1
			// AND ".
			if ( string.IsNullOrEmpty(old_query) ) return new_query;
			return old_query + " AND " + new_query;
		}
		
		/// <SUMMARY>
		/// 把两个SQL语句合并起来（可以自订逻辑运算符）
		/// 如：AppendSqlQuery("item.name = 'sample'","AND","item.createTime >= '2005-06-12'")
		/// 返回item.name = 'sample' AND item.createTime >= '2005-06-12'
		/// </SUMMARY>
		public static string AppendSqlQuery(string old_query, string logicalOperator, string new_query)
		{
			if ( string.IsNullOrEmpty(old_query) ) return new_query;
			// Same rule with the operator supplied by the caller. ("a=1", "OR", "b=2") gives "a=1
			// OR b=2".
			return old_query + " " + logicalOperator + " " + new_query;
		}
		
		
		/// <SUMMARY>
		/// 获得查询结果的第一数据行
		/// </SUMMARY>
		public static DataRow GetDataRow(string query)
		{
			// The rows come from the first table of the result, so the query must return at least
			// one result set. Tables[0] is read without a check.
			DataRowCollection rows = GetDataRows(query);
			return ( rows.Count > 0 ? rows[0] : null );  //无记录时返回 null
		}
		
		/// <SUMMARY>
		/// 获得查询结果的第一数据行 通过指定Stored Procedure/ColumnNames/Values/Sizes/SqlDbTypes参数传递方式
		/// </SUMMARY>
		public static DataRow GetDataRow(string spName, string[] columnNames, object[] values, int[] sizes, SqlDbType[] sqlDbTypes)
		{
			DataRowCollection rows = GetDataRows(spName, columnNames, values, sizes, sqlDbTypes);
			return ( rows.Count > 0 ? rows[0] : null );  //无记录时返回 null
		}
		
		/// <SUMMARY>
		/// 获得查询结果数据集合
		/// </SUMMARY>
		public static DataRowCollection GetDataRows(string query)
		{
			return ( GetDataTable(query).Rows );
		}
		
		/// <SUMMARY>
		/// 获得查询结果数据集合 通过指定Stored Procedure/ColumnNames/Values/Sizes/SqlDbTypes参数传递方式
		/// </SUMMARY>
		public static DataRowCollection GetDataRows(string spName, string[] columnNames, object[] values, int[] sizes, SqlDbType[] sqlDbTypes)
		{
			return ( GetDataTable(spName, columnNames, values, sizes, sqlDbTypes).Rows );
		}
		
		/// <SUMMARY>
		/// 获得查询结果数据表
		/// </SUMMARY>
		public static DataTable GetDataTable(string query)
		{
			// The query must produce at least one result set, because Tables[0] is read without a
			// check.
			return ( GetDataSet(query).Tables[0] );
		}
		
		/// <SUMMARY>
		/// 获得查询结果数据表 通过指定Stored Procedure/ColumnNames/Values/Sizes/SqlDbTypes参数传递方式
		/// </SUMMARY>
		public static DataTable GetDataTable(string spName, string[] columnNames, object[] values, int[] sizes, SqlDbType[] sqlDbTypes)
		{
			return ( GetDataSet(spName, columnNames, values, sizes, sqlDbTypes).Tables[0] );
		}
		
		/// <SUMMARY>
		/// 获得查询结果数据表集合
		/// </SUMMARY>
		public static DataTableCollection GetDataTables(string query)
		{
			return ( GetDataSet(query).Tables );
		}
		
		/// <SUMMARY>
		/// 获得查询结果数据表集合 通过指定Stored Procedure/ColumnNames/Values/Sizes/SqlDbTypes参数传递方式
		/// </SUMMARY>
		public static DataTableCollection GetDataTables(string spName, string[] columnNames, object[] values, int[] sizes, SqlDbType[] sqlDbTypes)
		{
			return ( GetDataSet(spName, columnNames, values, sizes, sqlDbTypes).Tables );
		}
		
		/// <SUMMARY>
		/// 获得数据集
		/// </SUMMARY>
		public static DataSet GetDataSet(string query)
		{
			// Of all the query methods, only this overload calls DateTimeUtil.LeaseExpire first,
			// so it runs on every query-string read through GetDataRow, GetDataRows, GetDataTable
			// and GetDataTables, but not on the parameterized path.
			DateTimeUtil.LeaseExpire();
			SqlQueryAnalyzer++;
			DataSet ds = new DataSet();
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				try {
					SqlCommand cmd = new SqlCommand(SP_CUSTOM_PROC_NAME, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					// The VarChar size is set to the exact length of the query, so a null query
					// throws at query.Length before any connection is opened.
					cmd.Parameters.Add(new SqlParameter("@" + SP_CUSTOM_PROC_PARM, SqlDbType.VarChar, query.Length, SP_CUSTOM_PROC_PARM));
					cmd.Parameters[0].Value = query;
					SqlDataAdapter adp = new SqlDataAdapter(cmd);
					// There is no conn.Open here: Fill opens a closed connection itself and closes
					// it again when done. The methods that call ExecuteScalar or ExecuteReader
					// must open it explicitly.
					adp.Fill(ds);
				} finally {
					// The explicit Close and Dispose run whether or not Fill throws. Any exception
					// still reaches the caller after the connection is released.
					conn.Close();
					conn.Dispose();
				}
			}
			return ( ds );
		}
		
		/// <SUMMARY>
		/// 获得数据集 通过指定Stored Procedure/ColumnNames/Values/Sizes/SqlDbTypes参数传递方式
		/// </SUMMARY>
		public static DataSet GetDataSet(string spName, string[] columnNames, object[] values, int[] sizes, SqlDbType[] sqlDbTypes)
		{
			SqlQueryAnalyzer++;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				DataSet ds = new DataSet();
				try {
					SqlCommand cmd = new SqlCommand(spName, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					// All four arrays are indexed up to columnNames.Length, so values, sizes and
					// sqlDbTypes must each be at least that long. For example, columnNames
					// {"id","name"}, sizes {4,50}, sqlDbTypes {Int, NVarChar} and values {5,"x"}
					// send @id=5 and @name='x'.
					int columnLength = columnNames.Length;
					for ( int i = 0; i < columnLength; i++ )
					{
						cmd.Parameters.Add(new SqlParameter("@" + columnNames[i], sqlDbTypes[i], sizes[i], columnNames[i]));
						// Parameters[i] is the one just added, because the collection starts empty
						// and parameters are appended in array order.
						cmd.Parameters[i].Value = values[i];
					}
					SqlDataAdapter adp = new SqlDataAdapter(cmd);
					adp.Fill(ds);
				} finally {
					conn.Close();
					conn.Dispose();
				}
				return ( ds );
			}
		}
		
		/// <SUMMARY>
		/// 执行查询，并返回查询所返回的结果集中第一行第一列的数据，所有其它的列和行将被忽略
		/// 如使用存储过程：SET NOCOUNT ON
		/// </SUMMARY>
		public static object ExecuteScalar(string query)
		{
			SqlQueryAnalyzer++;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				try {
					SqlCommand cmd = new SqlCommand(SP_CUSTOM_PROC_NAME, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.Add(new SqlParameter("@" + SP_CUSTOM_PROC_PARM, SqlDbType.VarChar, query.Length, SP_CUSTOM_PROC_PARM));
					cmd.Parameters[0].Value = query;
					conn.Open();
					// Returns the first column of the first row, or null when there are no rows.
					// Returning inside try still runs the finally block.
					return ( cmd.ExecuteScalar() );
				} finally {
					conn.Close();
					conn.Dispose();
				}
			}
		}
		
		/// <SUMMARY>
		/// 执行带参数的查询 (参数名 @ColumnNames)，返回第一行第一列的数据，无记录时返回 null
		/// </SUMMARY>
		public static object ExecuteScalar(string query, string[] columnNames, object[] values)
		{
			SqlQueryAnalyzer++;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				try {
					// Unlike the other overload, the text here is executed directly as command
					// text rather than through sp_CustomProc. Each value is bound as @ plus its
					// column name, with its SQL type inferred from the .NET value.
					SqlCommand cmd = new SqlCommand(query, conn);
					for ( int i = 0; i < columnNames.Length; i++ )
						cmd.Parameters.AddWithValue("@" + columnNames[i], values[i]);
					conn.Open();
					return ( cmd.ExecuteScalar() );
				} finally {
					conn.Close();
					conn.Dispose();
				}
			}
		}
		
		/// <SUMMARY>
		/// 查询是否存在 通过指定Stored Procedure/ColumnNames/Values/Sizes/SqlDbTypes参数传递方式
		/// </SUMMARY>
		public static bool IsExists(string spName, string[] columnNames, object[] values, int[] sizes, SqlDbType[] sqlDbTypes)
		{
			SqlQueryAnalyzer++;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				try {
					SqlCommand cmd = new SqlCommand(spName, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					int columnLength = columnNames.Length;
					for ( int i = 0; i < columnLength; i++ )
					{
						cmd.Parameters.Add(new SqlParameter("@" + columnNames[i], sqlDbTypes[i], sizes[i], columnNames[i]));
						cmd.Parameters[i].Value = values[i];
					}
					conn.Open();
					// Any returned row counts as existing, even one whose first column is NULL,
					// because that comes back as DBNull rather than null. Only an empty result
					// gives false.
					return ( null != cmd.ExecuteScalar() );
				} finally {
					conn.Close();
					conn.Dispose();
				}
			}
		}
		
		/// <SUMMARY>
		/// 执行非查询命令，返回受影响的记录行数 通过指定Query 传递方式
		/// </SUMMARY>
		public static int ExecuteNonQuery(string query)
		{
			SqlQueryAnalyzer++;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				try {
					SqlCommand cmd = new SqlCommand(SP_CUSTOM_PROC_NAME, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.Add(new SqlParameter("@" + SP_CUSTOM_PROC_PARM, SqlDbType.VarChar, query.Length, SP_CUSTOM_PROC_PARM));
					// This return-value parameter sits at index 1, after @query. The method's
					// result is whatever sp_CustomProc returns, not the driver's affected-row
					// count.
					cmd.Parameters.Add(new SqlParameter("ReturnValue", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, 0, 0, "", DataRowVersion.Default, null));
					cmd.UpdatedRowSource = UpdateRowSource.OutputParameters;
					cmd.Parameters[0].Value = query;
					conn.Open();
					cmd.ExecuteNonQuery();
					// The return value is read only after ExecuteNonQuery, because a return-value
					// parameter is filled once the command completes.
					int returnValue = (int)cmd.Parameters[1].Value;
					return ( returnValue );
				} finally {
					conn.Close();
					conn.Dispose();
				}
			}
		}
		
		/// <SUMMARY>
		/// 执行非查询命令，返回受影响的记录行数 通过指定Query 传递方式 返回行数
		/// </SUMMARY>
		public static int ExecuteNonQueryReturnRowCount(string query)
		{
			SqlQueryAnalyzer++;
			int rowCount = 0;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				try {
					SqlCommand cmd = new SqlCommand(SP_CUSTOM_PROC_NAME, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.Add(new SqlParameter("@" + SP_CUSTOM_PROC_PARM, SqlDbType.VarChar, query.Length, SP_CUSTOM_PROC_PARM));
					cmd.UpdatedRowSource = UpdateRowSource.None;
					cmd.Parameters[0].Value = query;
					conn.Open();
					// Here the result is the driver's affected-row count, unlike ExecuteNonQuery,
					// which reports the procedure's return value. The count depends on whether the
					// procedure sets NOCOUNT.
					rowCount = cmd.ExecuteNonQuery();
				} finally {
					conn.Close();
					conn.Dispose();
				}
			}
			return rowCount;
		}
		
		/// <SUMMARY>
		/// 获取SQL查询语句返回单行的值
		/// </SUMMARY>
		public static object[] SingleRow(string query)
		{
			SqlQueryAnalyzer++;
			object[] values = null;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				SqlDataReader dr = null;
				try {
					SqlCommand cmd = new SqlCommand(SP_CUSTOM_PROC_NAME, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.Add(new SqlParameter("@" + SP_CUSTOM_PROC_PARM, SqlDbType.VarChar, query.Length, SP_CUSTOM_PROC_PARM));
					cmd.Parameters[0].Value = query;
					conn.Open();
					// SingleRow tells the provider that only one row is wanted, and the code reads
					// at most the first row.
					dr = cmd.ExecuteReader(CommandBehavior.SingleRow);
					if ( dr.Read() )
					{
						// One array slot per column, in column order. The result stays null when
						// the query returns no rows.
						values = new object[dr.FieldCount];
						for ( int i = 0; i < dr.FieldCount; i++ )
							values[i] = dr.GetValue(i);
					}
				} finally {
					conn.Close();
					conn.Dispose();
					if ( dr != null )
					{
						dr.Close();
						dr.Dispose();
						dr = null;
					}
				}
			}
			return ( values );
		}
		
		/// <SUMMARY>
		/// 获取SQL查询语句返回列与行的值集合
		/// </SUMMARY>
		public static System.Object[,] GetColumnFields(string query)
		{
			SqlQueryAnalyzer++;
			System.Object[,] a_column_fields = null;
			using ( SqlConnection a_db_connection = new SqlConnection(CONNECTIONSTRING) )
			{
				SqlDataReader a_data_reader = null;
				try {
					SqlCommand a_db_command = new SqlCommand(SP_CUSTOM_PROC_NAME, a_db_connection);
					a_db_command.CommandType = CommandType.StoredProcedure;
					a_db_command.Parameters.Add(new SqlParameter("@" + SP_CUSTOM_PROC_PARM, SqlDbType.VarChar, query.Length, SP_CUSTOM_PROC_PARM));
					a_db_command.Parameters[0].Value = query;
					a_db_connection.Open();						
					a_data_reader = a_db_command.ExecuteReader(CommandBehavior.SingleRow);						
	                if ( a_data_reader.Read() )
					{
						//构建两列字段数据行							
						a_column_fields = new System.Object[2, a_data_reader.FieldCount];
						int i = 0;
						while ( i < a_data_reader.FieldCount )  //指定列数的默认循环
						{
							a_column_fields[0, i] = a_data_reader.GetName(i);
							a_column_fields[1, i] = a_data_reader.GetValue(i);
							i++;
						}
					}
				} finally {
					a_db_connection.Close();
					a_db_connection.Dispose();
					if ( a_data_reader != null )
					{
						a_data_reader.Close();
						a_data_reader = null;
					}
				}
				return ( a_column_fields );
			}
		}
		
		/// <SUMMARY>
		/// 更新并返回Identity通过指定Stored Procedure/ColumnNames/Values/Sizes/SqlDbTypes参数传递方式
		/// </SUMMARY>
		public static int UpdateReturnInteger(string spName, string outputColumnName, string[] columnNames, object[] values, int[] sizes, SqlDbType[] sqlDbTypes)
		{
			SqlQueryAnalyzer++;
			// With no name given, the output parameter becomes @identity.
			if ( string.IsNullOrEmpty(outputColumnName) ) outputColumnName = "identity";
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				
				try {
					SqlCommand cmd = new SqlCommand(spName, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					int columnLength = columnNames.Length;
					int i = 0;					
					for ( ; i < columnLength; i++ )
						cmd.Parameters.Add(new SqlParameter("@" + columnNames[i], sqlDbTypes[i], sizes[i], columnNames[i]));						
					// The output parameter is appended after all the inputs, so it sits at index
					// columnLength. With two inputs it is Parameters[2], which is the index read
					// back after execution.
					cmd.Parameters.Add(new SqlParameter("@" + outputColumnName, SqlDbType.Int, 4, ParameterDirection.Output, false, 0, 0, outputColumnName, DataRowVersion.Default, null));
					i = 0;
					for ( ; i < columnLength; i++ )
						cmd.Parameters[i].Value = values[i];
					conn.Open();						
					cmd.ExecuteNonQuery();
					// The procedure must set the output parameter to an integer: a NULL output
					// cannot be cast to int.
					return ( (int)cmd.Parameters[columnLength].Value );						
				} finally {
					conn.Close();
					conn.Dispose();
				}
			}
		}
		
		/// <SUMMARY>
		/// 执行并且返回数据集 通过指定Stored Procedure/ColumnNames/Values/Sizes/SqlDbTypes参数传递方式
		/// </SUMMARY>
		public static DataSet UpdateReturnDataSet(string spName, string[] columnNames, object[] values, int[] sizes, SqlDbType[] sqlDbTypes)
		{
			SqlQueryAnalyzer++;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				DataSet ds = new DataSet();
				try {
					// Builds and fills the command exactly like the parameterized GetDataSet, but
					// without the DateTimeUtil call.
					SqlCommand cmd = new SqlCommand(spName, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					int columnLength = columnNames.Length;
					int i = 0;
					for ( ; i < columnLength; i++ )
					{
						cmd.Parameters.Add(new SqlParameter("@" + columnNames[i], sqlDbTypes[i], sizes[i], columnNames[i]));
						cmd.Parameters[i].Value = values[i];
					}
					SqlDataAdapter adp = new SqlDataAdapter(cmd);
					adp.Fill(ds);
				} finally {
					conn.Close();
					conn.Dispose();
				}
				return ( ds );
			}
		}
		
		/// <SUMMARY>
		/// 成批获得查询结果数据集 通过存储过程传递方式
		/// </SUMMARY>
		public static DataSet[] GetDataSets(params string[] spNames)
		{
			SqlQueryAnalyzer++;
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				// All procedures share one connection and run in array order, each filling its own
				// DataSet, so dss[i] belongs to spNames[i]. No procedure parameters are sent. An
				// empty list returns an empty array.
				int spLength = spNames.Length;
				DataSet[] dss = new DataSet[spLength];
				try {
					for ( int i = 0; i < spLength; i++ )
					{
						dss[i] = new DataSet();
						SqlCommand cmd = new SqlCommand(spNames[i], conn);
						cmd.CommandType = CommandType.StoredProcedure;
						SqlDataAdapter adp = new SqlDataAdapter(cmd);
						adp.Fill(dss[i]);
					}
				} finally {
					conn.Close();
					conn.Dispose();
				}
				return ( dss );
			}
		}
		
		/// <SUMMARY>
		/// SQL SERVER 数据类型转换
		/// </SUMMARY>
		public static SqlDbType ConvertSqlDbType(string sqlDbTypeName)
		{
			// Lower-casing makes the match case-insensitive, so "INT" and "int" both map to Int.
			// Both numeric and decimal map to Decimal. Any name not listed, such as xml or date,
			// falls back to NVarChar. A null name throws.
			switch ( sqlDbTypeName.ToLower() )
			{
				case "int":
					return SqlDbType.Int;
				case "tinyint":
					return SqlDbType.TinyInt;
				case "bit":
					return SqlDbType.Bit;
				case "money":  //金额
					return SqlDbType.Money;
				case "numeric":
					return SqlDbType.Decimal;				
				case "bigint":
					return SqlDbType.BigInt;
				case "binary":
					return SqlDbType.Binary;
				case "datetime":
					return SqlDbType.DateTime;
				case "decimal":
					return SqlDbType.Decimal;
				case "float":
					return SqlDbType.Float;
				case "image":
					return SqlDbType.Image;
				case "real":
					return SqlDbType.Real;
				case "smalldatetime":
					return SqlDbType.SmallDateTime;
				case "smallint":
					return SqlDbType.SmallInt;
				case "smallmoney":  //小金额
					return SqlDbType.SmallMoney;
				case "sql_variant":
					return SqlDbType.Variant;
				case "timestamp":
					return SqlDbType.Timestamp;
				case "uniqueidentifier":
					return SqlDbType.UniqueIdentifier;
				case "varbinary":
					return SqlDbType.VarBinary;
				case "text":
					return SqlDbType.Text;
				case "ntext":
					return SqlDbType.NText;
				case "char":
					return SqlDbType.Char;
				case "nchar":
					return SqlDbType.NChar;
				case "varchar":
					return SqlDbType.VarChar;
				case "nvarchar":
					return SqlDbType.NVarChar;
				default:
					return SqlDbType.NVarChar;
			}
		}
		
		/// <SUMMARY>
		/// 获得Post数据
		/// </SUMMARY>
		public static object GetPostData(string sqlDbTypeName, string columnName)
		{
			// Form returns null when the field was not posted, and a null is never a string, so
			// only a missing field takes the default branch. A field posted with an empty value
			// skips the defaults and goes to parsing, where int.Parse("") throws FormatException.
			string postData = Utility.Context.Request.Form[columnName];
			if ( ! ( postData is string ) )  //当 POSTDATA为空时 自建立返回：数值为 0，bit 为 false，日期为 NULL，文本为空
			{
				switch ( sqlDbTypeName.ToLower() )
				{
					case "int": case "tinyint": case "money": case "numeric": case "bigint": case "decimal": case "float": case "real": case "smallint": case "smallmoney":
						// Numeric defaults come back as the string "0", not a number, while bit
						// defaults to a real bool.
						return "0";
					case "bit":
						return false;
					case "datetime": case "smalldatetime":
						return DBNull.Value;
					default:
						return "";
				}
			}
			// Parse uses the server's current culture, so decimal separators and date formats
			// follow its settings. For bit, bool.Parse accepts only "true" or "false" in any case,
			// not "1". Types such as varchar, text or uniqueidentifier return the raw string.
			switch ( sqlDbTypeName.ToLower() )
			{
				case "int":
					return int.Parse(postData);
				case "tinyint":
					return byte.Parse(postData);
				case "bit":
					return bool.Parse(postData);
				case "money":  //金额
					return decimal.Parse(postData);
				case "numeric":
					return decimal.Parse(postData);				
				case "bigint":
					return long.Parse(postData);
				case "datetime":
					return DateTime.Parse(postData);
				case "decimal":
					return decimal.Parse(postData);
				case "float":
					return double.Parse(postData);
				case "real":
					return float.Parse(postData);
				case "smalldatetime":
					return DateTime.Parse(postData);
				case "smallint":
					return short.Parse(postData);
				case "smallmoney":  //小金额
					return decimal.Parse(postData);
				default:
					return postData;
			}
		}
		
		/// <SUMMARY>
		/// 调试POST过来的数据列值
		/// </SUMMARY>
		/// <PARAM name="isPostDebugMode">是否开启调试模式</PARAM>
		public static void DebugPostColumnView(string isPostDebugMode)
		{
			// An empty argument falls back to the posted isPostDebugMode field, and any non-empty
			// value turns the listing on.
			if ( string.IsNullOrEmpty(isPostDebugMode) ) isPostDebugMode = Utility.Context.Request.Form["isPostDebugMode"];
			if ( !string.IsNullOrEmpty(isPostDebugMode) )
			{
				System.Collections.Specialized.NameValueCollection postColumn = Utility.Context.Request.Form;
				for ( int i = 0; i < postColumn.AllKeys.Length; i++ )
				{
					string columnKey = Utility.Context.Server.HtmlEncode(postColumn.AllKeys[i]);
					// Values made only of digits produce an int declaration, and everything else a
					// String one. For id=42 and title=Hi the output is int id =
					// int.Parse(Request.Form["id"]); and String title = Request.Form["title"];,
					// each followed by the encoded value in grey.
					if ( System.Text.RegularExpressions.Regex.IsMatch(postColumn[i], @"^\d+$") )
						Utility.Context.Response.Write("int " + columnKey + " = int.Parse(Request.Form[\"" + columnKey + "\"]);");
					else
						Utility.Context.Response.Write("String " + columnKey + " = Request.Form[\"" + columnKey + "\"];");
					Utility.Context.Response.Write("//\u3000<font color=\"#888888\">(" + Utility.Context.Server.HtmlEncode(postColumn[i]) + ")</font><br />");
				}
				// Ends the response after the listing, so nothing the page would have written
				// after this call is sent.
				Utility.Context.Response.End();
			}
		}
		
		/// <SUMMARY>
		/// 更新并返回数据集 通过存储过程/POST传递方式 参数
		/// </SUMMARY>
		public static DataSet ExecuteStoreProcedureReturnDataSet(string storeProcedureXmlPath)
		{
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			// The path is mapped relative to the web application, so storeProcedureXmlPath must be
			// a virtual path.
			xmlDoc.Load(Utility.Context.Server.MapPath(storeProcedureXmlPath));
			System.Xml.XmlElement xe = xmlDoc.DocumentElement;
			System.Xml.XmlNodeList xnl = xe.ChildNodes;
			// The procedure name is taken from the root element's first attribute, whatever that
			// attribute is called.
			string procedureName = xe.Attributes[0].Value.Trim();
			int length = xnl.Count;
			string[] columnNames = new string[length];
			object[] values = new object[length];
			int[] sizes = new int[length];
			SqlDbType[] sqlDbTypes = new SqlDbType[length];
			for ( int i = 0; i < length; i++ )
			{
				// Every child node of the root is treated as one parameter and must contain
				// columnName, size and sqlDbType elements, read by element name. A child with
				// sqlDbType int, size 4 and columnName id becomes @id, typed Int, with size 4 and
				// a value parsed from Form["id"].
				string columnName = xnl[i]["columnName"].InnerText.Trim();
				string size = xnl[i]["size"].InnerText.Trim();
				string sqlDbType = xnl[i]["sqlDbType"].InnerText.Trim();
				columnNames[i] = columnName;
				// The value comes from the posted field with the same name as the parameter,
				// converted or defaulted by GetPostData.
				values[i] = SqlDatabase.GetPostData(sqlDbType, columnName);
				sizes[i] = int.Parse(size);
				sqlDbTypes[i] = SqlDatabase.ConvertSqlDbType(sqlDbType);
			}
			// The arrays are parallel by XML child order, which is also the order in which the
			// procedure's parameters are added.
			return ( SqlDatabase.UpdateReturnDataSet(procedureName, columnNames, values, sizes, sqlDbTypes) );
		}
		
		/// <SUMMARY>
		/// 更新并返回数据集 通过存储过程/Values传递方式 参数
		/// </SUMMARY>
		public static DataSet ExecuteStoreProcedureReturnDataSet(string storeProcedureXmlPath, object[] values)
		{
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.Load(Utility.Context.Server.MapPath(storeProcedureXmlPath));
			System.Xml.XmlElement xe = xmlDoc.DocumentElement;
			System.Xml.XmlNodeList xnl = xe.ChildNodes;
			string procedureName = xe.Attributes[0].Value.Trim();
			int length = xnl.Count;
			string[] columnNames = new string[length];
			int[] sizes = new int[length];
			SqlDbType[] sqlDbTypes = new SqlDbType[length];
			for ( int i = 0; i < length; i++ )
			{
				// No values are read here: the caller's array is matched to the parameters by XML
				// child order, so it must have at least as many entries as there are children.
				string columnName = xnl[i]["columnName"].InnerText.Trim();
				string size = xnl[i]["size"].InnerText.Trim();
				string sqlDbType = xnl[i]["sqlDbType"].InnerText.Trim();
				columnNames[i] = columnName;
				sizes[i] = int.Parse(size);
				sqlDbTypes[i] = SqlDatabase.ConvertSqlDbType(sqlDbType);
			}
			return ( SqlDatabase.UpdateReturnDataSet(procedureName, columnNames, values, sizes, sqlDbTypes) );
		}
		
		/// <SUMMARY>
		/// 更新并返回Identity 通过存储过程/POST传递方式 参数
		/// </SUMMARY>
		public static int ExecuteStoreProcedureReturnInteger(string identityName, string storeProcedureXmlPath)
		{
			// Defaults to "identity" so that the output parameter is @identity.
			// UpdateReturnInteger would apply the same default.
			if ( string.IsNullOrEmpty(identityName) ) identityName = "identity";
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.Load(Utility.Context.Server.MapPath(storeProcedureXmlPath));
			System.Xml.XmlElement xe = xmlDoc.DocumentElement;
			System.Xml.XmlNodeList xnl = xe.ChildNodes;
			string procedureName = xe.Attributes[0].Value.Trim();
			int length = xnl.Count;
			string[] columnNames = new string[length];
			object[] values = new object[length];
			int[] sizes = new int[length];
			SqlDbType[] sqlDbTypes = new SqlDbType[length];
			for ( int i = 0; i < length; i++ )
			{
				string columnName = xnl[i]["columnName"].InnerText.Trim();
				string size = xnl[i]["size"].InnerText.Trim();
				string sqlDbType = xnl[i]["sqlDbType"].InnerText.Trim();
				columnNames[i] = columnName;
				values[i] = SqlDatabase.GetPostData(sqlDbType, columnName);
				sizes[i] = int.Parse(size);
				sqlDbTypes[i] = SqlDatabase.ConvertSqlDbType(sqlDbType);
			}
			// Returns the value of the output parameter named by identityName once the procedure
			// has run.
			return ( SqlDatabase.UpdateReturnInteger(procedureName, identityName, columnNames, values, sizes, sqlDbTypes) );
		}
		
		/// <SUMMARY>
		/// 更新并返回Identity 通过存储过程/Values传递方式 参数
		/// </SUMMARY>
		public static int ExecuteStoreProcedureReturnInteger(string identityName, string storeProcedureXmlPath, object[] values)
		{
			if ( string.IsNullOrEmpty(identityName) ) identityName = "identity";
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.Load(Utility.Context.Server.MapPath(storeProcedureXmlPath));
			System.Xml.XmlElement xe = xmlDoc.DocumentElement;
			System.Xml.XmlNodeList xnl = xe.ChildNodes;
			string procedureName = xe.Attributes[0].Value.Trim();
			int length = xnl.Count;
			string[] columnNames = new string[length];
			int[] sizes = new int[length];
			SqlDbType[] sqlDbTypes = new SqlDbType[length];
			for ( int i = 0; i < length; i++ )
			{
				string columnName = xnl[i]["columnName"].InnerText.Trim();
				string size = xnl[i]["size"].InnerText.Trim();
				string sqlDbType = xnl[i]["sqlDbType"].InnerText.Trim();
				columnNames[i] = columnName;
				sizes[i] = int.Parse(size);
				sqlDbTypes[i] = SqlDatabase.ConvertSqlDbType(sqlDbType);
			}
			// Same handoff as the POST overload, except that the caller's values are matched to
			// the XML children by order.
			return ( SqlDatabase.UpdateReturnInteger(procedureName, identityName, columnNames, values, sizes, sqlDbTypes) );
		}
		
		/// <summary>
		/// Fills the names and SQL Server type names of the query's columns. The type names, such
		/// as int or nvarchar, are in the form ConvertSqlDbType accepts. Both arrays are sized from
		/// FieldCount, but they are filled only when at least one row comes back, otherwise every
		/// entry stays null. This method does not touch SqlQueryAnalyzer.
		/// </summary>
		public static void ColumnProperty(string query, out string[] columnNames, out string[] dataTypeName)
		{
			using ( SqlConnection conn = new SqlConnection(CONNECTIONSTRING) )
			{
				SqlDataReader dataReader = null;
				try {
					SqlCommand cmd = new SqlCommand(SP_CUSTOM_PROC_NAME, conn);
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.Add(new SqlParameter("@" + SP_CUSTOM_PROC_PARM, SqlDbType.VarChar, query.Length, SP_CUSTOM_PROC_PARM));
					cmd.Parameters[0].Value = query;
					conn.Open();
					dataReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
					int fieldCount = dataReader.FieldCount;
					columnNames = new string[fieldCount];
					dataTypeName = new string[fieldCount];
					if ( dataReader.Read() )
					{
						for ( int i = 0; i < dataReader.FieldCount; i++ )
						{
							columnNames[i] = dataReader.GetName(i);
							dataTypeName[i] = dataReader.GetDataTypeName(i);
						}
					}
				} finally {
					conn.Close();
					conn.Dispose();
					if ( dataReader != null )
					{
						dataReader.Close();
						dataReader = null;
					}
				}
			}
		}
		#endregion
	}
}
