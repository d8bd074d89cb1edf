using System;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    public class EmployeeRecorder
    {
        public string CurrentLanguage { get; set; }
        public Guid OperatorID { get; set; }
        public void Record() { throw new NotImplementedException(); }
        public DateTime TakeEffectDate { get; set; }
        public void OuterCompany(Employee employee, Position oldPosition, DateTime date, string dimissionReasonDesc) { throw new NotImplementedException(); }
        public void ChangeEndTransferPosition(Employee emp, Position posA, Position posB, Position posC, string value) { throw new NotImplementedException(); }
        public void ChangePosition(Employee emp, Position befPos, Position aftPos, string value) { throw new NotImplementedException(); }
        public void ChangeTransferPosition(Employee emp, Position positionA, Position positionB, int inUnit, string value) { throw new NotImplementedException(); }
        public void ReEnterCompany(Employee emp, Position enterPos, string chgReason) { throw new NotImplementedException(); }
    }
}
