/*
 * A check box counts as checked whenever its checked attribute exists.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlInputCheckBox : Kingdee.ERP.HRMS.Form.Html.HtmlInputControl
    {
        public bool Checked { get { return HasAttribute("checked"); } }
    }
}
