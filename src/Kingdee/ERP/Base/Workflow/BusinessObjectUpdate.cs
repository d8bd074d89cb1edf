using System;
using System.Collections.Specialized;
using Kingdee.BOS.SystemFramework;

namespace Kingdee.Erp.Base.Workflow
{
    public class BusinessObjectUpdate : System.EnterpriseServices.ServicedComponent
    {
        public void Add(KDConnectionInfo connInfo, ListDictionary listDictionary) { throw new NotImplementedException(); }
        public void Update(KDConnectionInfo connInfo, ListDictionary listDictionary) { throw new NotImplementedException(); }
        public void Delete(KDConnectionInfo connInfo, string id) { throw new NotImplementedException(); }
    }
}
