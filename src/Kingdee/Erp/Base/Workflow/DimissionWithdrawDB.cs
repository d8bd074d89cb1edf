using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>Undoes an effective resignation or dismissal on the employee (DimissionWithdraw, FireWithdraw).</summary>
	public class DimissionWithdrawDB
	{
		/// <summary>
		/// Puts the employee back in service: Status 1 again, his account (oldStatus holds the account
		/// name, Employee.getAccountByEmid) no longer stopped, the in-position records closed on the
		/// leaving date open again and the part-time posts among them held again, and the managing unit
		/// the business (processInsID) set for him after leaving removed.
		/// </summary>
		public void UpdateEmployeeInfo(DateTime dimissionDate, string oldStatus, Guid processInsID, Guid eM_ID)
		{
			DbUtils.RunCommand("UPDATE HM_Employees SET Status = 1 WHERE EM_ID = ?", DbUtils.MakeGuidInParam("", eM_ID));
			DbUtils.RunCommand("UPDATE HRMS_Users SET isstop = 0 WHERE Account = ? AND FEmpID = ?",
				DbUtils.MakeNVarCharInParam("", oldStatus, 50), DbUtils.MakeGuidInParam("", eM_ID));
			DbUtils.RunCommand(@"INSERT INTO ORG_Position_Employee (PositionID, EmID, IsPrimary, IsInludedInPositionSetting, IsInludedInUnitCount, tempTransfertype)
				SELECT PositionID, EM_ID, 0, IsInludedInPositionSetting, IsInludedInUnitCount, tempTransferType FROM Wf_biz_InPositionInfo
				WHERE EM_ID = ? AND IsPrimary = 0 AND IsCurStatus = 0 AND DimissionDate = ?",
				DbUtils.MakeGuidInParam("", eM_ID), DbUtils.MakeDateTimeInParam("", dimissionDate));
			DbUtils.RunCommand(@"UPDATE Wf_biz_InPositionInfo SET IsCurStatus = 1, DimissionDate = NULL
				WHERE EM_ID = ? AND IsCurStatus = 0 AND DimissionDate = ?",
				DbUtils.MakeGuidInParam("", eM_ID), DbUtils.MakeDateTimeInParam("", dimissionDate));
			DbUtils.RunCommand("DELETE FROM hm_em_outofpositionmanageunit WHERE EM_ID = ? AND ProcessID = ?",
				DbUtils.MakeGuidInParam("", eM_ID), DbUtils.MakeGuidInParam("", processInsID));
		}
	}
}
