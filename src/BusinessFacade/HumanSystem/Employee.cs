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
			get { return Company.GetCompany(OrganizationalUnit); }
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

		/// <summary>
		/// The employees (ids as Guids or their text) leave the company: Status 2 (1 is in service,
		/// 3 retired) and their accounts stopped. Their positions and in-position records are left to
		/// the caller (the handlers' counters still read the primary assignment afterwards;
		/// SP_HR_InPositionhistoryInfo closes the records), and a withdraw can undo this
		/// (DimissionWithdrawDB.UpdateEmployeeInfo).
		/// </summary>
		public static void SetDimission(ArrayList empIDList, DateTime fireDate)
		{
			foreach (object id in empIDList)
			{
				Guid empId = new Guid(id.ToString());
				DbUtils.RunCommand("UPDATE HM_Employees SET Status = 2 WHERE EM_ID = ?", DbUtils.MakeGuidInParam("", empId));
				DbUtils.RunCommand("UPDATE HRMS_Users SET isstop = 1 WHERE FEmpID = ?", DbUtils.MakeGuidInParam("", empId));
			}
		}
		/// <summary>
		/// The employee's onboarding state (HM_Employees.ProcessStatus) as text: "1" while the
		/// onboarding workflow runs, "2" once approved; "" when none is set or the employee is unknown.
		/// </summary>
		public static string GetEmployeeProcessStatus(Guid empID)
		{
			return DbUtils.GetStringValue(DbUtils.RunScalarCommand("SELECT ProcessStatus FROM HM_Employees WHERE EM_ID = ?",
				DbUtils.MakeGuidInParam("EM_ID", empID)));
		}
		/// <summary>
		/// The employees' service status (operation): "intoun" takes them out of service (Status 4, the other
		/// statuses being 1 in service, 2 left, 3 retired) and stops their accounts; "untoin" puts them
		/// back in service (Status 1; the caller starts the accounts again). The date (DateTime.MinValue
		/// going back into service) is kept by the business record and the in-position history, not here.
		/// </summary>
		public static void ChangeEmpInfo(string[] emIds, DateTime date, string operation)
		{
			bool inService = operation == "untoin";
			foreach (string id in emIds)
			{
				Guid empId = new Guid(id);
				DbUtils.RunCommand("UPDATE HM_Employees SET Status = ? WHERE EM_ID = ?",
					DbUtils.MakeInt32InParam("", inService ? 1 : 4), DbUtils.MakeGuidInParam("", empId));
				if (!inService)
				{
					DbUtils.RunCommand("UPDATE HRMS_Users SET isstop = 1 WHERE FEmpID = ?", DbUtils.MakeGuidInParam("", empId));
				}
			}
		}
		/// <summary>
		/// The employees (ids as Guids or their text) are confirmed: their type becomes Regular
		/// (HM_EM_WorkInfo.Type_). IndueWithdrawDB.UndoIndue undoes it.
		/// </summary>
		public static void InDue(ArrayList empIds)
		{
			foreach (object id in empIds)
			{
				DbUtils.RunCommand("UPDATE HM_EM_WorkInfo SET Type_ = ? WHERE EM_ID = ?",
					DbUtils.MakeInt32InParam("Type_", (int)EmployeeType.Regular), DbUtils.MakeGuidInParam("EM_ID", new Guid(id.ToString())));
			}
		}
		/// <summary>
		/// The employee's pending business records (IsValidStatus 0), one row each: ID (text) and Type,
		/// '1' resignation, '2' dismissal, '3' in to not in service, '4' redeployment, '5' retirement,
		/// '6' secondment back, '7' secondment out, '8' job-level change.
		/// </summary>
		public static DataTable GetStatusOfWorkflowByEmpId(Guid empId)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT CONCAT(ID, '') AS ID, '1' AS Type FROM Wf_biz_DimissionInfo WHERE EM_ID = ? AND IsValidStatus = 0
				UNION ALL SELECT CONCAT(ID, ''), '2' FROM Wf_biz_FireInfo WHERE EM_ID = ? AND IsValidStatus = 0
				UNION ALL SELECT CONCAT(ID, ''), '3' FROM wf_biz_inunactivatedserviceinfo WHERE EM_ID = ? AND IsValidStatus = 0
				UNION ALL SELECT CONCAT(ID, ''), '4' FROM Wf_biz_RedployInfo WHERE EM_ID = ? AND IsValidStatus = 0
				UNION ALL SELECT CONCAT(ID, ''), '5' FROM Wf_biz_RetireInfo WHERE EM_ID = ? AND IsValidStatus = 0
				UNION ALL SELECT CONCAT(ID, ''), '6' FROM Wf_biz_TransferInInfo WHERE EM_ID = ? AND IsValidStatus = 0
				UNION ALL SELECT CONCAT(ID, ''), '7' FROM Wf_biz_TransferOutInfo WHERE EM_ID = ? AND IsValidStatus = 0
				UNION ALL SELECT CONCAT(ID, ''), '8' FROM HR_Wf_biz_RankChangeInfo WHERE EM_ID = ? AND FIsValidStatus = 0",
				out table, Ids(empId, 8));
			return table;
		}

		private static System.Data.IDbDataParameter[] Ids(Guid id, int count)
		{
			System.Data.IDbDataParameter[] parameters = new System.Data.IDbDataParameter[count];
			for (int i = 0; i < count; i++)
			{
				parameters[i] = DbUtils.MakeGuidInParam("", id);
			}
			return parameters;
		}
		/// <summary>
		/// The employees retire on retirementDate: Status 3, RetirementDate retirementDate (NULL for DateTime.MinValue), their
		/// accounts stopped. Positions are left to the caller, as in SetDimission.
		/// </summary>
		public static void SetRetirement(string[] retiredID, DateTime retirementDate)
		{
			foreach (string id in retiredID)
			{
				Guid empId = new Guid(id);
				DbUtils.RunCommand("UPDATE HM_Employees SET Status = 3, RetirementDate = ? WHERE EM_ID = ?",
					DbUtils.MakeInParam("", DbUtils.GetNullValue(retirementDate)),
					DbUtils.MakeGuidInParam("", empId));
				DbUtils.RunCommand("UPDATE HRMS_Users SET isstop = 1 WHERE FEmpID = ?", DbUtils.MakeGuidInParam("", empId));
			}
		}
		/// <summary>
		/// Of the employees in strBossEmpId (ids in single quotes, comma separated), those who took
		/// their present position (HM_EM_WorkInfo.InPositionDate) after dateEff: EM_ID, InPositionDate.
		/// </summary>
		public static DataTable GetCheckEmployeePositionDateInfo(string strBossEmpId, DateTime dateEff)
		{
			string[] ids = strBossEmpId.Split(',');
			System.Data.IDbDataParameter[] parameters = new System.Data.IDbDataParameter[ids.Length + 1];
			string markers = "";
			for (int i = 0; i < ids.Length; i++)
			{
				parameters[i] = DbUtils.MakeGuidInParam("", new Guid(ids[i].Trim().Trim('\'')));
				markers += i == 0 ? "?" : ", ?";
			}
			parameters[ids.Length] = DbUtils.MakeDateTimeInParam("", dateEff);
			DataTable table;
			DbUtils.RunSelectCommand("SELECT EM_ID, InPositionDate FROM HM_EM_WorkInfo WHERE EM_ID IN (" + markers + ") AND InPositionDate > ?",
				out table, parameters);
			return table;
		}
	}
}
