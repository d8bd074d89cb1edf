/*
 * A radio button counts as checked whenever its checked attribute exists.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlInputRadioButton : Kingdee.ERP.HRMS.Form.Html.HtmlInputControl
    {
        public bool Checked { get { return HasAttribute("checked"); } }
    }
}
