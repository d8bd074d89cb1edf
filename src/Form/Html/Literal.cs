using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    /// <summary>Text (or markup kept as it is) between elements; column Frm_FormItems.Text.</summary>
    public class Literal : Kingdee.ERP.HRMS.Form.FormItem
    {
        public string Text { get; internal set; }
    }
}
