using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.AttendanceSystem
{
    public class VocationManagement
    {
        public static decimal GetRemainDays(string empIDStr, string vocationTypeDataStr, string beginTimeStr, string endTimeStr) { throw new NotImplementedException(); }
    }
}
