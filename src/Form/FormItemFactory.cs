using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormItemFactory
    {
        public static FormItemFactory Instance { get; set; }
        public FormItem GetFormItem(DataRow dataRow, Form form) { throw new NotImplementedException(); }
        public FormItem GetFormItem(Guid itemID) { throw new NotImplementedException(); }
        public FormItem GetFormItem(Guid formId, string name) { throw new NotImplementedException(); }
    }
}
