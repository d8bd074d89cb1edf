using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    public class HRPlanPositionCollection : System.Collections.IEnumerable
    {
        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public HRPlanPositionCollection(Guid dataId) { throw new NotImplementedException(); }
    }
}
