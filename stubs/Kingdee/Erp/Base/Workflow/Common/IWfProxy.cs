// Stand-in for Kingdee.Erp.Base.Workflow.Common.IWfProxy of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Common
{
    public interface IWfProxy
    {
    }
}
