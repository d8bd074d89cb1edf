using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>Undoes an effective redeployment on the employee (RedeployWithdraw).</summary>
	public class RedeployWithdrawDB
	{
		/// <summary>
		/// Puts the employee back on his post before the redeployment (b_PositionID): his primary
		/// assignment, the in-position record of that post closed on the redeployment date open again
		/// (and the one the redeployment opened on that date dropped), and his date on the post taken
		/// from it. jobLevelID and titleID, when not empty, are the job level and title he had before
		/// (an empty Guid for none); empty means they did not change.
		/// </summary>
		public void UpdateEmployeeInfo(string jobLevelID, Guid b_PositionID, DateTime redeployDate, string titleID, Guid eM_ID)
		{
			DbUtils.RunCommand("UPDATE ORG_Position_Employee SET PositionID = ? WHERE EmID = ? AND IsPrimary = 1",
				DbUtils.MakeGuidInParam("", b_PositionID), DbUtils.MakeGuidInParam("", eM_ID));
			DbUtils.RunCommand(@"DELETE FROM Wf_biz_InPositionInfo
				WHERE EM_ID = ? AND IsPrimary = 1 AND IsCurStatus = 1 AND InPositionDate = ? AND PositionID <> ?",
				DbUtils.MakeGuidInParam("", eM_ID), DbUtils.MakeDateTimeInParam("", redeployDate), DbUtils.MakeGuidInParam("", b_PositionID));
			DbUtils.RunCommand(@"UPDATE Wf_biz_InPositionInfo SET IsCurStatus = 1, DimissionDate = NULL
				WHERE EM_ID = ? AND IsPrimary = 1 AND IsCurStatus = 0 AND PositionID = ? AND DimissionDate = ?",
				DbUtils.MakeGuidInParam("", eM_ID), DbUtils.MakeGuidInParam("", b_PositionID), DbUtils.MakeDateTimeInParam("", redeployDate));
			object inPositionDate = DbUtils.RunScalarCommand(@"SELECT MAX(InPositionDate) FROM Wf_biz_InPositionInfo
				WHERE EM_ID = ? AND IsPrimary = 1 AND IsCurStatus = 1 AND PositionID = ?",
				DbUtils.MakeGuidInParam("", eM_ID), DbUtils.MakeGuidInParam("", b_PositionID));
			if (inPositionDate is DateTime)
			{
				DbUtils.RunCommand("UPDATE HM_EM_WorkInfo SET InPositionDate = ? WHERE EM_ID = ?",
					DbUtils.MakeDateTimeInParam("", (DateTime)inPositionDate), DbUtils.MakeGuidInParam("", eM_ID));
			}

			if (!string.IsNullOrEmpty(jobLevelID))
			{
				Guid level = new Guid(jobLevelID);
				DbUtils.RunCommand("UPDATE HM_EM_WorkInfo SET GradeID = ? WHERE EM_ID = ?",
					level == Guid.Empty ? DbUtils.MakeNVarCharInParam("", null, 36) : DbUtils.MakeGuidInParam("", level),
					DbUtils.MakeGuidInParam("", eM_ID));
			}

			if (!string.IsNullOrEmpty(titleID))
			{
				DbUtils.RunCommand("DELETE FROM HM_EM_Speciality_Employee WHERE EM_ID = ?", DbUtils.MakeGuidInParam("", eM_ID));
				if (titleID != Guid.Empty.ToString())
				{
					DbUtils.RunCommand("INSERT INTO HM_EM_Speciality_Employee (EM_ID, SpecialityID) VALUES (?, ?)",
						DbUtils.MakeGuidInParam("", eM_ID), DbUtils.MakeNVarCharInParam("", titleID, 50));
				}
			}
		}
	}
}
