using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    /// <summary>An input element: its name (shared by a radio or check box group) and its value.</summary>
    public class HtmlInputControl : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string InputName { get { return GetAttribute("name"); } }
        public string InputValue { get { return GetAttribute("value"); } }
    }
}
