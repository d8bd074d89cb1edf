using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.AttendanceSystem
{
    public class VocationType
    {
        public static bool IsLimitedVocationType(string vocationTypeDataStr) { throw new NotImplementedException(); }
    }
}
