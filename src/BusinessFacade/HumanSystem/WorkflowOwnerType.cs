using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public enum WorkflowOwnerType
    {
        Job,
        Position,
        Employee,
        OrganizationalUnit
    }
}
