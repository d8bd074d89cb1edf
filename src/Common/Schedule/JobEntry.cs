using System;

namespace Kingdee.ERP.HRMS.Common.Schedule
{
	/// <summary>
	/// A job to run at a given time: the IScheduledJob type that runs it and its argument string
	/// (comma separated; each job reads its own arguments out of it).
	/// </summary>
	public class JobEntry
	{
		public string ArgsString { get; set; }
		public DateTime StartAtTime { get; set; }
		public Type JobType { get; set; }

		public JobEntry(DateTime time, Type type, string argsString)
		{
			StartAtTime = time;
			JobType = type;
			ArgsString = argsString;
		}
	}
}
