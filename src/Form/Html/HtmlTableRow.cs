/*
 * Exposes a table row's alignment, colour, height and vertical alignment attributes, all as
 * strings; a missing attribute gives null.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlTableRow : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string Align { get { return GetAttribute("align"); } }
        public string BgColor { get { return GetAttribute("bgcolor"); } }
        public string BorderColor { get { return GetAttribute("bordercolor"); } }
        public string Height { get { return GetAttribute("height"); } }
        public string VAlign { get { return GetAttribute("valign"); } }
    }
}
