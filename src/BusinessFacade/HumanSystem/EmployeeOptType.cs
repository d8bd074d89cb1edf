using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    // OptType of SP_HR_InPositionhistoryInfo for a resignation: 21, the number the dismissal and
    // retirement handlers pass for an employee who leaves.
    public enum EmployeeOptType
    {
        OptTypeDimission = 21
    }
}
