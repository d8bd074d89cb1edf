using System;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>
	/// An organizational unit (a row of ORG_Unit). Units form a tree through ParentID (HigherUp).
	/// The principal position is the unit's position marked IsPrincipal; the members are the
	/// accounts of everyone holding one of the unit's positions.
	/// </summary>
	public class OrganizationalUnit
	{
		private Guid _parentId;

		/// <summary>The unit with this ID, or null.</summary>
		public static OrganizationalUnit GetOrganizationalUnit(Guid orgUnitId)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT * FROM ORG_Unit WHERE ID = ?", out table, DbUtils.MakeGuidInParam("ID", orgUnitId));
			return table.Rows.Count == 0 ? null : new OrganizationalUnit(table.Rows[0]);
		}

		public static bool Exists(Guid guid)
		{
			return DbUtils.GetInt32Value(DbUtils.RunScalarCommand("SELECT COUNT(*) FROM ORG_Unit WHERE ID = ?",
				DbUtils.MakeGuidInParam("ID", guid))) > 0;
		}

		private OrganizationalUnit(DataRow row)
		{
			ID = DbUtils.GetGuidValue(row["ID"]);
			Code = DbUtils.GetStringValue(row["Code"]);
			Name = DbUtils.GetStringValue(row["Name"]);
			FullName = DbUtils.GetStringValue(row["FullName"]);
			IsCompany = DbUtils.GetInt32Value(row["IsCompany"]) == 1;
			_parentId = DbUtils.GetGuidValue(row["ParentID"]);
		}

		public Guid ID { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public string FullName { get; set; }
		internal bool IsCompany { get; set; }

		/// <summary>The unit above, or null at the top.</summary>
		public OrganizationalUnit HigherUp
		{
			get { return _parentId == Guid.Empty ? null : GetOrganizationalUnit(_parentId); }
		}

		/// <summary>The unit's positions.</summary>
		public PositionCollection Positions
		{
			get { return Position.List("SELECT * FROM ORG_Position WHERE UnitID = ? ORDER BY Name", DbUtils.MakeGuidInParam("UnitID", ID)); }
		}

		/// <summary>The unit's head position, or null when no position of the unit is marked IsPrincipal.</summary>
		public Position PrincipalPosition
		{
			get
			{
				PositionCollection positions = Position.List("SELECT * FROM ORG_Position WHERE UnitID = ? AND IsPrincipal = 1 ORDER BY Name",
					DbUtils.MakeGuidInParam("UnitID", ID));
				return positions.Count == 0 ? null : positions[0];
			}
		}

		/// <summary>The accounts of the employees holding the unit's positions, each once.</summary>
		public UserCollection Members
		{
			get
			{
				DataTable table;
				DbUtils.RunSelectCommand(@"SELECT DISTINCT u.* FROM HRMS_Users u
					INNER JOIN ORG_Position_Employee pe ON pe.EmID = u.FEmpID
					INNER JOIN ORG_Position p ON p.ID = pe.PositionID
					WHERE p.UnitID = ? ORDER BY u.Account", out table, DbUtils.MakeGuidInParam("UnitID", ID));
				return new UserCollection(table);
			}
		}
	}
}
