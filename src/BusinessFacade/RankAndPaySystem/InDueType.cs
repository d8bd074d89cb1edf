using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RankAndPaySystem
{
    /// <summary>
    /// Whether a probation confirmation has taken effect, read from the employee's type
    /// (HM_EM_WorkInfo.Type_): Efficient is the Regular type the confirmation gives (EmployeeType.Regular).
    /// </summary>
    public enum InDueType
    {
        Efficient = 1
    }
}
