using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
    public class TrainPlan
    {
        public static void UpdateStatus(Guid dataId, int v) { throw new NotImplementedException(); }
    }
}
