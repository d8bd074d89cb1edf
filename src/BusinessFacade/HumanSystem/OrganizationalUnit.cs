using System;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class OrganizationalUnit
    {
        public OrganizationalUnit HigherUp { get; set; }
        public Guid ID { get; set; }
        public static OrganizationalUnit GetOrganizationalUnit(Guid orgUnitId) { throw new NotImplementedException(); }
        public string Code { get; set; }
        public string Name { get; set; }
        public PositionCollection Positions { get; set; }
        public UserCollection Members { get; set; }
        public static bool Exists(Guid guid) { throw new NotImplementedException(); }
        public Position PrincipalPosition { get; set; }
        public string FullName { get; set; }
    }
}
