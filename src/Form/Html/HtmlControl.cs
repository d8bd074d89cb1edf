using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    /// <summary>
    /// A form item that is an HTML element. Its typed properties read its HTML attributes, as
    /// System.Web.UI.HtmlControls does: a missing string is null, a missing number -1.
    /// </summary>
    public class HtmlControl : Kingdee.ERP.HRMS.Form.FormItem
    {
        public string TagName { get; internal set; }

        protected string GetAttribute(string name)
        {
            FormItemAttribute attribute = Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        protected int GetIntAttribute(string name)
        {
            string value = GetAttribute(name);
            return string.IsNullOrEmpty(value) ? -1 : int.Parse(value);
        }

        /// <summary>For flags such as checked, nowrap and selected: present or not.</summary>
        protected bool HasAttribute(string name)
        {
            return Attributes[name] != null;
        }
    }
}
