using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlSelect : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public int SelectedIndex { get; set; }
    }
}
