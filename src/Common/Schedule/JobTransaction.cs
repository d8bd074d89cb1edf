using System;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Human;

namespace Kingdee.ERP.HRMS.Common.Schedule
{
    public class JobTransaction
    {
        public void RunInTransaction(RunInTransactionWithParams op, Service service) { throw new NotImplementedException(); }
        public void RunInTransaction(RunInTransactionDelegate tran) { throw new NotImplementedException(); }
    }
}
