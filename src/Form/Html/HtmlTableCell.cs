using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlTableCell : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string Align { get; set; }
        public string BgColor { get; set; }
        public string BorderColor { get; set; }
        public string Height { get; set; }
        public string VAlign { get; set; }
        public int ColSpan { get; set; }
        public int RowSpan { get; set; }
        public string Width { get; set; }
        public bool NoWrap { get; set; }
    }
}
