using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
	public class UserFactory
	{
		private static UserFactory _instance;

		/// <summary>One shared factory, created on first read.</summary>
		public static UserFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new UserFactory();
				}
				return _instance;
			}
		}

		/// <summary>The user with this ID, or null.</summary>
		public User GetUser(Guid id)
		{
			return User.GetUser(id);
		}

		/// <summary>The account of the user with this ID, or null when there is no such user.</summary>
		public string GetUserAccountName(Guid participantId)
		{
			User user = User.GetUser(participantId);
			return user == null ? null : user.Account;
		}

		/// <summary>Every account of the employee (none gives an empty array).</summary>
		public User[] GetUserbyEmpid(Guid principalID)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT * FROM HRMS_Users WHERE FEmpID = ?", out table,
				DbUtils.MakeGuidInParam("FEmpID", principalID));
			User[] users = new User[table.Rows.Count];
			for (int i = 0; i < users.Length; i++)
			{
				users[i] = new User(table.Rows[i]);
			}
			return users;
		}
	}
}
