using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class Speciality
    {
        public string Name { get; set; }
        public Guid ID { get; set; }
        public SpecialCategory Category { get; set; }
        public static EmployeeSpeciality GetEmployeeSpeciality(Employee emp2) { throw new NotImplementedException(); }
        public Speciality(Guid guid) { throw new NotImplementedException(); }
        public void GrandEmloyee(Employee emp, string v) { throw new NotImplementedException(); }

        public class EmployeeSpeciality
        {
            public Speciality Title { get; set; }
            // DimissionHandler.cs reaches the outer lookup through an alias to this nested type.
            public static EmployeeSpeciality GetEmployeeSpeciality(Employee employee) { return Speciality.GetEmployeeSpeciality(employee); }
        }
    }
}
