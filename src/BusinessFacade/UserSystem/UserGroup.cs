using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
    public class UserGroup
    {
        public static UserGroup GetUserGroup(Guid participantId) { throw new NotImplementedException(); }
        public UserCollection Members { get; set; }
        public string Name { get; set; }
        public Guid ID { get; set; }
    }
}
