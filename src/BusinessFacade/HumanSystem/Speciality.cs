using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>
	/// A professional title (a row of HM_EM_Speciality) and its category. An employee holds at most
	/// one title: the row of HM_EM_Speciality_Employee.
	/// </summary>
	public class Speciality
	{
		/// <summary>Loads the title; an unknown ID throws ArgumentException.</summary>
		public Speciality(Guid guid)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT s.Name, s.CategoryID, c.Name AS CategoryName FROM HM_EM_Speciality s
				LEFT JOIN HM_EM_Speciality_Category c ON c.ID = s.CategoryID WHERE s.ID = ?", out table, DbUtils.MakeGuidInParam("ID", guid));
			if (table.Rows.Count == 0)
			{
				throw new ArgumentException("No speciality with ID " + guid + ".", "guid");
			}
			DataRow row = table.Rows[0];
			ID = guid;
			Name = DbUtils.GetStringValue(row["Name"]);
			if (row["CategoryName"] != DBNull.Value)
			{
				Category = new SpecialCategory();
				Category.ID = DbUtils.GetGuidValue(row["CategoryID"]);
				Category.Name = DbUtils.GetStringValue(row["CategoryName"]);
			}
		}

		public string Name { get; set; }
		public Guid ID { get; set; }
		/// <summary>The title's category, or null.</summary>
		public SpecialCategory Category { get; set; }

		/// <summary>The employee's title, or null when the employee has none.</summary>
		public static EmployeeSpeciality GetEmployeeSpeciality(Employee employee)
		{
			object id = DbUtils.RunScalarCommand("SELECT SpecialityID FROM HM_EM_Speciality_Employee WHERE EM_ID = ?",
				DbUtils.MakeGuidInParam("EM_ID", employee.ID));
			if (id == null)
			{
				return null;
			}
			EmployeeSpeciality speciality = new EmployeeSpeciality();
			speciality.Title = new Speciality(DbUtils.GetGuidValue(id));
			return speciality;
		}

		/// <summary>
		/// Gives the employee this title in place of any earlier one; awardDate is the award date
		/// as text, empty for none.
		/// </summary>
		public void GrandEmloyee(Employee emp, string awardDate)
		{
			DbUtils.RunCommand("DELETE FROM HM_EM_Speciality_Employee WHERE EM_ID = ?", DbUtils.MakeGuidInParam("EM_ID", emp.ID));
			IDbDataParameter award = string.IsNullOrEmpty(awardDate)
				? DbUtils.MakeNVarCharInParam("AwardDate", null, 50)
				: DbUtils.MakeDateTimeInParam("AwardDate", DateTime.Parse(awardDate));
			DbUtils.RunCommand("INSERT INTO HM_EM_Speciality_Employee (EM_ID, SpecialityID, AwardDate) VALUES (?, ?, ?)",
				DbUtils.MakeGuidInParam("EM_ID", emp.ID), DbUtils.MakeGuidInParam("SpecialityID", ID), award);
		}

		public class EmployeeSpeciality
		{
			public Speciality Title { get; set; }
			// DimissionHandler.cs reaches the outer lookup through an alias to this nested type.
			public static EmployeeSpeciality GetEmployeeSpeciality(Employee employee) { return Speciality.GetEmployeeSpeciality(employee); }
		}
	}
}
