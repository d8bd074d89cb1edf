using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
	/// <summary>An employee's field permissions (HRMS_EmployeeRight_Field).</summary>
	public class FieldRight
	{
		/// <summary>Removes every field permission of the employee, as a leaver keeps none.</summary>
		public static void DeleteFieldRightOfEmployee(Guid empID)
		{
			DbUtils.RunCommand("delete from HRMS_EmployeeRight_Field where em_id = ?", DbUtils.MakeGuidInParam("em_id", empID));
		}
	}
}
