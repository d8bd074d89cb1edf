using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class Employee
    {
        public static Employee GetEmployee(Guid principalID) { throw new NotImplementedException(); }
        public Guid ID { get; set; }
        public User User { get; set; }
        public Guid userID { get; set; }
        public Position PrimaryPosition { get; set; }
        public PositionCollection PartTimePositions { get; set; }
        public OrganizationalUnit OrganizationalUnit { get; set; }
        public string Name { get; set; }
        public PositionCollection Positions { get; set; }
        public string OrgUnitName { get; set; }
        public Employee(DataRow dataRow) { throw new NotImplementedException(); }
        public Employee(Guid currentEmID) { throw new NotImplementedException(); }
        public string getAccountByEmid(Guid eM_ID) { throw new NotImplementedException(); }
        public string IDCardID { get; set; }
        public string Code { get; set; }
        public EmployeeWorkInfo WorkInfo { get; set; }
        public static void SetDimission(ArrayList empIDList, DateTime fireDate) { throw new NotImplementedException(); }
        public string Passport { get; set; }
        public static string GetEmployeeProcessStatus(Guid empID) { throw new NotImplementedException(); }
        public static void ChangeEmpInfo(string[] emIds, DateTime dt, string v) { throw new NotImplementedException(); }
        public static void InDue(ArrayList empIds) { throw new NotImplementedException(); }
        public static DataTable GetStatusOfWorkflowByEmpId(Guid empId) { throw new NotImplementedException(); }
        public Company Company { get; set; }
        public static void SetRetirement(string[] retiredID, DateTime dt) { throw new NotImplementedException(); }
        public string RetirementDate { get; set; }
        public Team Team { get; set; }
        public IList ManageTeams { get; set; }
        public int Sex { get; set; }
        public string Birthday { get; set; }
        public static DataTable GetCheckEmployeePositionDateInfo(string strBossEmpId, DateTime dateEff) { throw new NotImplementedException(); }
        public double Pay { get; set; }
        public static Employee GetEmployee(string connstr, string userAccount) { throw new NotImplementedException(); }
    }
}
