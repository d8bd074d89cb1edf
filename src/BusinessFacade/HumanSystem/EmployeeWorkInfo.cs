using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>
	/// An employee's work data (the HM_EM_WorkInfo row): employee type (Type_, an HM_EM_WorkType
	/// ID), job level (GradeID), dates.
	/// </summary>
	public class EmployeeWorkInfo
	{
		private readonly Guid _empId;
		private readonly Guid _jobLevelId;

		/// <summary>Loads the employee's work data; an employee without a row throws ArgumentException.</summary>
		public EmployeeWorkInfo(Guid empID)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT w.*, t.InPositionNumber FROM HM_EM_WorkInfo w
				LEFT JOIN HM_EM_WorkType t ON t.ID = w.Type_ WHERE w.EM_ID = ?", out table, DbUtils.MakeGuidInParam("EM_ID", empID));
			if (table.Rows.Count == 0)
			{
				throw new ArgumentException("No work information for employee " + empID + ".", "empID");
			}
			DataRow row = table.Rows[0];
			_empId = empID;
			Type = DbUtils.GetInt32Value(row["Type_"]);
			_jobLevelId = DbUtils.GetGuidValue(row["GradeID"]);
			EnterDate = DbUtils.GetDateTimeValue(row["EnterDate"]);
			InDueDate = DbUtils.GetDateTimeValue(row["IndueDate"]);
			ProbationTerm = row["ProbationTerm"];
			IsMothballManpower = DbUtils.GetInt32Value(row["IsMothballManpower"]) == 1;
			ISInPositionNumber = DbUtils.GetInt32Value(row["InPositionNumber"]) == 1;
		}

		/// <summary>The employee type (HM_EM_WorkInfo.Type_); see EmployeeType.</summary>
		public int Type { get; set; }
		public bool IsMothballManpower { get; set; }
		/// <summary>Whether the employee's type counts against the position's headcount (HM_EM_WorkType.InPositionNumber = 1).</summary>
		public bool ISInPositionNumber { get; set; }
		public DateTime EnterDate { get; set; }
		/// <summary>The probation term as stored (DBNull when empty).</summary>
		public object ProbationTerm { get; set; }
		public DateTime InDueDate { get; set; }

		/// <summary>The employee's job level, or null.</summary>
		public JobLevel JobLevel
		{
			get { return _jobLevelId == Guid.Empty ? null : new JobLevel(_jobLevelId); }
		}

		/// <summary>Sets the employee's job level.</summary>
		public void UpdateJobLevel(Guid guid)
		{
			DbUtils.RunCommand("UPDATE HM_EM_WorkInfo SET GradeID = ? WHERE EM_ID = ?",
				DbUtils.MakeGuidInParam("GradeID", guid), DbUtils.MakeGuidInParam("EM_ID", _empId));
		}

		/// <summary>The employee's HM_EM_WorkInfo row (no rows when there is none).</summary>
		public static DataTable GetWorkInfo(Guid empID)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT * FROM HM_EM_WorkInfo WHERE EM_ID = ?", out table, DbUtils.MakeGuidInParam("EM_ID", empID));
			return table;
		}

		/// <summary>
		/// For an employee who leaves before being confirmed (any type but Regular), clears the
		/// planned confirmation date; a regular employee's confirmation date is kept.
		/// </summary>
		public static void SetIndueDateToNullWhenIsProbation(System.Guid iD)
		{
			DbUtils.RunCommand("UPDATE HM_EM_WorkInfo SET IndueDate = NULL WHERE EM_ID = ? AND (Type_ IS NULL OR Type_ <> ?)",
				DbUtils.MakeGuidInParam("EM_ID", iD), DbUtils.MakeInt32InParam("Type_", (int)EmployeeType.Regular));
		}
	}
}
