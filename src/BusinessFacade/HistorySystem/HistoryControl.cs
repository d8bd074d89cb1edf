using System;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.RankAndPaySystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    public class HistoryControl
    {
        public void RecordEmp(Guid currentEmID, string idNumber, Guid guid, Guid userID) { throw new NotImplementedException(); }
        public void RecordWithdrawLog(Guid iD, Guid operatorType, string reason, Guid currentUserId) { throw new NotImplementedException(); }
        public static Guid FireType { get; set; }
        public void Save() { throw new NotImplementedException(); }
        public static Guid InToUnType { get; set; }
        public static Guid InDueType { get; set; }
        public static Guid DimissionType { get; set; }
        public HistoryControl(System.Guid dimissionType, Guid employeeId1, Guid employeeId2) { throw new NotImplementedException(); }
        public static Guid ReEngageType { get; set; }
        public static Guid RetireType { get; set; }
        public static Guid RankChangeType { get; set; }
        public static Guid TransferInType { get; set; }
        public static Guid RedeployType { get; set; }
        public static Guid TransferOutType { get; set; }
        public static Guid UnToInType { get; set; }
        public HistoryControl() { throw new NotImplementedException(); }
    }
}
