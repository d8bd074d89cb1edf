using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    // OptType of SP_HR_InPositionhistoryInfo for an employee engaged again (see db/schema.sql:
    // 21 leaving, 22 redeployment, 23 in to not in service, 24 confirmation are the numbers the
    // handlers pass; these two follow them).
    public enum FrameworkOpType
    {
        OpTypeReEnter = 25
    }
}
