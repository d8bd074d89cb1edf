using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    // Stored as HRMS_ServiceProcesses.OwnerType; ProcessOwnerFactory reads the codes 13, 14, 15, 16
    // as employee, position, organizational unit and job (the DataType numbering).
    public enum WorkflowOwnerType
    {
        Employee = 13,
        Position = 14,
        OrganizationalUnit = 15,
        Job = 16
    }
}
