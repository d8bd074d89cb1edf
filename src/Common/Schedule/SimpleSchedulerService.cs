using System;
using System.Data;
using System.Threading;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Common.Schedule
{
	/// <summary>
	/// Queues jobs as rows of HRMS_JobSchedulers and runs them when they fall due. A row names its
	/// job by TaskName "Full.Type.Name,Assembly"; ConnectionString holds the row's state: 0 queued,
	/// 5 lost (the job threw; the row is kept, is not run again, and IsLost of the records finds it).
	/// Start sets a timer going that runs the due rows; RunDueJobs runs them once.
	/// </summary>
	public class SimpleSchedulerService
	{
		public const int Queued = 0;
		public const int Lost = 5;

		private static readonly SimpleSchedulerService instance = new SimpleSchedulerService();
		private readonly object runLock = new object();
		private Timer timer;

		public static SimpleSchedulerService Instance
		{
			get { return instance; }
		}

		public void AddJob(JobEntry jobEntry)
		{
			AddJob(TaskName(jobEntry.JobType), jobEntry.StartAtTime, jobEntry.ArgsString ?? "");
		}

		/// <summary>The task name a row of the job type is queued under: "Full.Type.Name,Assembly".</summary>
		public static string TaskName(Type jobType)
		{
			return jobType.FullName + "," + jobType.Assembly.GetName().Name;
		}

		/// <summary>Queues a job under a task name of its own: "Full.Type.Name,Assembly", where the assembly may be another one.</summary>
		public void AddJob(string taskName, DateTime startAtTime, string args)
		{
			DbUtils.RunCommand(@"INSERT INTO HRMS_JobSchedulers
				(ID, TaskName, StartAtTime, Args, ConnectionString, FCreateTime, FPriority)
				VALUES (?, ?, ?, ?, ?, ?, 3)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()),
				DbUtils.MakeNVarCharInParam("", taskName, 255),
				DbUtils.MakeDateTimeInParam("", startAtTime),
				DbUtils.MakeTextInParam("", args),
				DbUtils.MakeInt32InParam("", Queued),
				DbUtils.MakeDateTimeInParam("", DateTime.Now));
		}

		/// <summary>Removes the queued rows of the job type due at that time whose arguments contain the text.</summary>
		public void RemoveJob(Type jobType, DateTime startAtTime, string argsContaining)
		{
			DbUtils.RunCommand("DELETE FROM HRMS_JobSchedulers WHERE TaskName = ? AND StartAtTime = ? AND Args LIKE ?",
				DbUtils.MakeNVarCharInParam("", TaskName(jobType), 255),
				DbUtils.MakeDateTimeInParam("", startAtTime),
				DbUtils.MakeNVarCharInParam("", "%" + argsContaining + "%", 100));
		}

		/// <summary>Runs the due rows every interval from now on (the site's start calls this).</summary>
		public void Start(TimeSpan interval)
		{
			lock (runLock)
			{
				if (timer == null)
					timer = new Timer(delegate { Tick(); }, null, TimeSpan.Zero, interval);
			}
		}

		public void Stop()
		{
			lock (runLock)
			{
				if (timer != null)
				{
					timer.Dispose();
					timer = null;
				}
			}
		}

		private void Tick()
		{
			try
			{
				RunDueJobs(DateTime.Now);
			}
			catch (Exception e)
			{
				// a timer thread must not throw (the database may be away for a while)
				System.Diagnostics.Trace.TraceError("Scheduler: " + e);
			}
		}

		/// <summary>
		/// Runs every queued row whose StartAtTime is at or before now, oldest first: each through a
		/// new instance of its type's IScheduledJob.Execute, in one transaction with the removal of
		/// its row. A job that throws leaves its row marked Lost. Returns the number of jobs run.
		/// </summary>
		public int RunDueJobs(DateTime now)
		{
			lock (runLock)
			{
				DataTable due;
				DbUtils.RunSelectCommand(@"SELECT ID, TaskName, StartAtTime, Args FROM HRMS_JobSchedulers
					WHERE StartAtTime <= ? AND ConnectionString = ? ORDER BY StartAtTime, FCreateTime",
					out due, DbUtils.MakeDateTimeInParam("", now), DbUtils.MakeInt32InParam("", Queued));
				int done = 0;
				foreach (DataRow row in due.Rows)
				{
					Guid id = DbUtils.GetGuidValue(row["ID"]);
					try
					{
						// This module also carries classes the product kept in other assemblies (the payroll's
						// SynchronizeSalaryAffair): a type its named assembly does not give is looked for here.
						string taskName = row["TaskName"].ToString();
						Type type = Type.GetType(taskName, false)
							?? typeof(SimpleSchedulerService).Assembly.GetType(taskName.Split(',')[0].Trim(), true);
						JobEntry job = new JobEntry((DateTime)row["StartAtTime"], type, DbUtils.GetStringValue(row["Args"]));
						new RunInTransaction().Run(new RunInTransactionDelegate(delegate
						{
							((IScheduledJob)Activator.CreateInstance(type)).Execute(job);
							DbUtils.RunCommand("DELETE FROM HRMS_JobSchedulers WHERE ID = ?", DbUtils.MakeGuidInParam("", id));
						}));
						done++;
					}
					catch (Exception e)
					{
						System.Diagnostics.Trace.TraceError("Scheduled job " + row["TaskName"] + " failed: " + e);
						DbUtils.RunCommand("UPDATE HRMS_JobSchedulers SET ConnectionString = ? WHERE ID = ?",
							DbUtils.MakeInt32InParam("", Lost), DbUtils.MakeGuidInParam("", id));
					}
				}
				return done;
			}
		}
	}
}
