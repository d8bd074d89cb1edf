using System;
using System.Collections.Generic;
using System.Data;

namespace Kingdee.ERP.HRMS.Data
{
    public class ProxyDB
    {
        public void Update(Dictionary<string, object> fields) { throw new NotImplementedException(); }
        public void ClearProcess(Guid[] guids) { throw new NotImplementedException(); }
        public void AddProcess(Guid iD, Guid id) { throw new NotImplementedException(); }
        public int UpdateProxyStatus(int status, Guid[] ids) { throw new NotImplementedException(); }
        public void Insert(Dictionary<string, object> fields) { throw new NotImplementedException(); }
        public DataTable Select(string v) { throw new NotImplementedException(); }
        public DataTable Select(Dictionary<string, object> dict) { throw new NotImplementedException(); }
        public DataTable GetProcessList(Guid proxyID) { throw new NotImplementedException(); }
        public void Delete(Guid[] ids) { throw new NotImplementedException(); }
    }
}
