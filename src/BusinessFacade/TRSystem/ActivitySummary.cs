using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
    public class ActivitySummary
    {
        public static void UpdateStatus(string v1, int v2) { throw new NotImplementedException(); }
    }
}
