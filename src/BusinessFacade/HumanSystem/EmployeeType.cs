using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    // Values of HM_EM_WorkInfo.Type_ (HM_EM_WorkType.ID). Regular is 1: the confirmation list of
    // EmployInDueHandler shows Type_ 1 as confirmed. Nothing in the code fixes Intern's value.
    public enum EmployeeType
    {
        Regular = 1,
        Intern = 2
    }
}
