using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlInputFile : Kingdee.ERP.HRMS.Form.Html.HtmlInputControl
    {
        public string Accept { get; set; }
        public int ControlSize { get; set; }
    }
}
