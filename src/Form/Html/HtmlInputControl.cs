using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlInputControl : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string InputName { get; set; }
        public string InputValue { get; set; }
    }
}
