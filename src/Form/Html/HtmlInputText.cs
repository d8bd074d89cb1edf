/*
 * A text input's size, parsed as an integer, or -1 when absent.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlInputText : Kingdee.ERP.HRMS.Form.Html.HtmlInputControl
    {
        public int ControlSize { get { return GetIntAttribute("size"); } }
    }
}
