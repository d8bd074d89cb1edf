using System;

namespace Kingdee.ERP.HRMS.Assistant
{
    /// <summary>
    /// Handler ids whose built-in services give a new service its first variables
    /// (ProcessServiceVariantFactory.CloneProcessServiceVariant): the values are the Index of the
    /// handler of each template service — leave (1), probation confirmation (2), resignation (3),
    /// redeployment (4).
    /// </summary>
    public enum CoreModuleSelfHandlerType
    {
        WorkflowAudit = 1,
        WorkflowAudited = 2,
        WorkItemAssigned = 3,
        WorkItemCompleted = 4
    }
}
