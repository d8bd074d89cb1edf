// Stand-in for Kingdee.Erp.Base.Workflow.Enactment.WfBusinessManager of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Collections;

namespace Kingdee.Erp.Base.Workflow.Enactment
{
    public class WfBusinessManager
    {
        public static void GetFirstToolActivity(Kingdee.Erp.Base.Workflow.Model.Activity startActivity, out ArrayList toolTyoeActivities) { throw new NotImplementedException(); }
    }
}
