using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
	/// <summary>A training plan (TR_TrainPlan). Status: 2 approved, 3 rejected or broken off.</summary>
	public class TrainPlan
	{
		public static void UpdateStatus(Guid dataId, int status)
		{
			DbUtils.RunCommand("UPDATE TR_TrainPlan SET Status = ? WHERE ID = ?",
				DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("ID", dataId));
		}
	}
}
