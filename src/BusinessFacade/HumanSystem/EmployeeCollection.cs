/*
 * Wraps an ArrayList of Employee objects, built either empty or from a DataTable with one employee
 * per row, and offers only indexing, a count and enumeration; the class itself has no way to add
 * to a built collection.
 */
using System;
using System.Collections;
using System.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>A list of employees in the order given.</summary>
	public class EmployeeCollection : System.Collections.IEnumerable
	{
		private readonly ArrayList _employees = new ArrayList();

		public EmployeeCollection()
		{
		}

		/// <summary>One employee per row of HM_Employees.</summary>
		public EmployeeCollection(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				// Each row must carry every column the Employee constructor reads, or the row
				// lookup throws.
				_employees.Add(new Employee(row));
			}
		}

		public Employee this[int index]
		{
			get { return (Employee)_employees[index]; }
		}

		public int Count
		{
			get { return _employees.Count; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _employees.GetEnumerator();
		}
	}
}
