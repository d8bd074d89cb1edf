using System;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>One HTML attribute of a form item (a row of Frm_FormItemAttributes).</summary>
    public class FormItemAttribute
    {
        public FormItemAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Value { get; set; }
        public string Name { get; set; }
    }
}
