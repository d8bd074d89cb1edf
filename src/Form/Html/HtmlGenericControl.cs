using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlGenericControl : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
    }
}
