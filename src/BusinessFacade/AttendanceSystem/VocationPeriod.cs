using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.AttendanceSystem
{
    public class VocationPeriod
    {
        public static bool DateInDiffVocationPeriod(string beginTimeStr, string endTimeStr, string vocationTypeDataStr) { throw new NotImplementedException(); }
        public static void DateInVocationPeriod(string beginTimeStr) { throw new NotImplementedException(); }
    }
}
