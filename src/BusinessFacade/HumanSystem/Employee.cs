using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>
	/// An employee: the fields of an HM_Employees row, and what hangs off it (account, positions,
	/// unit, work info, team) loaded on first read. The primary position is the ORG_Position_Employee
	/// row with IsPrimary = 1, the part-time positions are the others; the unit, company and team are
	/// those of the primary position.
	/// </summary>
	public class Employee
	{
		private User _user;
		private bool _userLoaded;
		private PositionCollection _positions;
		private EmployeeWorkInfo _workInfo;

		/// <summary>The employee with this EM_ID, or null.</summary>
		public static Employee GetEmployee(Guid principalID)
		{
			DataRow row = Load(principalID);
			return row == null ? null : new Employee(row);
		}

		/// <summary>The employee behind the account, read through the given connection string; null when there is none.</summary>
		public static Employee GetEmployee(string connstr, string userAccount)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT e.* FROM HM_Employees e
				INNER JOIN HRMS_Users u ON u.FEmpID = e.EM_ID
				WHERE u.Account = ?", connstr, out table, DbUtils.MakeNVarCharInParam("Account", userAccount, 50));
			return table.Rows.Count == 0 ? null : new Employee(table.Rows[0]);
		}

		private static DataRow Load(Guid id)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT * FROM HM_Employees WHERE EM_ID = ?", out table, DbUtils.MakeGuidInParam("EM_ID", id));
			return table.Rows.Count == 0 ? null : table.Rows[0];
		}

		/// <summary>From a row of HM_Employees.</summary>
		public Employee(DataRow dataRow)
		{
			ID = DbUtils.GetGuidValue(dataRow["EM_ID"]);
			Name = DbUtils.GetStringValue(dataRow["Name"]);
			Code = DbUtils.GetStringValue(dataRow["Code"]);
			IDCardID = DbUtils.GetStringValue(dataRow["IDCardID"]);
			Passport = DbUtils.GetStringValue(dataRow["Passport"]);
			Sex = DbUtils.GetInt32Value(dataRow["Sex"]);
			Birthday = DbUtils.GetStringValue(dataRow["Birthday"]);
			RetirementDate = DbUtils.GetStringValue(dataRow["RetirementDate"]);
			Pay = DbUtils.GetValue(dataRow["Pay"]) == null ? 0d : Convert.ToDouble(dataRow["Pay"]);
		}

		/// <summary>Loads the employee; an unknown ID throws ArgumentException.</summary>
		public Employee(Guid currentEmID) : this(LoadExisting(currentEmID))
		{
		}

		private static DataRow LoadExisting(Guid id)
		{
			DataRow row = Load(id);
			if (row == null)
			{
				throw new ArgumentException("No employee with ID " + id + ".", "currentEmID");
			}
			return row;
		}

		public Guid ID { get; set; }
		public string Name { get; set; }
		public string Code { get; set; }
		public string IDCardID { get; set; }
		public string Passport { get; set; }
		public int Sex { get; set; }
		public string Birthday { get; set; }
		public string RetirementDate { get; set; }
		public double Pay { get; set; }

		/// <summary>The employee's account (the first HRMS_Users row with this FEmpID), or null.</summary>
		public User User
		{
			get
			{
				if (!_userLoaded)
				{
					User[] users = UserFactory.Instance.GetUserbyEmpid(ID);
					_user = users.Length == 0 ? null : users[0];
					if (_user != null)
					{
						_user.Owner = this;
					}
					_userLoaded = true;
				}
				return _user;
			}
		}

		/// <summary>The ID of the employee's account, Guid.Empty without one.</summary>
		public Guid userID
		{
			get { return User == null ? Guid.Empty : User.ID; }
		}

		/// <summary>The account of the employee (HRMS_Users.Account), or an empty string.</summary>
		public string getAccountByEmid(Guid eM_ID)
		{
			return DbUtils.GetStringValue(DbUtils.RunScalarCommand("SELECT Account FROM HRMS_Users WHERE FEmpID = ?",
				DbUtils.MakeGuidInParam("FEmpID", eM_ID)));
		}

		/// <summary>Every position the employee holds, the primary one first.</summary>
		public PositionCollection Positions
		{
			get
			{
				if (_positions == null)
				{
					DataTable table;
					DbUtils.RunSelectCommand(@"SELECT p.*, pe.IsPrimary AS HeldAsPrimary FROM ORG_Position p
						INNER JOIN ORG_Position_Employee pe ON pe.PositionID = p.ID
						WHERE pe.EmID = ? ORDER BY pe.IsPrimary DESC, pe.Index_", out table, DbUtils.MakeGuidInParam("EmID", ID));
					_positions = new PositionCollection();
					foreach (DataRow row in table.Rows)
					{
						Position position = new Position(row);
						position.HeldAsPrimary = DbUtils.GetInt32Value(row["HeldAsPrimary"]) == 1;
						_positions.Add(position);
					}
				}
				return _positions;
			}
		}

		/// <summary>The primary position, or null.</summary>
		public Position PrimaryPosition
		{
			get
			{
				foreach (Position position in Positions)
				{
					if (position.HeldAsPrimary)
					{
						return position;
					}
				}
				return null;
			}
		}

		/// <summary>The positions held besides the primary one.</summary>
		public PositionCollection PartTimePositions
		{
			get
			{
				PositionCollection positions = new PositionCollection();
				foreach (Position position in Positions)
				{
					if (!position.HeldAsPrimary)
					{
						positions.Add(position);
					}
				}
				return positions;
			}
		}

		/// <summary>The unit of the primary position, or null.</summary>
		public OrganizationalUnit OrganizationalUnit
		{
			get { return PrimaryPosition == null ? null : PrimaryPosition.OrganizationalUnit; }
		}

		public string OrgUnitName
		{
			get { return OrganizationalUnit == null ? null : OrganizationalUnit.Name; }
		}

		/// <summary>The company the employee's unit belongs to, or null.</summary>
		public Company Company
		{
			get { return OrganizationalUnit == null ? null : Company.GetCompany(OrganizationalUnit.ID); }
		}

		public EmployeeWorkInfo WorkInfo
		{
			get
			{
				if (_workInfo == null)
				{
					_workInfo = new EmployeeWorkInfo(ID);
				}
				return _workInfo;
			}
		}

		/// <summary>The team (unit) of the primary position, or null.</summary>
		public Team Team
		{
			get { return OrganizationalUnit == null ? null : new Team(OrganizationalUnit); }
		}

		/// <summary>The units (OrganizationalUnit objects) whose principal position the employee holds.</summary>
		public IList ManageTeams
		{
			get
			{
				ArrayList units = new ArrayList();
				foreach (Position position in Positions)
				{
					if (position.IsPrincipal && position.OrgUnitID != Guid.Empty)
					{
						units.Add(position.OrganizationalUnit);
					}
				}
				return units;
			}
		}

		public static void SetDimission(ArrayList empIDList, DateTime fireDate) { throw new NotImplementedException(); }
		public static string GetEmployeeProcessStatus(Guid empID) { throw new NotImplementedException(); }
		public static void ChangeEmpInfo(string[] emIds, DateTime dt, string v) { throw new NotImplementedException(); }
		public static void InDue(ArrayList empIds) { throw new NotImplementedException(); }
		public static DataTable GetStatusOfWorkflowByEmpId(Guid empId) { throw new NotImplementedException(); }
		public static void SetRetirement(string[] retiredID, DateTime dt) { throw new NotImplementedException(); }
		public static DataTable GetCheckEmployeePositionDateInfo(string strBossEmpId, DateTime dateEff) { throw new NotImplementedException(); }
	}
}
