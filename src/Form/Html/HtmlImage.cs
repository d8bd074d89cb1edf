using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlImage : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string Align { get; set; }
        public string Alt { get; set; }
        public int Border { get; set; }
        public string Src { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
    }
}
