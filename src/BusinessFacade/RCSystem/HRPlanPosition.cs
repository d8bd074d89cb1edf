using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    public class HRPlanPosition
    {
        public int ApproveStatus { get; set; }
        public void Save() { throw new NotImplementedException(); }
    }
}
