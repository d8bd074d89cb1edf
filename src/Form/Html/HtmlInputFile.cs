/*
 * Exposes a file input's accept and size attributes; a missing size gives -1.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlInputFile : Kingdee.ERP.HRMS.Form.Html.HtmlInputControl
    {
        public string Accept { get { return GetAttribute("accept"); } }
        public int ControlSize { get { return GetIntAttribute("size"); } }
    }
}
