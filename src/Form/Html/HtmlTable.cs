using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlTable : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string Align { get; set; }
        public string BgColor { get; set; }
        public string BorderColor { get; set; }
        public int CellPadding { get; set; }
        public int CellSpacing { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
    }
}
