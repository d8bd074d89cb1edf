using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
    public class UserFactory
    {
        public static UserFactory Instance { get; set; }
        public User GetUser(Guid id) { throw new NotImplementedException(); }
        public string GetUserAccountName(Guid participantId) { throw new NotImplementedException(); }
        public User[] GetUserbyEmpid(Guid principalID) { throw new NotImplementedException(); }
    }
}
