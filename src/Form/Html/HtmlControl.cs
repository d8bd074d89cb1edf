using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlControl : Kingdee.ERP.HRMS.Form.FormItem
    {
        public string TagName { get; set; }
    }
}
