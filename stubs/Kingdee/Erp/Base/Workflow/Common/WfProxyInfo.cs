// Stand-in for Kingdee.Erp.Base.Workflow.Common.WfProxyInfo of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Common
{
    public class WfProxyInfo : Kingdee.Erp.Base.Workflow.Common.IWfProxy
    {
        public string AgentID { get; set; }
        public string PrincipalID { get; set; }
        public string AssignmentID { get; set; }
    }
}
