using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>A job level (a row of Org_JobClass) and the job grade it belongs to.</summary>
	public class JobLevel
	{
		/// <summary>Loads the job level; an unknown ID throws ArgumentException.</summary>
		public JobLevel(Guid guid)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT l.Name, l.GradeID, g.Name AS GradeName FROM Org_JobClass l
				LEFT JOIN ORG_JobGrade g ON g.ID = l.GradeID WHERE l.ID = ?", out table, DbUtils.MakeGuidInParam("ID", guid));
			if (table.Rows.Count == 0)
			{
				throw new ArgumentException("No job level with ID " + guid + ".", "guid");
			}
			DataRow row = table.Rows[0];
			ID = guid;
			Name = DbUtils.GetStringValue(row["Name"]);
			if (row["GradeName"] != DBNull.Value)
			{
				Grade = new Grade();
				Grade.ID = DbUtils.GetGuidValue(row["GradeID"]);
				Grade.Name = DbUtils.GetStringValue(row["GradeName"]);
			}
		}

		public string Name { get; set; }
		public Guid ID { get; set; }
		/// <summary>The job grade, or null.</summary>
		public Grade Grade { get; set; }

		public static bool Exists(Guid jobLevelId)
		{
			return DbUtils.GetInt32Value(DbUtils.RunScalarCommand("SELECT COUNT(*) FROM Org_JobClass WHERE ID = ?",
				DbUtils.MakeGuidInParam("ID", jobLevelId))) > 0;
		}
	}
}
