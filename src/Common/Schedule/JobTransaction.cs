using System;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Human;

namespace Kingdee.ERP.HRMS.Common.Schedule
{
	/// <summary>
	/// Runs a piece of work in one database transaction (Kingdee.ERP.HRMS.Common.RunInTransaction):
	/// it commits when the work returns and rolls back when it throws.
	/// </summary>
	public class JobTransaction
	{
		/// <summary>Runs the work with the service as its only argument.</summary>
		public void RunInTransaction(RunInTransactionWithParams op, Service service)
		{
			using (Kingdee.ERP.HRMS.Common.RunInTransaction tran = new Kingdee.ERP.HRMS.Common.RunInTransaction())
			{
				tran.Run(delegate(object[] args) { op(args); }, service);
			}
		}

		public void RunInTransaction(RunInTransactionDelegate tran)
		{
			using (Kingdee.ERP.HRMS.Common.RunInTransaction run = new Kingdee.ERP.HRMS.Common.RunInTransaction())
			{
				run.Run(tran);
			}
		}
	}
}
