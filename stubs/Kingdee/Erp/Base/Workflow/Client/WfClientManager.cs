// Stand-in for Kingdee.Erp.Base.Workflow.Client.WfClientManager of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Client
{
    public class WfClientManager
    {
        public WfClient Client { get; set; }
    }
}
