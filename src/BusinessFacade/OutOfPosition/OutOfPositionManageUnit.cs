using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.OutOfPosition
{
    public class OutOfPositionManageUnit
    {
        public void SetManageUnitForEmp(Guid em_id, Guid unitID, string v, Guid processid) { throw new NotImplementedException(); }
    }
}
