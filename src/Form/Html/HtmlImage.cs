/*
 * Exposes an image element's attributes; a missing attribute gives null, except Border.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlImage : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public string Align { get { return GetAttribute("align"); } }
        public string Alt { get { return GetAttribute("alt"); } }
        /// <summary>
        /// A missing border gives -1, and non-numeric text makes int.Parse throw.
        /// </summary>
        public int Border { get { return GetIntAttribute("border"); } }
        public string Src { get { return GetAttribute("src"); } }
        public string Height { get { return GetAttribute("height"); } }
        public string Width { get { return GetAttribute("width"); } }
    }
}
