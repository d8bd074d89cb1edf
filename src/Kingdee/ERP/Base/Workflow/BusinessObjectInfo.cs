using System;
using System.Data;
using Kingdee.BOS.SystemFramework;

namespace Kingdee.Erp.Base.Workflow
{
    public class BusinessObjectInfo
    {
        public static DataTable GetBusinessObject(KDConnectionInfo connInfo, string id) { throw new NotImplementedException(); }
        public static DataTable GetList(KDConnectionInfo connInfo, string businessTypeId) { throw new NotImplementedException(); }
        public static bool IsExist(KDConnectionInfo connInfo, string tableId) { throw new NotImplementedException(); }
    }
}
