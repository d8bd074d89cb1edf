// Part of the stand-in for the XPDL workflow engine, which is not part of this repository: who the performers of an activity are.
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow.Enactment
{
	/// <summary>
	/// Resolves an activity's performers to employees (HM_Employees EM_ID and Name) through the
	/// organisation tables: a fixed employee, the initiator, the principals of his unit (or of the
	/// first unit above it with a principal other than him), a position's holders, a unit's principals.
	/// </summary>
	internal static class Performers
	{
		/// <summary>The employees (id, name); null when the participant depends on an activity not yet run.</summary>
		public static List<KeyValuePair<string, string>> Resolve(string connstr, Model.Participant participant, string initiatorEmpId)
		{
			switch (participant.ParticipantType)
			{
				case Model.ParticipantType.Position:
					return Employees(connstr, "SELECT e.EM_ID, e.Name FROM org_position_employee pe INNER JOIN HM_Employees e ON e.EM_ID = pe.EmID WHERE pe.PositionID = ?", participant.ParterId);
				case Model.ParticipantType.OrganizationalUnitPrincipal:
					return Principals(connstr, participant.ParterId);
			}
			switch (participant.RelationType)
			{
				case Model.RelationType.None:
					return Employee(connstr, participant.ParterId);
				case Model.RelationType.Self:
					return Employee(connstr, initiatorEmpId);
				case Model.RelationType.Manager:
				case Model.RelationType.CPAndManager:
					return Managers(connstr, initiatorEmpId);
				default:
					return null;
			}
		}

		/// <summary>The employees of all the activity's performers in their order, those decided later left out.</summary>
		public static List<KeyValuePair<string, string>> ResolveAll(string connstr, Model.Activity activity, string initiatorEmpId)
		{
			List<KeyValuePair<string, string>> employees = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < activity.Performers.Count; i++)
			{
				List<KeyValuePair<string, string>> resolved = Resolve(connstr, activity.Performers[i], initiatorEmpId);
				if (resolved != null)
					employees.AddRange(resolved);
			}
			return employees;
		}

		/// <summary>The employee (id, name) of that id; none for no id.</summary>
		public static List<KeyValuePair<string, string>> Employee(string connstr, string empId)
		{
			return Employees(connstr, "SELECT EM_ID, Name FROM HM_Employees WHERE EM_ID = ?", empId);
		}

		/// <summary>Whether someone can do the activity: a performer that resolves to an employee, or to one decided later.</summary>
		public static bool HasPerformer(string connstr, Model.Activity activity, string initiatorEmpId)
		{
			for (int i = 0; i < activity.Performers.Count; i++)
			{
				List<KeyValuePair<string, string>> employees = Resolve(connstr, activity.Performers[i], initiatorEmpId);
				if (employees == null || employees.Count > 0)
					return true;
			}
			return false;
		}

		private static List<KeyValuePair<string, string>> Managers(string connstr, string initiatorEmpId)
		{
			DataTable dt;
			DbUtils.RunSelectCommand("SELECT p.UnitID FROM org_position_employee pe INNER JOIN ORG_Position p ON p.ID = pe.PositionID WHERE pe.EmID = ? AND pe.IsPrimary = 1",
				connstr, out dt, DbUtils.MakeNVarCharInParam("EmID", initiatorEmpId, 36));
			object unit = dt.Rows.Count == 0 ? null : dt.Rows[0][0];
			while (unit != null && !(unit is DBNull))
			{
				List<KeyValuePair<string, string>> principals = Principals(connstr, unit.ToString());
				principals.RemoveAll(e => string.Equals(e.Key, initiatorEmpId, StringComparison.OrdinalIgnoreCase));
				if (principals.Count > 0)
					return principals;
				DbUtils.RunSelectCommand("SELECT ParentID FROM ORG_Unit WHERE ID = ?", connstr, out dt, DbUtils.MakeNVarCharInParam("ID", unit.ToString(), 36));
				unit = dt.Rows.Count == 0 ? null : dt.Rows[0][0];
			}
			return new List<KeyValuePair<string, string>>();
		}

		private static List<KeyValuePair<string, string>> Principals(string connstr, string unitId)
		{
			return Employees(connstr, "SELECT e.EM_ID, e.Name FROM org_position_employee pe INNER JOIN ORG_Position p ON p.ID = pe.PositionID INNER JOIN HM_Employees e ON e.EM_ID = pe.EmID WHERE p.UnitID = ? AND p.IsPrincipal = 1", unitId);
		}

		/// <summary>The rows (id, name) of a query by one id; none for no id.</summary>
		internal static List<KeyValuePair<string, string>> Employees(string connstr, string sql, string id)
		{
			List<KeyValuePair<string, string>> employees = new List<KeyValuePair<string, string>>();
			if (string.IsNullOrEmpty(id))
				return employees;
			DataTable dt;
			DbUtils.RunSelectCommand(sql, connstr, out dt, DbUtils.MakeNVarCharInParam("id", id, 36));
			foreach (DataRow row in dt.Rows)
				employees.Add(new KeyValuePair<string, string>(row[0].ToString(), row[1].ToString()));
			return employees;
		}
	}
}
