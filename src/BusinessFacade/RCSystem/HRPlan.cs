using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    public class HRPlan
    {
        public HRPlan(Guid dataId) { throw new NotImplementedException(); }
        public int ApproveStatus { get; set; }
        public void Save() { throw new NotImplementedException(); }
        public DateTime ApproveDate { get; set; }
    }
}
