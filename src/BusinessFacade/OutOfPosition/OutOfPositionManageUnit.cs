using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.OutOfPosition
{
	/// <summary>
	/// The unit that manages an employee after he leaves his post (hm_em_outofpositionmanageunit):
	/// one current row (IsCurStatus 1) per employee, earlier ones kept as history.
	/// </summary>
	public class OutOfPositionManageUnit
	{
		/// <summary>
		/// Makes unitID the employee's managing unit: the current row, with the kind of leaving outOfPositionType (an
		/// OutOfPositionType number) and the business record processid that set it.
		/// </summary>
		public void SetManageUnitForEmp(Guid em_id, Guid unitID, string outOfPositionType, Guid processid)
		{
			DbUtils.RunCommand("UPDATE hm_em_outofpositionmanageunit SET IsCurStatus = 0 WHERE EM_ID = ? AND IsCurStatus = 1",
				DbUtils.MakeGuidInParam("", em_id));
			DbUtils.RunCommand(@"INSERT INTO hm_em_outofpositionmanageunit (ID, EM_ID, ManageUnitID, OutOfPositionType, ProcessID, IsCurStatus, CreateTime)
				VALUES (?, ?, ?, ?, ?, 1, ?)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", em_id),
				DbUtils.MakeGuidInParam("", unitID), DbUtils.MakeVarCharInParam("", outOfPositionType, 10),
				DbUtils.MakeGuidInParam("", processid), DbUtils.MakeDateTimeInParam("", DateTime.Now));
		}
	}
}
