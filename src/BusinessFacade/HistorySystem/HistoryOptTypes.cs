using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    // OptType of SP_HR_InPositionhistoryInfo for an employee back in service (see FrameworkOpType).
    public enum HistoryOptTypes
    {
        UnToIn = 26
    }
}
