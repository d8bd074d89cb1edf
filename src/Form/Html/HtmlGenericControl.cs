using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    /// <summary>Any other element (head, body, form, div, option, button ...), copied with all its attributes.</summary>
    public class HtmlGenericControl : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
    }
}
