using System;
using Kingdee.ERP.HRMS.Data;

namespace Hireing.Data
{
	/// <summary>Undoes a probation confirmation (Wf_biz_EmployeeIndueInfo) for IndueWithdraw.</summary>
	public class IndueWithdrawDB
	{
		/// <summary>
		/// The employee type (HM_EM_WorkType ID) of a probationer that an undone confirmation gives back:
		/// neither Regular (1) nor Intern (2), which may not apply for confirmation, nor the types of
		/// those who left (7) or retired (8).
		/// </summary>
		private const int ProbationType = 3;

		/// <summary>
		/// Undoes an effective confirmation: the employee is a probationer again; if the confirmation
		/// changed his job level, he is back on jobLevelID (none for an empty Guid), the job-level period
		/// it opened on the confirmation date is dropped and the one it closed is open again; the record
		/// is withdrawn (2).
		/// </summary>
		public void UndoIndue(Guid recordId, Guid emID, Guid jobLevelID)
		{
			System.Data.DataTable record;
			DbUtils.RunSelectCommand("SELECT IndueDate, FJobLevelIDAfterIndue FROM Wf_biz_EmployeeIndueInfo WHERE ID = ?", out record,
				DbUtils.MakeGuidInParam("ID", recordId));
			Guid levelAfter = record.Rows.Count == 0 ? Guid.Empty : DbUtils.GetGuidValue(record.Rows[0]["FJobLevelIDAfterIndue"]);
			if (levelAfter != Guid.Empty && levelAfter != jobLevelID)
			{
				RankChangeWithdrawDB.ReopenJobLevelPeriod(emID, DbUtils.GetDateTimeValue(record.Rows[0]["IndueDate"]).Date);
				RankChangeWithdrawDB.SetJobLevel(emID, jobLevelID);
			}
			DbUtils.RunCommand("UPDATE HM_EM_WorkInfo SET Type_ = ? WHERE EM_ID = ?",
				DbUtils.MakeInt32InParam("", ProbationType), DbUtils.MakeGuidInParam("", emID));
			UndoIndue(recordId);
		}

		/// <summary>Withdraws the record (IsValidStatus 2).</summary>
		public void UndoIndue(Guid recordId)
		{
			DbUtils.RunCommand("UPDATE Wf_biz_EmployeeIndueInfo SET IsValidStatus = 2 WHERE ID = ?", DbUtils.MakeGuidInParam("", recordId));
		}

		/// <summary>Removes the queued confirmation of the employee due on that date.</summary>
		public void DeleteJob(Guid employeeId, DateTime dateTime)
		{
			Kingdee.ERP.HRMS.Common.Schedule.SimpleSchedulerService.Instance.RemoveJob(typeof(Kingdee.ERP.HRMS.Base.Workflow.EmployInDueHandler), dateTime, employeeId.ToString());
		}
	}
}
