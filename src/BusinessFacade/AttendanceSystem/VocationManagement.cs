using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.AttendanceSystem
{
    /// <summary>Leave quotas of employees (hrms_vocationtypequota).</summary>
    public class VocationManagement
    {
        /// <summary>
        /// The days left (VocationTypeRemainDays) on the employee's quota of the leave type (named)
        /// whose period holds the leave's first and last day; 0 when there is no such quota.
        /// </summary>
        public static decimal GetRemainDays(string empIDStr, string vocationTypeDataStr, string beginTimeStr, string endTimeStr)
        {
            object days = DbUtils.RunScalarCommand(@"SELECT q.VocationTypeRemainDays FROM hrms_vocationtypequota q
                INNER JOIN HRMS_VocationTypes t ON t.VocationTypeID = q.VocationTypeID
                WHERE q.EM_ID = ? AND t.Name = ? AND q.BeginDate <= ? AND q.EndDate >= ?",
                DbUtils.MakeGuidInParam("EM_ID", new Guid(empIDStr)),
                DbUtils.MakeNVarCharInParam("Name", vocationTypeDataStr, 50),
                DbUtils.MakeDateTimeInParam("BeginDate", DateTime.Parse(beginTimeStr).Date),
                DbUtils.MakeDateTimeInParam("EndDate", DateTime.Parse(endTimeStr).Date));
            return days == null || days == DBNull.Value ? 0m : Convert.ToDecimal(days);
        }
    }
}
