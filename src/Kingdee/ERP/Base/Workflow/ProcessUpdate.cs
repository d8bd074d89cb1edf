using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using Kingdee.BOS.SystemFramework;

namespace Kingdee.Erp.Base.Workflow
{
    public class ProcessUpdate
    {
        public void Add(KDConnectionInfo connInfo, ListDictionary listDictionary) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public bool Update(KDConnectionInfo connInfo, ListDictionary listDictionary) { throw new NotImplementedException(); }
        public void Delete(KDConnectionInfo connInfo, string sID) { throw new NotImplementedException(); }
        public bool DeleteProcess(KDConnectionInfo connInfo, string sID) { throw new NotImplementedException(); }
        public bool Release(KDConnectionInfo connInfo, string sID, bool bRelease) { throw new NotImplementedException(); }
        public void SetProcDefXml(string processDefXml, string processId) { throw new NotImplementedException(); }
        public string CopyWFDef(Hashtable wfInfo, out XmlDocument xmlDoc) { throw new NotImplementedException(); }
        public void CopyWFVariant(string processId, string serviceId) { throw new NotImplementedException(); }
        public void BindWFFormItem(string processIdSrc, string processIdNew, string formId) { throw new NotImplementedException(); }
        public void ModifyFirstNodeInfo(XmlDocument xmlDoc, string serviceId, string processId, string cultureName) { throw new NotImplementedException(); }
        public void CopyWFHolder(Guid newServiceId, Guid srcProcessId, Guid newProcessId) { throw new NotImplementedException(); }
        public void CopyWFOwnerRight(Guid srcProcessId, Guid destProcessId) { throw new NotImplementedException(); }
        public void CopyWFManager(Guid srcProcessId, Guid newProcessId) { throw new NotImplementedException(); }
        public void CopyWFReceiver(Guid srcProcessId, Guid newProcessId) { throw new NotImplementedException(); }
        public void CloseProcess(KDConnectionInfo connInfo, Guid processId) { throw new NotImplementedException(); }
        public void OpenProcess(KDConnectionInfo connInfo, Guid processId) { throw new NotImplementedException(); }
        public void Update(KDConnectionInfo connInfo, string processID, string v) { throw new NotImplementedException(); }
    }
}
