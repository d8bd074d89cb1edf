using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
	/// <summary>A training application (TR_TrainApplication). Status: 2 approved, 3 rejected or broken off.</summary>
	public class TrainApplication
	{
		/// <summary>Sets the status of the application whose id the text holds.</summary>
		public static void UpdateStatus(string id, int status)
		{
			DbUtils.RunCommand("UPDATE TR_TrainApplication SET Status = ? WHERE ID = ?",
				DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("ID", new Guid(id)));
		}
	}
}
