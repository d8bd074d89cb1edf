using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>An employee's part-time positions (the non-primary rows of ORG_Position_Employee).</summary>
	public class PositionParttime
	{
		/// <summary>
		/// Ends every part-time position of a leaving employee on leaveDate: the open non-primary
		/// in-position records are closed with leaveDate as their leaving date and the employee stops
		/// holding those positions. The reason and operator are not stored.
		/// </summary>
		public void EndPartTimeInfo(System.Guid employeeId, DateTime leaveDate, string value, Guid opID)
		{
			DbUtils.RunCommand(@"UPDATE Wf_biz_InPositionInfo SET IsCurStatus = 0, DimissionDate = ?
				WHERE EM_ID = ? AND IsPrimary = 0 AND IsCurStatus = 1",
				DbUtils.MakeDateTimeInParam("DimissionDate", leaveDate), DbUtils.MakeGuidInParam("EM_ID", employeeId));
			DbUtils.RunCommand("DELETE FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 0", DbUtils.MakeGuidInParam("EmID", employeeId));
		}
	}
}
