using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class EmployeeCollection : System.Collections.IEnumerable
    {
        public Employee this[int index] { get { throw new NotImplementedException(); } }
        public int Count { get { throw new NotImplementedException(); } }
        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
}
