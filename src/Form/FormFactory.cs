using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormFactory
    {
        public static FormFactory Instance { get; set; }
        public Form GetForm(Guid guid) { throw new NotImplementedException(); }
        public void DropForm(Form form) { throw new NotImplementedException(); }
        public void IsAllowEditRead(Guid guid1, Guid guid2, out Hashtable htAllowRead, out Hashtable htAllowEdit) { throw new NotImplementedException(); }
        public FormItemCollection GetItemList(Form form, string v) { throw new NotImplementedException(); }
        public Guid CloneForm(Guid srcFormId) { throw new NotImplementedException(); }
    }
}
