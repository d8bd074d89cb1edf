using System;

namespace Kingdee.ERP.HRMS.Assistant
{
    public enum CoreModuleSelfHandlerType
    {
        WorkflowAudit,
        WorkflowAudited,
        WorkItemAssigned,
        WorkItemCompleted
    }
}
