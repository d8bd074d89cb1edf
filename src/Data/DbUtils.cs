/*
 * Runs the module's SQL on MariaDB through MySqlConnector. Every query and command ends in
 * Execute, which takes a connection from DbConnectionScope.Use, rewrites the text with
 * SqlServerDialect.Rewrite and copies the caller's parameters onto new MySqlParameters. The
 * Make*InParam helpers only carry a DbType and a value, and their names and sizes are dropped.
 * Results are reshaped so that bigint columns and scalars come back as int, which is what SQL
 * Server gave. The Get*Value helpers turn row values, including DBNull, into .NET defaults, and
 * GetNullValue turns those defaults back into DBNull.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using MySqlConnector;
using SqlServerStandIn;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// The data layer every part of the module goes through. SQL is written for SQL Server with
	/// positional '?' markers: parameter names are ignored and values bind by position. Each
	/// statement is handed to the SQL Server stand-in's rewriter before it runs on MariaDB.
	/// Calls made inside a RunInTransaction join its transaction.
	/// </summary>
	public static class DbUtils
	{
		/// <summary>Name of the connection string in the application's config file.</summary>
		public const string ConnectionName = "HRMS";

		/// <summary>
		/// The config is read again on every access. A missing entry throws
		/// ConfigurationErrorsException instead of returning null, so RunInTransaction and every
		/// default-connection call fail the same way.
		/// </summary>
		public static string ConnectionString
		{
			get
			{
				ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[ConnectionName];
				if (settings == null)
					throw new ConfigurationErrorsException("No connection string named '" + ConnectionName + "' in the application's config file.");
				return settings.ConnectionString;
			}
		}

		/// <summary>
		/// Returns a new OleDbConnection on the configured string that has not been opened; the
		/// caller opens and disposes it.
		/// </summary>
		public static OleDbConnection GetConnection()
		{
			return new OleDbConnection(ConnectionString);
		}

		#region Parameters

		/// <summary>
		/// A null value becomes DBNull.Value so that it binds as SQL NULL. The name is kept, but
		/// Execute only reads it for a query that binds by name.
		/// </summary>
		private static IDbDataParameter MakeParam(string name, DbType type, object value)
		{
			MySqlParameter parameter = new MySqlParameter();
			parameter.ParameterName = name;
			parameter.DbType = type;
			parameter.Value = value == null ? DBNull.Value : value;
			return parameter;
		}

		public static IDbDataParameter MakeGuidInParam(string name, Guid value)
		{
			return MakeParam(name, DbType.Guid, value);
		}

		/// <summary>
		/// size is not used, so a longer string is sent whole. MakeVarCharInParam,
		/// MakeLongVarWCharInParam and MakeTextInParam build the same DbType.String parameter.
		/// </summary>
		public static IDbDataParameter MakeNVarCharInParam(string name, string value, int size)
		{
			return MakeParam(name, DbType.String, value);
		}

		public static IDbDataParameter MakeVarCharInParam(string name, string value, int size)
		{
			return MakeParam(name, DbType.String, value);
		}

		public static IDbDataParameter MakeLongVarWCharInParam(string name, string value)
		{
			return MakeParam(name, DbType.String, value);
		}

		public static IDbDataParameter MakeTextInParam(string name, string value)
		{
			return MakeParam(name, DbType.String, value);
		}

		public static IDbDataParameter MakeInt32InParam(string name, int value)
		{
			return MakeParam(name, DbType.Int32, value);
		}

		public static IDbDataParameter MakeInt16InParam(string name, short value)
		{
			return MakeParam(name, DbType.Int16, value);
		}

		public static IDbDataParameter MakeDecimalInParam(string name, decimal value)
		{
			return MakeParam(name, DbType.Decimal, value);
		}

		/// <summary>A decimal parameter whose value is NULL.</summary>
		public static IDbDataParameter MakeDecimalInParam(string name)
		{
			return MakeParam(name, DbType.Decimal, DBNull.Value);
		}

		public static IDbDataParameter MakeFloatInParam(string name, float value)
		{
			return MakeParam(name, DbType.Single, value);
		}

		public static IDbDataParameter MakeBitInParam(string name, bool value)
		{
			return MakeParam(name, DbType.Boolean, value);
		}

		public static IDbDataParameter MakeDateTimeInParam(string name, DateTime value)
		{
			return MakeParam(name, DbType.DateTime, value);
		}

		/// <summary>A parameter for a value read from a row, typed by the value; other values (NULL too) go as text.</summary>
		public static IDbDataParameter MakeInParam(string name, object value)
		{
			// The type checks run in this order. A float or double goes as a decimal through
			// Convert.ToDecimal, which throws OverflowException for a value such as 1e30. Any
			// other type, for example long 5, goes as its ToString text "5".
			if (value is Guid) return MakeGuidInParam(name, (Guid)value);
			if (value is DateTime) return MakeDateTimeInParam(name, (DateTime)value);
			if (value is int) return MakeInt32InParam(name, (int)value);
			if (value is short) return MakeInt16InParam(name, (short)value);
			if (value is bool) return MakeBitInParam(name, (bool)value);
			if (value is decimal) return MakeDecimalInParam(name, (decimal)value);
			if (value is float || value is double) return MakeDecimalInParam(name, Convert.ToDecimal(value));
			return MakeNVarCharInParam(name, value == null || value == DBNull.Value ? null : value.ToString(), 4000);
		}

		#endregion

		#region Commands

		/// <summary>
		/// With Isolation.None, a call made outside any transaction runs on a connection of its
		/// own, with no transaction.
		/// </summary>
		public static void RunCommand(string sql, params IDbDataParameter[] parameters)
		{
			Execute(ConnectionString, Isolation.None, sql, parameters, c => c.ExecuteNonQuery());
		}

		/// <summary>
		/// Inside a RunInTransaction the thread's joined connection is used, and connectionString
		/// is then not looked at.
		/// </summary>
		public static void RunCommand(string sql, string connectionString, params IDbDataParameter[] parameters)
		{
			Execute(connectionString, Isolation.None, sql, parameters, c => c.ExecuteNonQuery());
		}

		/// <summary>Inserts the row into the table: a column of the row's table for each column of the row.</summary>
		public static void InsertRow(string tableName, DataRow row)
		{
			// Names and values are taken by column index. For a table with columns ID and Name
			// this gives "INSERT INTO T (ID, Name) VALUES (?, ?)" with two parameters typed by
			// MakeInParam.
			DataColumnCollection columns = row.Table.Columns;
			System.Text.StringBuilder names = new System.Text.StringBuilder(), markers = new System.Text.StringBuilder();
			IDbDataParameter[] parameters = new IDbDataParameter[columns.Count];
			for (int i = 0; i < columns.Count; i++)
			{
				names.Append(i == 0 ? "" : ", ").Append(columns[i].ColumnName);
				markers.Append(i == 0 ? "?" : ", ?");
				parameters[i] = MakeInParam("", row[i]);
			}
			RunCommand("INSERT INTO " + tableName + " (" + names + ") VALUES (" + markers + ")", parameters);
		}


		public static void RunSelectCommand(string sql, out DataTable table, params IDbDataParameter[] parameters)
		{
			table = Select(ConnectionString, Isolation.None, sql, parameters);
		}

		/// <summary>
		/// The isolation level only applies when no RunInTransaction or ambient transaction is
		/// active. ReadUncommitted and Serializable map directly. None and DefaultLocalTransaction
		/// run without a transaction, and every other value runs under ReadCommitted.
		/// </summary>
		public static void RunSelectCommand(string sql, Isolation isolation, out DataTable table, params IDbDataParameter[] parameters)
		{
			table = Select(ConnectionString, isolation, sql, parameters);
		}

		public static void RunSelectCommand(string sql, string connectionString, out DataTable table, params IDbDataParameter[] parameters)
		{
			table = Select(connectionString, Isolation.None, sql, parameters);
		}

		/// <summary>The first column of the first row: null when there is no row, an Int32 for a count.</summary>
		public static object RunScalarCommand(string sql, params IDbDataParameter[] parameters)
		{
			return RunScalarCommand(sql, Isolation.None, parameters);
		}

		public static object RunScalarCommand(string sql, Isolation isolation, params IDbDataParameter[] parameters)
		{
			// MariaDB returns COUNT as long. A long that fits is turned into int, so 3L becomes 3,
			// while 5000000000L stays long. When there is no row, ExecuteScalar gives null.
			object value = Execute(ConnectionString, isolation, sql, parameters, c => c.ExecuteScalar());
			return value is long ? ToInt32((long)value) : value;
		}

		/// <summary>Calls a stored procedure with its arguments in the order the procedure declares them.</summary>
		public static void RunStoredProcedure(string procedureName, params IDbDataParameter[] parameters)
		{
			// For 3 parameters, new string(',', 2) is ",," and Replace makes it ",?,?", so the
			// command is "CALL p(?,?,?)". No parameters give "CALL p()".
			string markers = parameters == null || parameters.Length == 0 ? "" : "?" + new string(',', parameters.Length - 1).Replace(",", ",?");
			RunCommand("CALL " + procedureName + "(" + markers + ")", parameters);
		}

		/// <summary>A query whose parameters bind by position, or by their own names when byName is set.</summary>
		internal static DataTable Select(string connectionString, Isolation isolation, string sql, IDbDataParameter[] parameters, bool byName = false)
		{
			// The adapter fills the table while the command is still open. The table then goes
			// through CountsAsInt32.
			return Execute(connectionString, isolation, sql, parameters, byName, delegate(MySqlCommand command)
			{
				DataTable table = new DataTable();
				using (MySqlDataAdapter adapter = new MySqlDataAdapter(command))
				{
					adapter.Fill(table);
				}
				return CountsAsInt32(table);
			});
		}

		private static T Execute<T>(string connectionString, Isolation isolation, string sql,
			IDbDataParameter[] parameters, Func<MySqlCommand, T> work)
		{
			return Execute(connectionString, isolation, sql, parameters, false, work);
		}

		private static T Execute<T>(string connectionString, Isolation isolation, string sql,
			IDbDataParameter[] parameters, bool byName, Func<MySqlCommand, T> work)
		{
			// The transaction is null when the call runs on an enlisted or plain connection.
			// Assigning null to command.Transaction is allowed.
			return DbConnectionScope.Use(connectionString, isolation, delegate(MySqlConnection connection, MySqlTransaction transaction)
			{
				using (MySqlCommand command = connection.CreateCommand())
				{
					command.Transaction = transaction;
					// The rewrite is done anew for each call, before any parameter is bound.
					command.CommandText = SqlServerDialect.Rewrite(sql);
					if (parameters != null)
					{
						for (int i = 0; i < parameters.Length; i++)
						{
							IDbDataParameter given = parameters[i];
							MySqlParameter parameter = new MySqlParameter();
							// Without byName, the i-th parameter is named @p(i+1) and a given name
							// such as "FProcessID" is ignored. A null entry in the array still
							// adds a DBNull parameter, so the later values keep their positions.
							parameter.ParameterName = byName ? given.ParameterName : "@p" + (i + 1);
							if (given != null)
							{
								parameter.DbType = given.DbType;
								parameter.Value = given.Value == null ? DBNull.Value : given.Value;
							}
							else
							{
								parameter.Value = DBNull.Value;
							}
							command.Parameters.Add(parameter);
						}
					}
					// The command is disposed as soon as work returns, so work must finish all its
					// reading, such as Fill or ExecuteScalar, inside this call.
					return work(command);
				}
			});
		}

		/// <summary>SQL Server gives counts as int; MariaDB as bigint.</summary>
		private static DataTable CountsAsInt32(DataTable table)
		{
			// At the first long column, the schema is cloned and every long column of the clone is
			// set to int before the rows are imported. This turns any bigint column into int, not
			// only counts. A table with no long column is returned as it is.
			foreach (DataColumn column in table.Columns)
			{
				if (column.DataType != typeof(long))
					continue;
				DataTable converted = table.Clone();
				foreach (DataColumn c in converted.Columns)
					if (c.DataType == typeof(long)) c.DataType = typeof(int);
				foreach (DataRow row in table.Rows)
					converted.ImportRow(row);
				return converted;
			}
			return table;
		}

		private static object ToInt32(long value)
		{
			// A value outside the int range stays a long, so a caller that casts it to int would
			// throw.
			return value >= int.MinValue && value <= int.MaxValue ? (object)(int)value : value;
		}

		#endregion

		#region Values

		/// <summary>
		/// Each of these overloads maps NULL to a default: Guid.Empty, "", 0, 0m, DateTime.MinValue
		/// or false.
		/// </summary>
		public static void GetValue(DataRow row, string column, out Guid value)
		{
			value = GetGuidValue(row[column]);
		}

		public static void GetValue(DataRow row, string column, out string value)
		{
			value = GetStringValue(row[column]);
		}

		public static void GetValue(DataRow row, string column, out int value)
		{
			value = GetInt32Value(row[column]);
		}

		public static void GetValue(DataRow row, string column, out int value, int defaultValue)
		{
			// defaultValue is returned for NULL and for an empty string.
			value = GetInt32Value(row[column], defaultValue);
		}

		public static void GetValue(DataRow row, string column, out decimal value)
		{
			object v = row[column];
			value = IsNull(v) ? 0m : Convert.ToDecimal(v);
		}

		public static void GetValue(DataRow row, string column, out DateTime value)
		{
			value = GetDateTimeValue(row[column]);
		}

		public static void GetValue(DataRow row, string column, out bool value)
		{
			object v = row[column];
			// A numeric value is true when it is not zero. A string value must be "True" or
			// "False", and text such as "1" throws FormatException.
			value = !IsNull(v) && Convert.ToBoolean(v);
		}

		/// <summary>The value itself, or null for a database NULL.</summary>
		public static object GetValue(object value)
		{
			return value == DBNull.Value ? null : value;
		}

		public static int GetInt32Value(object value)
		{
			return GetInt32Value(value, 0);
		}

		public static int GetInt32Value(object value, int defaultValue)
		{
			// Convert.ToInt32 rounds a double to even, so 2.5 gives 2 and 3.5 gives 4. It throws
			// on text such as "abc" and on a long outside the int range.
			if (IsNull(value) || (value is string && ((string)value).Length == 0))
				return defaultValue;
			if (value is bool)
				return (bool)value ? 1 : 0;
			return Convert.ToInt32(value);
		}

		public static short GetInt16Value(string value)
		{
			return GetInt16Value(value, 0);
		}

		public static short GetInt16Value(string value, short defaultValue)
		{
			short result;
			// Matches bool.ToString text in any case. Otherwise the text goes to short.TryParse,
			// so null or "40000" gives defaultValue.
			if (string.Equals(value, "True", StringComparison.OrdinalIgnoreCase)) return 1;
			if (string.Equals(value, "False", StringComparison.OrdinalIgnoreCase)) return 0;
			return short.TryParse(value, out result) ? result : defaultValue;
		}

		public static Guid GetGuidValue(object value)
		{
			// Text is parsed by the Guid constructor and throws FormatException when it is not a
			// Guid. Empty text gives Guid.Empty.
			if (IsNull(value))
				return Guid.Empty;
			if (value is Guid)
				return (Guid)value;
			string text = value.ToString();
			return text.Length == 0 ? Guid.Empty : new Guid(text);
		}

		public static string GetStringValue(object value)
		{
			// A NULL value gives an empty string, never null.
			return IsNull(value) ? string.Empty : value.ToString();
		}

		public static DateTime GetDateTimeValue(object value)
		{
			// DateTime.MinValue is what GetNullValue turns back into DBNull, so a value read and
			// then written again stays NULL.
			if (IsNull(value) || (value is string && ((string)value).Length == 0))
				return DateTime.MinValue;
			return Convert.ToDateTime(value);
		}

		public static float GetFloatValue(object value)
		{
			if (IsNull(value) || (value is string && ((string)value).Length == 0))
				return 0f;
			return Convert.ToSingle(value);
		}

		public static float GetFloatValue(string value, float defaultValue)
		{
			float result;
			// Parses with the current culture's number format. Null or text that does not parse
			// gives defaultValue.
			return float.TryParse(value, out result) ? result : defaultValue;
		}

		/// <summary>DBNull for a value that stands for "none" (null, an empty Guid, DateTime.MinValue), else the value.</summary>
		public static object GetNullValue(object value)
		{
			// Only null, Guid.Empty and DateTime.MinValue count as none. A 0 or an empty string is
			// returned as it is.
			if (value == null
				|| (value is Guid && (Guid)value == Guid.Empty)
				|| (value is DateTime && (DateTime)value == DateTime.MinValue))
				return DBNull.Value;
			return value;
		}

		private static bool IsNull(object value)
		{
			return value == null || value == DBNull.Value;
		}

		#endregion
	}
}
