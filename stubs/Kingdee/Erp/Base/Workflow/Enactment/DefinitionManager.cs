// Stand-in for Kingdee.Erp.Base.Workflow.Enactment.DefinitionManager of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Enactment
{
    public class DefinitionManager
    {
        public static Model.Process GetProcessDefinition(string v, string processId) { throw new NotImplementedException(); }
    }
}
