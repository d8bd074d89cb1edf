using System;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.MessageSystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
    public class User
    {
        public static User GetUser(string account) { throw new NotImplementedException(); }
        public Employee Owner { get; set; }
        public Guid ID { get; set; }
        public string EmployeeName { get; set; }
        public Kingdee.ERP.HRMS.BusinessFacade.MessageSystem.PersonalFolder PersonalFolder { get; set; }
        public static User GetUser(Guid participantId) { throw new NotImplementedException(); }
        public string Account { get; set; }
        public string Name { get; set; }
    }
}
