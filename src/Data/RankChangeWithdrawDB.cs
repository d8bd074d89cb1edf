using System;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>Undoes a job-level change (HR_Wf_biz_RankChangeInfo) for RankChangeWithdraw.</summary>
	public class RankChangeWithdrawDB
	{
		/// <summary>
		/// Undoes an effective change: the employee's job level is jobLevelId again (none for an empty Guid);
		/// the job-level period the change opened on its effective date is dropped and the one it
		/// closed is open again, its start being his date on the level; the record is withdrawn (2).
		/// </summary>
		public void UndoRankChange(Guid recordId, Guid empId, Guid jobLevelId)
		{
			object validDate = DbUtils.RunScalarCommand("SELECT FValidDate FROM HR_Wf_biz_RankChangeInfo WHERE ID = ?",
				DbUtils.MakeGuidInParam("", recordId));
			if (validDate is DateTime)
			{
				ReopenJobLevelPeriod(empId, (DateTime)validDate);
			}
			SetJobLevel(empId, jobLevelId);
			UndoRankChange(recordId);
		}

		/// <summary>Drops the employee's open job-level period that began on the date and opens again the one that ended then.</summary>
		internal static void ReopenJobLevelPeriod(Guid empId, DateTime date)
		{
			DbUtils.RunCommand("DELETE FROM HM_EM_JobLevelHistory WHERE EM_ID = ? AND FEndDate IS NULL AND FStartDate = ?",
				DbUtils.MakeGuidInParam("", empId), DbUtils.MakeDateTimeInParam("", date));
			DbUtils.RunCommand(@"UPDATE HM_EM_JobLevelHistory SET FEndDate = NULL, FEndRemark = NULL, FEndOperatorID = NULL
				WHERE EM_ID = ? AND FEndDate = ?",
				DbUtils.MakeGuidInParam("", empId), DbUtils.MakeDateTimeInParam("", date));
		}

		/// <summary>The employee's job level is jobLevelId (none for an empty Guid), his date on it the start of his open period.</summary>
		internal static void SetJobLevel(Guid empId, Guid jobLevelId)
		{
			DbUtils.RunCommand(@"UPDATE HM_EM_WorkInfo SET GradeID = ?,
				FInJobLevelDate = (SELECT MAX(FStartDate) FROM HM_EM_JobLevelHistory WHERE EM_ID = ? AND FEndDate IS NULL)
				WHERE EM_ID = ?",
				jobLevelId == Guid.Empty ? DbUtils.MakeNVarCharInParam("", null, 36) : DbUtils.MakeGuidInParam("", jobLevelId),
				DbUtils.MakeGuidInParam("", empId), DbUtils.MakeGuidInParam("", empId));
		}

		/// <summary>Withdraws the record (FIsValidStatus 2).</summary>
		public void UndoRankChange(Guid recordId)
		{
			DbUtils.RunCommand("UPDATE HR_Wf_biz_RankChangeInfo SET FIsValidStatus = 2 WHERE ID = ?", DbUtils.MakeGuidInParam("", recordId));
		}

		/// <summary>Removes the queued job-level change of the employee due on that date.</summary>
		public void DeleteJob(Guid employeeId, DateTime dateTime)
		{
			Kingdee.ERP.HRMS.Common.Schedule.SimpleSchedulerService.Instance.RemoveJob(typeof(Kingdee.ERP.HRMS.Base.Workflow.RankChangeHandler), dateTime, employeeId.ToString());
		}
	}
}
