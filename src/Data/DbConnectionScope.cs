using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// The connection and transaction that DbUtils calls on this thread join: the one a
	/// RunInTransaction opened, or one kept for the ambient System.Transactions transaction.
	/// </summary>
	internal static class DbConnectionScope
	{
		[ThreadStatic] private static MySqlConnection _connection;
		[ThreadStatic] private static MySqlTransaction _transaction;
		[ThreadStatic] private static Dictionary<System.Transactions.Transaction, MySqlConnection> _enlisted;

		public static bool Active { get { return _connection != null; } }

		public static void Begin(string connectionString)
		{
			_connection = new MySqlConnection(connectionString);
			_connection.Open();
			_transaction = _connection.BeginTransaction(IsolationLevel.ReadCommitted);
		}

		public static void End(bool commit)
		{
			try
			{
				if (commit) _transaction.Commit(); else _transaction.Rollback();
			}
			finally
			{
				_connection.Dispose();
				_connection = null;
				_transaction = null;
			}
		}

		/// <summary>
		/// Runs work on the joined connection when there is one, else on a connection of its own
		/// (in a local transaction of the given isolation when one is asked for).
		/// </summary>
		public static T Use<T>(string connectionString, Isolation isolation, Func<MySqlConnection, MySqlTransaction, T> work)
		{
			if (_connection != null)
				return work(_connection, _transaction);
			System.Transactions.Transaction ambient = System.Transactions.Transaction.Current;
			if (ambient != null)
				return work(Enlisted(ambient, connectionString), null);
			using (MySqlConnection connection = new MySqlConnection(connectionString))
			{
				connection.Open();
				if (isolation == Isolation.None || isolation == Isolation.DefaultLocalTransaction)
					return work(connection, null);
				using (MySqlTransaction transaction = connection.BeginTransaction(ToLevel(isolation)))
				{
					T result = work(connection, transaction);
					transaction.Commit();
					return result;
				}
			}
		}

		private static MySqlConnection Enlisted(System.Transactions.Transaction ambient, string connectionString)
		{
			if (_enlisted == null)
				_enlisted = new Dictionary<System.Transactions.Transaction, MySqlConnection>();
			MySqlConnection connection;
			if (!_enlisted.TryGetValue(ambient, out connection))
			{
				connection = new MySqlConnection(connectionString);
				connection.Open();
				_enlisted[ambient] = connection;
				Dictionary<System.Transactions.Transaction, MySqlConnection> map = _enlisted;
				ambient.TransactionCompleted += delegate
				{
					lock (map) { map.Remove(ambient); }
					connection.Dispose();
				};
			}
			return connection;
		}

		private static IsolationLevel ToLevel(Isolation isolation)
		{
			switch (isolation)
			{
				case Isolation.ReadUncommitted: return IsolationLevel.ReadUncommitted;
				case Isolation.Serializable: return IsolationLevel.Serializable;
				default: return IsolationLevel.ReadCommitted;
			}
		}
	}
}
