using System;

namespace Kingdee.ERP.HRMS.Form
{
    public class HtmlInputControlFactory
    {
        public static HtmlInputControlFactory Instance { get; set; }
        public Guid GetFormItemId(Form form, string name) { throw new NotImplementedException(); }
        public Guid GetFormItemId(Guid formId, string name) { throw new NotImplementedException(); }
        public FormItemCollection GetInputControlGroup(string inputName) { throw new NotImplementedException(); }
    }
}
