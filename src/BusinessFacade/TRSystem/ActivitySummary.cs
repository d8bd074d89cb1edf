using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
	/// <summary>The summary of a training activity (TR_ActivitySummary). Status: 2 approved, 3 rejected or broken off.</summary>
	public class ActivitySummary
	{
		/// <summary>Sets the status of the summary whose id the text holds.</summary>
		public static void UpdateStatus(string v1, int v2)
		{
			DbUtils.RunCommand("UPDATE TR_ActivitySummary SET Status = ? WHERE ID = ?",
				DbUtils.MakeInt32InParam("Status", v2), DbUtils.MakeGuidInParam("ID", new Guid(v1)));
		}
	}
}
