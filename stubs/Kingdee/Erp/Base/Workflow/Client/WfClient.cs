// Stand-in for Kingdee.Erp.Base.Workflow.Client.WfClient of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Xml;

namespace Kingdee.Erp.Base.Workflow.Client
{
    public class WfClient
    {
        public void LoadXpdlDocument(XmlDocument processXmlDoc) { throw new NotImplementedException(); }
        public bool ProcessCanRun(string initiatorId, string processId, out string activityName) { throw new NotImplementedException(); }
        public void DeleteProcessInstance(string processInstId) { throw new NotImplementedException(); }
    }
}
