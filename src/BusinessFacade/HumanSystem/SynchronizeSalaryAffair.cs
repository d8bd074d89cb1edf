using System;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>
	/// Passes an HR business to the payroll once it takes effect on pay. AddSalaryJobAfterAffair queues
	/// a job at the job's StartTime under the task name the withdraws look for (TaskName below, Args
	/// "AffairID,SynObjID,Language,OpType,SyncType"); when the scheduler runs it, Execute hands the
	/// business to the payroll's inbox HR_PA_AffairSync, from which the payroll takes it up.
	/// </summary>
	public class SynchronizeSalaryAffair : IScheduledJob
	{
		/// <summary>The task name of the queued jobs: the type as the product's facade assembly names it.</summary>
		public const string TaskName = "Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade";

		public void AddSalaryJobAfterAffair(SalarySyncJob job)
		{
			string args = job.AffairID + "," + job.SynObjID + "," + job.Language + "," + job.OpType + "," + job.SyncType;
			SimpleSchedulerService.Instance.AddJob(TaskName, job.StartTime, args);
		}

		public void Execute(JobEntry job)
		{
			string[] args = job.ArgsString.Split(',');
			DbUtils.RunCommand(@"INSERT INTO HR_PA_AffairSync (ID, FAffairID, EM_ID, FLanguage, FOpType, FSyncType, FEffectiveDate, FSyncTime)
				VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()),
				DbUtils.MakeGuidInParam("", new Guid(args[0])),
				DbUtils.MakeGuidInParam("", new Guid(args[1])),
				DbUtils.MakeVarCharInParam("", args[2], 20),
				DbUtils.MakeNVarCharInParam("", args[3], 50),
				DbUtils.MakeNVarCharInParam("", args[4], 50),
				DbUtils.MakeDateTimeInParam("", job.StartAtTime),
				DbUtils.MakeDateTimeInParam("", DateTime.Now));
		}
	}
}
