// Stand-in for Kingdee.Erp.Base.Workflow.Common.WorkflowRuntime of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Common
{
    public class WorkflowRuntime
    {
        public static IWfProxy WfProxy { get; set; }
    }
}
