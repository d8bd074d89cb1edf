using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    /// <summary>
    /// Where an interview's hiring workflow stands (rec_interview.FEmploymentWorkflowStatus): none
    /// running or broken off, running, approved. UnHandle is 0, the state of an interview no workflow
    /// has touched.
    /// </summary>
    public enum EmploymentWorkflowStatus
    {
        Hanlding = 1,
        Handled = 2,
        UnHandle = 0
    }
}
