using System;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormItemAttribute
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
