/*
 * Exposes a table cell's attributes as text; ColSpan and RowSpan are parsed to integers, and
 * NoWrap is true when nowrap exists.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlTableCell : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string Align { get { return GetAttribute("align"); } }
        public string BgColor { get { return GetAttribute("bgcolor"); } }
        public string BorderColor { get { return GetAttribute("bordercolor"); } }
        public string Height { get { return GetAttribute("height"); } }
        public string VAlign { get { return GetAttribute("valign"); } }
        /// <summary>
        /// A missing colspan gives -1, not the HTML default of 1, so a negative value means unset.
        /// </summary>
        public int ColSpan { get { return GetIntAttribute("colspan"); } }
        public int RowSpan { get { return GetIntAttribute("rowspan"); } }
        public string Width { get { return GetAttribute("width"); } }
        public bool NoWrap { get { return HasAttribute("nowrap"); } }
    }
}
