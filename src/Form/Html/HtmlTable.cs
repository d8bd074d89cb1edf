/*
 * Exposes a table element's layout attributes as text, except cellpadding and cellspacing, which
 * are parsed to integers.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlTable : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string Align { get { return GetAttribute("align"); } }
        public string BgColor { get { return GetAttribute("bgcolor"); } }
        public string BorderColor { get { return GetAttribute("bordercolor"); } }
        /// <summary>
        /// An empty or missing value gives -1, distinct from an explicit 0; non-numeric text
        /// throws.
        /// </summary>
        public int CellPadding { get { return GetIntAttribute("cellpadding"); } }
        public int CellSpacing { get { return GetIntAttribute("cellspacing"); } }
        public string Height { get { return GetAttribute("height"); } }
        public string Width { get { return GetAttribute("width"); } }
    }
}
