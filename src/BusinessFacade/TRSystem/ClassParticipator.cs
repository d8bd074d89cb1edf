using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
	/// <summary>The employees taking part in a class of a training activity (TR_ClassParticipator).</summary>
	public class ClassParticipator
	{
		/// <summary>One row per participant, column EmployeeId.</summary>
		public static DataTable GetEmployeeListByActivityClass(Guid classID)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT EmployeeID AS EmployeeId FROM TR_ClassParticipator WHERE ActivityClassID = ?", out table,
				DbUtils.MakeGuidInParam("ActivityClassID", classID));
			return table;
		}
	}
}
