/*
 * Exercises SimpleSchedulerService against the database. Jobs are added with AddJob and run with
 * RunDueJobs for a chosen day, and their state is read back from HRMS_JobSchedulers by task name
 * and argument string. FailingJob writes a row and then throws, so a test can see whether a failed
 * job's writes survive. InsertProxy and Status seed and read the HR_WF_Proxy rows that
 * ProxyScheduleJob is expected to update.
 */
using System;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>A job that writes a proxy row (id from its arguments) and then throws.</summary>
	public class FailingJob : IScheduledJob
	{
		public void Execute(JobEntry job)
		{
			// The argument string must parse as a Guid, and that id lets a test look for this
			// write after the throw.
			DbUtils.RunCommand("INSERT INTO HR_WF_Proxy (FID, FStatus) VALUES (?, 0)", DbUtils.MakeGuidInParam("", new Guid(job.ArgsString)));
			throw new InvalidOperationException("job fails");
		}
	}

	public class SchedulerTests
	{
		// Jobs of these tests are due in 1901-1902, so that no other test's jobs run with them.
		internal static Guid InsertProxy(int status, DateTime endDate)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO HR_WF_Proxy (FID, FStartDate, FEndDate, FStatus) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeDateTimeInParam("", endDate.AddDays(-10)),
				DbUtils.MakeDateTimeInParam("", endDate), DbUtils.MakeInt32InParam("", status));
			return id;
		}

		internal static int Status(Guid proxyId)
		{
			return (int)DbUtils.RunScalarCommand("SELECT FStatus FROM HR_WF_Proxy WHERE FID = ?", DbUtils.MakeGuidInParam("", proxyId));
		}

		private static int? JobState(string taskName, string args)
		{
			// The job's state is kept in the ConnectionString column. The method returns null when
			// no row matches, and otherwise converts the value to int for comparison with the
			// scheduler's state constants.
			object state = DbUtils.RunScalarCommand("SELECT ConnectionString FROM HRMS_JobSchedulers WHERE TaskName = ? AND Args = ?",
				DbUtils.MakeNVarCharInParam("", taskName, 255), DbUtils.MakeTextInParam("", args));
			return state == null ? (int?)null : Convert.ToInt32(state);
		}

		[Fact]
		public void PX2_PX3_DueProxyJobExpiresEndedProxiesAndQueuesTomorrowsRun()
		{
			DateTime due = new DateTime(1901, 3, 1);
			// Statuses 1 and 2 that end on or before the due day are expected to become 3, while
			// status 0 and a proxy ending a day later keep their status.
			Guid startedEnded = InsertProxy(1, due), stoppedEnded = InsertProxy(2, due.AddDays(-1));
			Guid planningEnded = InsertProxy(0, due), startedRunning = InsertProxy(1, due.AddDays(1));
			DateTime before = DateTime.Now.AddSeconds(-1);
			string args = Guid.NewGuid().ToString();
			SimpleSchedulerService.Instance.AddJob(new JobEntry(due, typeof(ProxyScheduleJob), args));

			SimpleSchedulerService.Instance.RunDueJobs(due);

			Assert.Equal(3, Status(startedEnded));
			Assert.Equal(3, Status(stoppedEnded));
			Assert.Equal(0, Status(planningEnded));
			Assert.Equal(1, Status(startedRunning));
			Assert.Null(JobState("Kingdee.ERP.HRMS.Base.Workflow.ProxyScheduleJob,WorkflowBF", args));
			// The job is expected to queue its next run for tomorrow, and FCreateTime >= before
			// leaves out rows queued by earlier runs.
			Assert.NotEqual(0, Count("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE TaskName = ? AND StartAtTime = ? AND FCreateTime >= ?",
				"Kingdee.ERP.HRMS.Base.Workflow.ProxyScheduleJob,WorkflowBF", DateTime.Today.AddDays(1), before));
		}

		[Fact]
		public void FailingJobIsRolledBackAndKeptAsLostAndAJobNotYetDueWaits()
		{
			Guid written = Guid.NewGuid(), later = Guid.NewGuid();
			SimpleSchedulerService.Instance.AddJob(new JobEntry(new DateTime(1901, 1, 1), typeof(FailingJob), written.ToString()));
			SimpleSchedulerService.Instance.AddJob(new JobEntry(new DateTime(1902, 1, 1), typeof(FailingJob), later.ToString()));

			// The first job is due before this day and the second after it. The repeated call
			// checks that a second pass on the same day changes neither state.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(1901, 12, 31));
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(1901, 12, 31));

			Assert.Null(DbUtils.RunScalarCommand("SELECT 1 FROM HR_WF_Proxy WHERE FID = ?", DbUtils.MakeGuidInParam("", written)));
			Assert.Equal(SimpleSchedulerService.Lost, JobState("WorkflowBF.Tests.FailingJob,WorkflowBF.Tests", written.ToString()));
			Assert.Equal(SimpleSchedulerService.Queued, JobState("WorkflowBF.Tests.FailingJob,WorkflowBF.Tests", later.ToString()));
			DbUtils.RunCommand("DELETE FROM HRMS_JobSchedulers WHERE Args = ?", DbUtils.MakeTextInParam("", later.ToString()));
		}

		[Fact]
		public void WithdrawFindsTheJobThatAHandlerQueued()
		{
			Guid recordId = Guid.NewGuid();
			// The record id sits in the fourth comma-separated field. IsExistJobSchedulers is
			// expected to find the job by that id together with its task type name, and not under
			// another handler's name.
			string args = Guid.NewGuid() + "," + Guid.NewGuid() + ",," + recordId + ",,,2999-01-01,,zh-chs";
			SimpleSchedulerService.Instance.AddJob(new JobEntry(new DateTime(2999, 1, 1), typeof(FireHandler), args));

			Assert.True(new FireWithdraw().IsExistJobSchedulers(recordId.ToString(), "Kingdee.ERP.HRMS.Base.Workflow.FireHandler,WorkflowBF"));
			Assert.False(new FireWithdraw().IsExistJobSchedulers(recordId.ToString(), "Kingdee.ERP.HRMS.Base.Workflow.DimissionHandler,WorkflowBF"));
			DbUtils.RunCommand("DELETE FROM HRMS_JobSchedulers WHERE Args = ?", DbUtils.MakeTextInParam("", args));
		}
	}
}
