using System;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.AttendanceSystem
{
    /// <summary>
    /// The periods for which leave quotas are set: the BeginDate..EndDate spans of the quota rows
    /// (hrms_vocationtypequota) of a leave type, compared by whole days.
    /// </summary>
    public class VocationPeriod
    {
        /// <summary>
        /// True when no quota period of the leave type (named) holds both the first and the last day
        /// of the leave: it crosses a period boundary or has no period at all.
        /// </summary>
        public static bool DateInDiffVocationPeriod(string beginTimeStr, string endTimeStr, string vocationTypeDataStr)
        {
            object count = DbUtils.RunScalarCommand(@"SELECT COUNT(*) FROM hrms_vocationtypequota q
                INNER JOIN HRMS_VocationTypes t ON t.VocationTypeID = q.VocationTypeID
                WHERE t.Name = ? AND q.BeginDate <= ? AND q.EndDate >= ?",
                DbUtils.MakeNVarCharInParam("Name", vocationTypeDataStr, 50),
                DbUtils.MakeDateTimeInParam("BeginDate", DateTime.Parse(beginTimeStr).Date),
                DbUtils.MakeDateTimeInParam("EndDate", DateTime.Parse(endTimeStr).Date));
            return DbUtils.GetInt32Value(count) == 0;
        }

        /// <summary>Throws ArgumentException when the day lies in no quota period of any leave type.</summary>
        public static void DateInVocationPeriod(string beginTimeStr)
        {
            DateTime day = DateTime.Parse(beginTimeStr).Date;
            object count = DbUtils.RunScalarCommand("SELECT COUNT(*) FROM hrms_vocationtypequota WHERE BeginDate <= ? AND EndDate >= ?",
                DbUtils.MakeDateTimeInParam("BeginDate", day), DbUtils.MakeDateTimeInParam("EndDate", day));
            if (DbUtils.GetInt32Value(count) == 0)
            {
                throw new ArgumentException(HRResource.GetResource("该请假类型有额度限制，假期起止日期不能跨越假期额度设置期间,或没有对应的假期期间！", "009004025902"));
            }
        }
    }
}
