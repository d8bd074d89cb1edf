// Stand-in for Kingdee.Erp.Base.Workflow.Model.Process of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class Process
    {
        public Activity StartActivity { get; set; }
        public string Id { get; set; }
    }
}
