using System;
using System.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
    public class TrainActivityClass
    {
        public static DataTable GetItemList(string v1, string v2) { throw new NotImplementedException(); }
        public TrainActivityClass(Guid classID) { throw new NotImplementedException(); }
        public object PlanStartDate { get; set; }
        public object PlanEndDate { get; set; }
        public object ClassCharacter { get; set; }
        public object TrainCharacter { get; set; }
        public object PlanHours { get; set; }
        public string TrainPlace { get; set; }
        public bool HasCertificate { get; set; }
        public bool HasContract { get; set; }
    }
}
