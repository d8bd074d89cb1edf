using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>A job (a row of ORG_Job) and its category.</summary>
	public class Job
	{
		/// <summary>
		/// Loads the job. A job that no longer exists (unknown ID) has no name and equals null, so
		/// that a caller that tests the loaded object passes it over (ProcessOwnerFactory prunes its owners).
		/// </summary>
		public Job(Guid ownerId)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT j.ID, j.Name, c.Name AS CategoryName FROM ORG_Job j
				LEFT JOIN ORG_JobCategory c ON c.ID = j.CategoryID WHERE j.ID = ?", out table, DbUtils.MakeGuidInParam("ID", ownerId));
			ID = ownerId;
			if (table.Rows.Count == 0)
			{
				return;
			}
			exists = true;
			DataRow row = table.Rows[0];
			Name = DbUtils.GetStringValue(row["Name"]);
			if (row["CategoryName"] != DBNull.Value)
			{
				Category = new JobCategory();
				Category.Name = DbUtils.GetStringValue(row["CategoryName"]);
			}
		}

		private readonly bool exists;

		public static bool operator ==(Job left, Job right)
		{
			return ReferenceEquals(Existing(left), Existing(right));
		}

		public static bool operator !=(Job left, Job right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		private static Job Existing(Job job)
		{
			return ReferenceEquals(job, null) || !job.exists ? null : job;
		}

		public Guid ID { get; set; }
		public string Name { get; set; }
		/// <summary>The job's category, or null.</summary>
		public JobCategory Category { get; set; }
	}
}
