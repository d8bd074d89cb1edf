using System;

namespace Kingdee.ERP.HRMS.Common.Schedule
{
    public class SimpleSchedulerService
    {
        public static SimpleSchedulerService Instance { get; set; }
        public void AddJob(JobEntry jobEntry) { throw new NotImplementedException(); }
    }
}
