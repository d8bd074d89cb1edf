using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>
	/// A position (a row of ORG_Position). Positions form a reporting tree: HigherUp is the parent
	/// position (ParentID), NextPositions the positions directly below. Owners are the employees
	/// holding the position (ORG_Position_Employee), primary or part-time.
	/// </summary>
	public class Position
	{
		private Guid _parentId;
		private Guid _jobId;
		private OrganizationalUnit _unit;

		/// <summary>The position with this ID, or null.</summary>
		public static Position GetPosition(Guid guid)
		{
			DataRow row = Load(guid);
			return row == null ? null : new Position(row);
		}

		public static bool IsExist(Guid participantId)
		{
			return Load(participantId) != null;
		}

		private static DataRow Load(Guid id)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT * FROM ORG_Position WHERE ID = ?", out table, DbUtils.MakeGuidInParam("ID", id));
			return table.Rows.Count == 0 ? null : table.Rows[0];
		}

		/// <summary>The positions of a query on ORG_Position.</summary>
		internal static PositionCollection List(string sql, params IDbDataParameter[] parameters)
		{
			DataTable table;
			DbUtils.RunSelectCommand(sql, out table, parameters);
			PositionCollection positions = new PositionCollection();
			foreach (DataRow row in table.Rows)
			{
				positions.Add(new Position(row));
			}
			return positions;
		}

		/// <summary>From a row of ORG_Position.</summary>
		internal Position(DataRow row)
		{
			ID = DbUtils.GetGuidValue(row["ID"]);
			Name = DbUtils.GetStringValue(row["Name"]);
			OrgUnitID = DbUtils.GetGuidValue(row["UnitID"]);
			_parentId = DbUtils.GetGuidValue(row["ParentID"]);
			_jobId = DbUtils.GetGuidValue(row["JobID"]);
			Guid typeId = DbUtils.GetGuidValue(row["PositionTypeID"]);
			PositionTypeID = typeId == Guid.Empty ? null : typeId.ToString();
			IsPrincipal = DbUtils.GetInt32Value(row["IsPrincipal"]) == 1;
		}

		/// <summary>Loads the position; an unknown ID throws ArgumentException.</summary>
		public Position(Guid receiverID) : this(LoadExisting(receiverID))
		{
		}

		private static DataRow LoadExisting(Guid id)
		{
			DataRow row = Load(id);
			if (row == null)
			{
				throw new ArgumentException("No position with ID " + id + ".", "receiverID");
			}
			return row;
		}

		public Guid ID { get; set; }
		public string Name { get; set; }
		public Guid OrgUnitID { get; set; }
		/// <summary>The position property's ID as text, null when the position has none.</summary>
		public string PositionTypeID { get; set; }
		/// <summary>Whether this is the head position of its unit.</summary>
		public bool IsPrincipal { get; set; }
		/// <summary>Set on the positions of Employee.Positions: whether the employee holds this one as primary.</summary>
		internal bool HeldAsPrimary { get; set; }

		public bool HasJob
		{
			get { return _jobId != Guid.Empty; }
		}

		/// <summary>The job of the position, or null.</summary>
		public Job Job
		{
			get { return HasJob ? new Job(_jobId) : null; }
		}

		/// <summary>The position this one reports to, or null at the top.</summary>
		public Position HigherUp
		{
			get { return _parentId == Guid.Empty ? null : GetPosition(_parentId); }
		}

		/// <summary>The positions reporting directly to this one.</summary>
		public PositionCollection NextPositions
		{
			get { return List("SELECT * FROM ORG_Position WHERE ParentID = ? ORDER BY Name", DbUtils.MakeGuidInParam("ParentID", ID)); }
		}

		/// <summary>Same as NextPositions.</summary>
		public PositionCollection SubPositions
		{
			get { return NextPositions; }
		}

		/// <summary>The employees holding the position, read on each call.</summary>
		public EmployeeCollection Owners
		{
			get
			{
				DataTable table;
				DbUtils.RunSelectCommand(@"SELECT e.* FROM HM_Employees e
					INNER JOIN ORG_Position_Employee pe ON pe.EmID = e.EM_ID
					WHERE pe.PositionID = ? ORDER BY pe.IsPrimary DESC, e.Code", out table, DbUtils.MakeGuidInParam("PositionID", ID));
				return new EmployeeCollection(table);
			}
		}

		public OrganizationalUnit OrganizationalUnit
		{
			get
			{
				if (_unit == null && OrgUnitID != Guid.Empty)
				{
					_unit = OrganizationalUnit.GetOrganizationalUnit(OrgUnitID);
				}
				return _unit;
			}
		}

		/// <summary>The unit's full name and the position's name: "Company/Sales/Clerk".</summary>
		public string FullName
		{
			get { return OrganizationalUnit == null ? Name : OrganizationalUnit.FullName + "/" + Name; }
		}

		/// <summary>The name of the position property (ORG_PositionType), or null.</summary>
		public string PositionTypeName
		{
			get
			{
				if (PositionTypeID == null)
				{
					return null;
				}
				object name = DbUtils.RunScalarCommand("SELECT Name FROM ORG_PositionType WHERE ID = ?",
					DbUtils.MakeGuidInParam("ID", new Guid(PositionTypeID)));
				return name == null ? null : DbUtils.GetStringValue(name);
			}
		}

		/// <summary>The ID of the company the position's unit belongs to, Guid.Empty when none.</summary>
		public static Guid GetCompanyID(Guid b_PositionID)
		{
			Position position = GetPosition(b_PositionID);
			Company company = position == null ? null : Company.GetCompany(position.OrganizationalUnit);
			return company == null ? Guid.Empty : company.ID;
		}

		/// <summary>The name of the job system of the position's job (job, category, system), or an empty string.</summary>
		public static string GetJobSystemName(Guid positionIDAfter)
		{
			return DbUtils.GetStringValue(DbUtils.RunScalarCommand(@"SELECT s.Name FROM ORG_Position p
				INNER JOIN ORG_Job j ON j.ID = p.JobID
				INNER JOIN ORG_JobCategory c ON c.ID = j.CategoryID
				INNER JOIN ORG_JobSystem s ON s.ID = c.JobSystemID
				WHERE p.ID = ?", DbUtils.MakeGuidInParam("ID", positionIDAfter)));
		}

		/// <summary>
		/// The next year's HR plan lines (ORG_PositionPlan: PositionID, CheckStatus) of the positions in
		/// the unit with this code and the units below it (codes that start with it).
		/// </summary>
		public static DataTable GetPositionPlanInfo(string strOrgUnitCode)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT pp.PositionID, pp.CheckStatus FROM ORG_PositionPlan pp
				INNER JOIN ORG_Position p ON p.ID = pp.PositionID
				INNER JOIN ORG_Unit u ON u.ID = p.UnitID
				WHERE u.Code LIKE ?", out table, DbUtils.MakeNVarCharInParam("Code", strOrgUnitCode + "%", 255));
			return table;
		}

		/// <summary>Sets the check status of the position's plan line: 2 approved, 3 rejected or broken off.</summary>
		public static void SetHrPlanCheckStatus(Guid positionID, int status)
		{
			DbUtils.RunCommand("UPDATE ORG_PositionPlan SET CheckStatus = ? WHERE PositionID = ?",
				DbUtils.MakeInt32InParam("CheckStatus", status), DbUtils.MakeGuidInParam("PositionID", positionID));
		}

		/// <summary>
		/// Whether an employee of the position may change from oldType to newType (HM_EM_WorkType IDs,
		/// or EmployeeType names) within the position's headcount: "" when he may, else the message.
		/// Only a change from a type outside the headcount (InPositionNumber 0) to one inside it takes a place.
		/// </summary>
		public static string IsEnableToChangeEmpTypeToInPosNumType(Guid positionId, string newType, string oldType)
		{
			if (!IsInPositionNumberType(newType) || IsInPositionNumberType(oldType))
			{
				return "";
			}
			return CheckFreePlace(positionId);
		}

		/// <summary>
		/// Whether one more employee fits the position's headcount: "" when he does, else the message.
		/// flag "posSame": he stays on the position he holds and takes no further place; flag "1"/"0"
		/// (a secondment set to take a place of the position or not) decides alone; otherwise he takes a
		/// place when his type counts in the headcount: the type empType, else empId's present type.
		/// </summary>
		public static string IsEnableToAddEmp(Guid positionId, string empId, string empType, string flag)
		{
			bool takesPlace;
			if (flag == "posSame" || flag == "0")
			{
				takesPlace = false;
			}
			else if (flag == "1")
			{
				takesPlace = true;
			}
			else if (!string.IsNullOrEmpty(empType))
			{
				takesPlace = IsInPositionNumberType(empType);
			}
			else
			{
				takesPlace = !string.IsNullOrEmpty(empId) && new EmployeeWorkInfo(new Guid(empId)).ISInPositionNumber;
			}
			return takesPlace ? CheckFreePlace(positionId) : "";
		}

		/// <summary>Whether the employee type (an HM_EM_WorkType ID or an EmployeeType name) counts in the headcount.</summary>
		private static bool IsInPositionNumberType(string type)
		{
			int id = (int)(EmployeeType)Enum.Parse(typeof(EmployeeType), type, true);
			return DbUtils.GetInt32Value(DbUtils.RunScalarCommand("SELECT InPositionNumber FROM HM_EM_WorkType WHERE ID = ?",
				DbUtils.MakeInt32InParam("ID", id))) == 1;
		}

		/// <summary>
		/// "" when the position has a place left in its headcount (ORG_Position.PositionSetting, NULL: no
		/// limit), else the message. Taken are the holders counted in it (IsInludedInPositionSetting) and
		/// the pending changes the handlers keep in ORG_Position_EmpCountChangeInfo: arrivals less departures.
		/// </summary>
		private static string CheckFreePlace(Guid positionId)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT p.Name, p.PositionSetting,
				(SELECT COUNT(*) FROM ORG_Position_Employee pe WHERE pe.PositionID = p.ID AND pe.IsInludedInPositionSetting = 1) AS Held,
				(SELECT SUM(c.redployInInNumberOwner + c.unToInActInNumberOwner + c.reengageInNumberOwner
					+ c.tempTransInInNumberOwner + c.tempTransBackInInNumberOwner
					- c.redployOutInNumberOwner - c.inToUnActInNumberOwner - c.dimissionInNumberOwner - c.fireInNumberOwner
					- c.retireInNumberOwner - c.tempTransOutInNumberOwner - c.tempTransBackOutInNumberOwner)
					FROM ORG_Position_EmpCountChangeInfo c WHERE c.PositionID = p.ID) AS Pending
				FROM ORG_Position p WHERE p.ID = ?", out table, DbUtils.MakeGuidInParam("ID", positionId));
			if (table.Rows.Count == 0 || table.Rows[0]["PositionSetting"] == DBNull.Value)
			{
				return "";
			}
			DataRow row = table.Rows[0];
			int taken = DbUtils.GetInt32Value(row["Held"]) + DbUtils.GetInt32Value(row["Pending"]);
			if (taken < DbUtils.GetInt32Value(row["PositionSetting"]))
			{
				return "";
			}
			return "[" + DbUtils.GetStringValue(row["Name"]) + "] "
				+ HRResource.GetResource("该操作引起职员所任职位在编人数大于职位编制，操作失败！", "009004025667");
		}
	}
}
