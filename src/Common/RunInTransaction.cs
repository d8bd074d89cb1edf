using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Common
{
	public delegate void RunInTransactionDelegate();

	public delegate void RunInTransactionWithParamsDelegate(params object[] paramsList);

	public delegate void RunInTransactionWithParams(params object[] paramsList);

	/// <summary>
	/// Runs a method in one database transaction: every DbUtils, DbHelper, DbInfo and DbUpdate call
	/// the method makes on this thread joins it. It commits when the method returns and rolls back
	/// when it throws (the exception goes on to the caller). Inside another RunInTransaction the
	/// method joins the outer transaction.
	/// </summary>
	public class RunInTransaction : IDisposable
	{
		public void Run(RunInTransactionDelegate runnedMethod)
		{
			InTransaction(delegate { runnedMethod(); });
		}

		/// <summary>Runs the method with the given arguments (a JobEntry, an id, or an argument list).</summary>
		public void Run(RunInTransactionWithParamsDelegate runnedMethod, params object[] paramsList)
		{
			InTransaction(delegate { runnedMethod(paramsList); });
		}

		private static void InTransaction(Action work)
		{
			if (DbConnectionScope.Active)
			{
				work();
				return;
			}
			DbConnectionScope.Begin(DbUtils.ConnectionString);
			bool done = false;
			try
			{
				work();
				done = true;
			}
			finally
			{
				DbConnectionScope.End(done);
			}
		}

		public void Dispose()
		{
		}
	}
}
