// Stand-in for System.Data.OleDb.OleDbConnection: Mono has no OleDb (its constructor throws, and the finalizer of the
// half-built object crashes the process). HRDictionary, DictTable and DictField only take the connection from
// DbUtils.GetConnection(), hand it around and close it, so this holds its connection string and does nothing more.
// Compiled into the same assembly, it takes precedence over System.Data's type (warning CS0436).
using System.Data;
using System.Data.Common;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : DbConnection
	{
		private ConnectionState _state = ConnectionState.Closed;

		public OleDbConnection()
		{
		}

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString { get; set; }
		public override string Database { get { return string.Empty; } }
		public override string DataSource { get { return string.Empty; } }
		public override string ServerVersion { get { return string.Empty; } }
		public override ConnectionState State { get { return _state; } }

		public override void ChangeDatabase(string databaseName)
		{
		}

		public override void Open()
		{
			_state = ConnectionState.Open;
		}

		public override void Close()
		{
			_state = ConnectionState.Closed;
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			throw new NotSupportedException("The OleDb stand-in runs no commands; the data layer does.");
		}

		protected override DbCommand CreateDbCommand()
		{
			throw new NotSupportedException("The OleDb stand-in runs no commands; the data layer does.");
		}
	}
}
