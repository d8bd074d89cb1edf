// Stand-in for Kingdee.Erp.Base.Workflow.Model.RelationType of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public enum RelationType
    {
        Self
    }
}
