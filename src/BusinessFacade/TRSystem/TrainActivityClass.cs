using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
	/// <summary>
	/// A class held within a training activity (TR_TrainActivityClass): Id is the row, ClassId the course
	/// class it runs. The object-typed properties hold the column values as read (DBNull when empty).
	/// </summary>
	public class TrainActivityClass
	{
		/// <summary>The classes of the activity whose id activityId holds (columns Id, ClassId); a non-empty classId keeps only those of that course class.</summary>
		public static DataTable GetItemList(string activityId, string classId)
		{
			DataTable table;
			if (classId == null || classId.Length == 0)
			{
				DbUtils.RunSelectCommand("SELECT Id, ClassId FROM TR_TrainActivityClass WHERE ActivityId = ?", out table,
					DbUtils.MakeGuidInParam("ActivityId", new Guid(activityId)));
			}
			else
			{
				DbUtils.RunSelectCommand("SELECT Id, ClassId FROM TR_TrainActivityClass WHERE ActivityId = ? AND ClassId = ?", out table,
					DbUtils.MakeGuidInParam("ActivityId", new Guid(activityId)), DbUtils.MakeGuidInParam("ClassId", new Guid(classId)));
			}
			return table;
		}

		/// <summary>Loads the class; an id without a row leaves every value empty.</summary>
		public TrainActivityClass(Guid classID)
		{
			TrainPlace = string.Empty;
			PlanStartDate = PlanEndDate = ClassCharacter = TrainCharacter = PlanHours = DBNull.Value;
			DataTable table;
			DbUtils.RunSelectCommand("SELECT * FROM TR_TrainActivityClass WHERE Id = ?", out table, DbUtils.MakeGuidInParam("Id", classID));
			if (table.Rows.Count > 0)
			{
				DataRow row = table.Rows[0];
				PlanStartDate = row["PlanStartDate"];
				PlanEndDate = row["PlanEndDate"];
				ClassCharacter = row["ClassCharacter"];
				TrainCharacter = row["TrainCharacter"];
				PlanHours = row["PlanHours"];
				TrainPlace = DbUtils.GetStringValue(row["TrainPlace"]);
				HasCertificate = DbUtils.GetInt32Value(row["HasCertificate"]) == 1;
				HasContract = DbUtils.GetInt32Value(row["HasContract"]) == 1;
			}
		}

		public object PlanStartDate { get; set; }
		public object PlanEndDate { get; set; }
		public object ClassCharacter { get; set; }
		public object TrainCharacter { get; set; }
		public object PlanHours { get; set; }
		public string TrainPlace { get; set; }
		public bool HasCertificate { get; set; }
		public bool HasContract { get; set; }
	}
}
