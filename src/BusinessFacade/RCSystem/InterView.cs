using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    public class InterView
    {
        public InterView(Guid interviewId) { throw new NotImplementedException(); }
        public string ApplicantName { get; set; }
        public Guid ID { get; set; }
        public Guid PositionID { get; set; }
        public string PositionName { get; set; }
        public Guid ApplicantID { get; set; }
        public DateTime HireDate { get; set; }
        public int Status { get; set; }
        public DateTime ToPositionDate { get; set; }
        public EmploymentWorkflowStatus EmploymentWorkflowStatus { get; set; }
        public void Save() { throw new NotImplementedException(); }
    }
}
