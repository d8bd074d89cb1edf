using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    /// <summary>A drop-down; its options are its "option" child elements.</summary>
    public class HtmlSelect : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        /// <summary>The index of the first option marked selected, or -1.</summary>
        public int SelectedIndex
        {
            get
            {
                int index = 0;
                foreach (FormItem item in Items)
                {
                    HtmlControl option = item as HtmlControl;
                    if (option == null || !string.Equals(option.TagName, "option", StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (option.Attributes["selected"] != null)
                        return index;
                    index++;
                }
                return -1;
            }
        }
    }
}
