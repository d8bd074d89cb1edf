using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
    public class TrainActivity
    {
        public TrainActivity(Guid dataId) { throw new NotImplementedException(); }
        public int RunStatus { get; set; }
        public void Save() { throw new NotImplementedException(); }
        public static Guid GetTheChanelId(Guid classID, int v) { throw new NotImplementedException(); }
        public static Guid GetTheTeacherId(Guid classID, int v) { throw new NotImplementedException(); }
        public DateTime ApproveDate { get; set; }
    }
}
