using System;
using System.Data;
using Kingdee.BOS.SystemFramework;

namespace Kingdee.Erp.Base.Workflow
{
    public class MultiApproveInfo
    {
        public DataRow GetMultiApprove(KDConnectionInfo connInfo, string id) { throw new NotImplementedException(); }
        public DataSet GetList(KDConnectionInfo connInfo, string billId) { throw new NotImplementedException(); }
        public DataTable GetList(string billId) { throw new NotImplementedException(); }
        public DataTable GetList(string billId, string[] activities) { throw new NotImplementedException(); }
        public string GetMultiApproveInfo(KDConnectionInfo connInfo, string billId, string messageId, string approverId, out int opinion) { throw new NotImplementedException(); }
    }
}
