using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.BusinessFacade.BaseSystem
{
    public class TableFieldCollection : System.Collections.IEnumerable
    {
        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
}
