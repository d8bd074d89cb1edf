using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.EvateSystem
{
    public class Target
    {
        public Target GetTarget(Guid targetId) { throw new NotImplementedException(); }
    }
}
