using System;
using System.Data;

namespace Kingdee.Erp.Base.Workflow
{
    public class ServiceDB
    {
        public static DataTable GetOwnedProcess(string serviceId, string id, bool v) { throw new NotImplementedException(); }
        public static string CheckForm(string processID, System.Guid id, string aryNotInput, string serviceId) { throw new NotImplementedException(); }
        public static DataTable GetBasicServiceInfo(Guid serviceVariantID) { throw new NotImplementedException(); }
        public static DataTable GetServiceOperate(Guid serviceVariantID) { throw new NotImplementedException(); }
    }
}
