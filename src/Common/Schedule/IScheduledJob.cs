/*
 * Contract the scheduler calls on a new instance for each due row.
 */
using System;

namespace Kingdee.ERP.HRMS.Common.Schedule
{
    public interface IScheduledJob
    {
        void Execute(JobEntry job);
    }
}
