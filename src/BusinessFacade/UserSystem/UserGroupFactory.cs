using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
    public class UserGroupFactory
    {
        public static UserGroupFactory Instance { get; set; }
        public UserGroup GetUserGroup(Guid id) { throw new NotImplementedException(); }
        public string GetUserGroupName(Guid participantId) { throw new NotImplementedException(); }
    }
}
