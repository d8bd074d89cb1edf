using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class Literal : Kingdee.ERP.HRMS.Form.FormItem
    {
        public string Text { get; set; }
    }
}
