using System;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.MessageSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
	/// <summary>
	/// A sign-in account (a row of HRMS_Users). Owner is the employee behind it (FEmpID), loaded on
	/// first read. Two User objects with the same ID are equal, so hashtables and Contains treat a
	/// freshly loaded user as the one already held.
	/// </summary>
	public class User
	{
		private Guid _empId;
		private Employee _owner;
		private bool _ownerLoaded;

		public User(DataRow row)
		{
			ID = DbUtils.GetGuidValue(row["ID"]);
			Account = DbUtils.GetStringValue(row["Account"]);
			Name = DbUtils.GetStringValue(row["Name"]);
			_empId = DbUtils.GetGuidValue(row["FEmpID"]);
		}

		/// <summary>The user with this account, or null.</summary>
		public static User GetUser(string account)
		{
			return Load("SELECT * FROM HRMS_Users WHERE Account = ?", DbUtils.MakeNVarCharInParam("Account", account, 50));
		}

		/// <summary>The user with this ID, or null.</summary>
		public static User GetUser(Guid participantId)
		{
			return Load("SELECT * FROM HRMS_Users WHERE ID = ?", DbUtils.MakeGuidInParam("ID", participantId));
		}

		private static User Load(string sql, IDbDataParameter parameter)
		{
			DataTable table;
			DbUtils.RunSelectCommand(sql, out table, parameter);
			return table.Rows.Count == 0 ? null : new User(table.Rows[0]);
		}

		public Guid ID { get; set; }
		public string Account { get; set; }
		public string Name { get; set; }

		/// <summary>The employee behind the account; null when the account has none.</summary>
		public Employee Owner
		{
			get
			{
				if (!_ownerLoaded)
				{
					_owner = _empId == Guid.Empty ? null : Employee.GetEmployee(_empId);
					_ownerLoaded = true;
				}
				return _owner;
			}
			set
			{
				_owner = value;
				_ownerLoaded = true;
			}
		}

		/// <summary>The name of the employee behind the account (null without one).</summary>
		public string EmployeeName
		{
			get { return Owner == null ? null : Owner.Name; }
		}

		/// <summary>The user's message folders.</summary>
		public PersonalFolder PersonalFolder
		{
			get { return new PersonalFolder(); }
		}

		public override bool Equals(object obj)
		{
			User other = obj as User;
			return other != null && other.ID == ID;
		}

		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}
	}
}
