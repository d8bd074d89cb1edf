using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>A job (a row of ORG_Job) and its category.</summary>
	public class Job
	{
		/// <summary>Loads the job; an unknown ID throws ArgumentException.</summary>
		public Job(Guid ownerId)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT j.ID, j.Name, c.Name AS CategoryName FROM ORG_Job j
				LEFT JOIN ORG_JobCategory c ON c.ID = j.CategoryID WHERE j.ID = ?", out table, DbUtils.MakeGuidInParam("ID", ownerId));
			if (table.Rows.Count == 0)
			{
				throw new ArgumentException("No job with ID " + ownerId + ".", "ownerId");
			}
			DataRow row = table.Rows[0];
			ID = ownerId;
			Name = DbUtils.GetStringValue(row["Name"]);
			if (row["CategoryName"] != DBNull.Value)
			{
				Category = new JobCategory();
				Category.Name = DbUtils.GetStringValue(row["CategoryName"]);
			}
		}

		public Guid ID { get; set; }
		public string Name { get; set; }
		/// <summary>The job's category, or null.</summary>
		public JobCategory Category { get; set; }
	}
}
