using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormItemAttributeCollection : System.Collections.IEnumerable
    {
        public FormItemAttribute this[string name] { get { throw new NotImplementedException(); } }
        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
}
