using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    public enum EmploymentWorkflowStatus
    {
        Hanlding,
        Handled,
        UnHandle
    }
}
