using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
	/// <summary>
	/// A list of users in the order added. Users compare by ID (User.Equals). Null is never added,
	/// so an employee without an account adds nothing.
	/// </summary>
	public class UserCollection : System.Collections.IEnumerable
	{
		private readonly ArrayList _users = new ArrayList();

		public UserCollection()
		{
		}

		/// <summary>One user per row of HRMS_Users.</summary>
		public UserCollection(DataTable dt)
		{
			foreach (DataRow row in dt.Rows)
			{
				_users.Add(new User(row));
			}
		}

		public User this[int index]
		{
			get { return (User)_users[index]; }
		}

		public int Count
		{
			get { return _users.Count; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _users.GetEnumerator();
		}

		public void Add(User user)
		{
			if (user != null)
			{
				_users.Add(user);
			}
		}

		/// <summary>Adds the employee's account.</summary>
		public void Add(Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee employee)
		{
			if (employee != null)
			{
				Add(employee.User);
			}
		}

		public void AddRang(UserCollection actors)
		{
			if (actors == null)
			{
				return;
			}
			foreach (User user in actors)
			{
				Add(user);
			}
		}

		/// <summary>Adds the account of each employee.</summary>
		public void AddRang(EmployeeCollection employees)
		{
			if (employees == null)
			{
				return;
			}
			foreach (Employee employee in employees)
			{
				Add(employee);
			}
		}

		public bool Contains(User startActor)
		{
			return _users.Contains(startActor);
		}
	}
}
