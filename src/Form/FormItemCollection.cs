using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormItemCollection : System.Collections.IEnumerable
    {
        public FormItem this[int index] { get { throw new NotImplementedException(); } }
        public FormItem this[FormItemType type] { get { throw new NotImplementedException(); } }
        public int Count { get { throw new NotImplementedException(); } }
        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
}
