using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public enum EmployeeType
    {
        Regular,
        Intern
    }
}
