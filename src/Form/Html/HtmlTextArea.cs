using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlTextArea : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public int TextCols { get; set; }
        public int TextRows { get; set; }
        public string InputValue { get; set; }
    }
}
