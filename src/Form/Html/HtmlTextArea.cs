/*
 * Reads a text area's cols and rows as integers, and its content from a Literal child.
 */
using System;

namespace Kingdee.ERP.HRMS.Form.Html
{
    public class HtmlTextArea : Kingdee.ERP.HRMS.Form.Html.HtmlControl
    {
        public int TextCols { get { return GetIntAttribute("cols"); } }
        public int TextRows { get { return GetIntAttribute("rows"); } }

        /// <summary>The text between the tags: its Literal child, or null.</summary>
        public string InputValue
        {
            get
            {
                // Only the first Literal child counts; a text area with no text child gives null,
                // not an empty string.
                Literal text = Items[FormItemType.FormItemType_Literal] as Literal;
                return text == null ? null : text.Text;
            }
        }
    }
}
