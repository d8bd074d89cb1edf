using System;

namespace Kingdee.Erp.Base.Workflow
{
    public class RedeployWithdrawDB
    {
        public void UpdateEmployeeInfo(string jobLevelID, Guid b_PositionID, DateTime redeployDate, string titleID, Guid eM_ID) { throw new NotImplementedException(); }
    }
}
