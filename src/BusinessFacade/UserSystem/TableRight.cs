using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
	/// <summary>An employee's table-view permissions (HRMS_EmployeeRight_Table).</summary>
	public class TableRight
	{
		/// <summary>Removes every table permission of the employee, as a leaver keeps none.</summary>
		public static void DeleteTableRightOfEmployee(Guid empID)
		{
			DbUtils.RunCommand("delete from HRMS_EmployeeRight_Table where em_id = ?", DbUtils.MakeGuidInParam("em_id", empID));
		}
	}
}
