using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.ATSSystem
{
    public class ATSFlowObjBF
    {
        public void UpdateDetailBalance(Guid subBillID, int type) { throw new NotImplementedException(); }
    }
}
