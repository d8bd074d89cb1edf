using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
	/// <summary>
	/// A training activity, announced by a training notice (TR_TrainActivity). RunStatus: 2 approved (its
	/// participants get training records), 3 rejected or broken off. Its classes are TR_TrainActivityClass rows.
	/// </summary>
	public class TrainActivity
	{
		private Guid _id;

		/// <summary>Loads the activity; an id without a row gives an empty activity whose Save changes nothing.</summary>
		public TrainActivity(Guid dataId)
		{
			_id = dataId;
			DataTable table;
			DbUtils.RunSelectCommand("SELECT RunStatus, ApproveDate FROM TR_TrainActivity WHERE ID = ?", out table, DbUtils.MakeGuidInParam("ID", dataId));
			if (table.Rows.Count > 0)
			{
				RunStatus = DbUtils.GetInt32Value(table.Rows[0]["RunStatus"]);
				ApproveDate = DbUtils.GetDateTimeValue(table.Rows[0]["ApproveDate"]);
			}
		}

		public int RunStatus { get; set; }

		public void Save()
		{
			DbUtils.RunCommand("UPDATE TR_TrainActivity SET RunStatus = ?, ApproveDate = ? WHERE ID = ?",
				DbUtils.MakeInt32InParam("RunStatus", RunStatus), DbUtils.MakeInParam("ApproveDate", DbUtils.GetNullValue(ApproveDate)), DbUtils.MakeGuidInParam("ID", _id));
		}

		/// <summary>The class's channel; isMain = 1 asks for its main one. Guid.Empty when there is none.</summary>
		public static Guid GetTheChanelId(Guid classID, int isMain)
		{
			return DbUtils.GetGuidValue(DbUtils.RunScalarCommand("SELECT ChannelID FROM TR_ClassChannel WHERE ClassID = ? AND IsMain = ?",
				DbUtils.MakeGuidInParam("ClassID", classID), DbUtils.MakeInt32InParam("IsMain", isMain)));
		}

		/// <summary>The class's teacher; isMain = 1 asks for its main one. Guid.Empty when there is none.</summary>
		public static Guid GetTheTeacherId(Guid classID, int isMain)
		{
			return DbUtils.GetGuidValue(DbUtils.RunScalarCommand("SELECT TeacherID FROM TR_ClassTeacher WHERE ClassID = ? AND IsMain = ?",
				DbUtils.MakeGuidInParam("ClassID", classID), DbUtils.MakeInt32InParam("IsMain", isMain)));
		}

		/// <summary>DateTime.MinValue when the activity has none.</summary>
		public DateTime ApproveDate { get; set; }
	}
}
