using System;
using Kingdee.ERP.HRMS.Common.Schedule;

namespace Kingdee.ERP.HRMS.Common
{
    public delegate void RunInTransactionDelegate();

    public delegate void RunInTransactionWithParams(params object[] paramsList);

    public delegate void RunInTransactionWithParamsDelegate(params object[] paramsList);

    public class RunInTransaction : IDisposable
    {
        public RunInTransaction() { throw new NotImplementedException(); }
        public void Run(RunInTransactionDelegate reft) { throw new NotImplementedException(); }
        public void Run(RunInTransactionWithParamsDelegate runnedMethod, object[] paramsList) { throw new NotImplementedException(); }
        public void Run(RunInTransactionWithParamsDelegate trpm, Guid dataId) { throw new NotImplementedException(); }
        public void Run(RunInTransactionWithParamsDelegate runInTransactionWithParamsDelegate, JobEntry job) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }
}
