using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
    public class EmpTrainNote
    {
        public Guid ID { get; set; }
        public Guid EmployeeID { get; set; }
        public Guid ActivityID { get; set; }
        public Guid ClassID { get; set; }
        public DateTime CreateDate { get; set; }
        public int HasAttended { get; set; }
        public object StartDate { get; set; }
        public object EndDate { get; set; }
        public int NoteStatus { get; set; }
        public object ClassType { get; set; }
        public object TrainType { get; set; }
        public object ClassHours { get; set; }
        public int IsPass { get; set; }
        public string TrainPlace { get; set; }
        public int HasCertificate { get; set; }
        public int HasContract { get; set; }
        public Guid ChannelID { get; set; }
        public Guid TeacherID { get; set; }
        public void Save() { throw new NotImplementedException(); }
    }
}
