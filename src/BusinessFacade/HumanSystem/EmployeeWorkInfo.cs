using System;
using System.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class EmployeeWorkInfo
    {
        public static void SetIndueDateToNullWhenIsProbation(System.Guid iD) { throw new NotImplementedException(); }
        public int Type { get; set; }
        public static DataTable GetWorkInfo(Guid empID) { throw new NotImplementedException(); }
        public bool IsMothballManpower { get; set; }
        public EmployeeWorkInfo(Guid empID) { throw new NotImplementedException(); }
        public bool ISInPositionNumber { get; set; }
        public DateTime EnterDate { get; set; }
        public void UpdateJobLevel(Guid guid) { throw new NotImplementedException(); }
        public JobLevel JobLevel { get; set; }
        public object ProbationTerm { get; set; }
        public DateTime InDueDate { get; set; }
    }
}
