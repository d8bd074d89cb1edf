using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
	/// <summary>The summary of a training activity (TR_ActivitySummary). Status: 2 approved, 3 rejected or broken off.</summary>
	public class ActivitySummary
	{
		/// <summary>Sets the status of the summary whose id the text holds.</summary>
		public static void UpdateStatus(string id, int status)
		{
			DbUtils.RunCommand("UPDATE TR_ActivitySummary SET Status = ? WHERE ID = ?",
				DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("ID", new Guid(id)));
		}
	}
}
