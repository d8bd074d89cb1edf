using System;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Human;

namespace Kingdee.ERP.HRMS.Common.Schedule
{
	/// <summary>Runs a method in one database transaction (see RunInTransaction).</summary>
	public class JobTransaction
	{
		/// <summary>Runs op with the service as its first argument.</summary>
		public void RunInTransaction(RunInTransactionWithParams op, Service service)
		{
			new RunInTransaction().Run(new RunInTransactionWithParamsDelegate(op), service);
		}

		public void RunInTransaction(RunInTransactionDelegate tran)
		{
			new RunInTransaction().Run(tran);
		}
	}
}
