/*
 * Scheduled job that expires workflow proxies and then reschedules itself. Inside one
 * RunInTransaction call, it sets proxies in status 1 or 2 whose end date is on or before the job's
 * start time to status 3. It then inserts a new HRMS_JobSchedulers row naming this class, due at
 * the next midnight.
 */
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    
    public class ProxyScheduleJob : IScheduledJob
    {
        public ProxyScheduleJob()
        {
        }

        public void Execute(JobEntry job)
        {
            RunInTransaction transaction = new RunInTransaction();
            RunInTransactionWithParamsDelegate dele = new RunInTransactionWithParamsDelegate(this.DoJobWithTrans);
            transaction.Run(dele, job);
            transaction.Dispose();
        }

        private void DoJobWithTrans(params object[] paramsList)
        {
            // Run passes the JobEntry through as the first element of the params array.
            JobEntry job = (JobEntry)paramsList[0];
            this.ExecuteJob(job.StartAtTime);
            this.InsertJob();
        }


        private void ExecuteJob(System.DateTime startTime)
        {

            // The comparison is inclusive: a proxy ending exactly at the job's start time is
            // expired too.
            string strSql = "update HR_WF_Proxy set FStatus=3 where (FStatus = 1 or FStatus = 2) and FEndDate<=?";
            DbUtils.RunCommand(strSql, DbUtils.MakeDateTimeInParam("", startTime));
        }

        private void InsertJob()
        {
            string strSql = @"Insert into hrms_jobschedulers
                        (ID,TaskName,StartAtTime,Args,ConnectionString,FCreateTime,FPriority)
                        values (newid(),
                                'Kingdee.ERP.HRMS.Base.Workflow.ProxyScheduleJob,WorkflowBF',
                                ?,'',0,getdate(),3)";

            // The next run is the start of the following day by the server clock, for example a
            // run at 15:30 on one day schedules 00:00 on the next, with empty Args and priority 3.
            DbUtils.RunCommand(strSql, DbUtils.MakeDateTimeInParam("", System.DateTime.Now.Date.AddDays(1)));
        }
    }
}
