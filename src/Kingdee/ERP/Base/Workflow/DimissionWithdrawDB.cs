using System;

namespace Kingdee.Erp.Base.Workflow
{
    public class DimissionWithdrawDB
    {
        public void UpdateEmployeeInfo(DateTime dimissionDate, string oldStatus, Guid processInsID, Guid eM_ID) { throw new NotImplementedException(); }
    }
}
