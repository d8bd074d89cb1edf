using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    public class ReqApplication
    {
        public ReqApplication(Guid dataId) { throw new NotImplementedException(); }
        public int Status { get; set; }
        public void Save() { throw new NotImplementedException(); }
        public Guid ID { get; set; }
        public static void UpdateReqPositionStatus(System.Guid iD, int v) { throw new NotImplementedException(); }
    }
}
