/*
 * Lets a form field take its value from a public-code search dialog with fixed search arguments,
 * following the same pattern as SystemPositionTree. ProcessControl tags the field and its hidden
 * id input with item_type unToInType and makes the field read-only. It fills both from saved form
 * data. When editing is allowed, it also adds a lookup icon and formats the script into
 * functionBody.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using System.Web.UI;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class UnToInTypeTree:DefalutSelectTree
	{
		public UnToInTypeTree()
		{
			// Only {0}, the function name, is substituted, since the search arguments are
			// literals; a result whose id is 'cancel' leaves both fields unchanged.
			functionFrame = @"		
		function {0}(itemName)
		{{{{
			var rtvalue = GeneralSearch('pubcode','false',10,'KD01','8D1E8FF9-0DEB-448B-9E76-CE886B4399B4','');
			
			if(rtvalue != null)
			{{{{
					var result = '';
					if(rtvalue.id != 'cancel')
					{{{{
						document.forms[0].elements['MyForm_'+itemName].value = rtvalue.name;	
						document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value = rtvalue.id;	
					}}}}
				}}}}
		}}}}
";
		}

        public override string Name
        {
            get { return "在不在职转在职类别中选择"; }
        }

        public override string Name_CHT
        {
            get { return "在不在職轉在職類別中選擇"; }
        }

        public override string Name_EN
        {
            get { return "Select in Category of Out of Position to be In Position"; }
        }

        public override Kingdee.ERP.HRMS.Base.Workflow.ISystemDataTree NewInstance
        {
            get { return new UnToInTypeTree(); }
        }

        public override int Index
        {
            // Input mode 18 selects this tree in ProcessControl's InputMode check.
            get { return 18; }
        }

        public override string SelectTreeURL
        {
            get { return ""; }
        }

        public override string JavaScriptName
        {
            get { return "showUnToInTypeCodeSelectTree"; }
        }

        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == Index)
            {
                HtmlInputControl htmlInput = control as HtmlInputControl;
                if (htmlInput != null)
                {
                    htmlInput.Attributes.Add("item_type", "unToInType");
                    htmlInput.Attributes.Add("readonly", "readonly");
                    // Unlike SystemPositionTree there is no session fallback, so a form without
                    // saved data starts empty.
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlInput.Value = data.GetString(item);
                    }

                    HtmlInputHidden htmlInputHidden = new HtmlInputHidden();
                    htmlInputHidden.ID = control.ID + "_hd_id";

                    if (data != null && data.HasInputValueID(item))
                    {
                        htmlInputHidden.Value = data.GetStringID(item);
                    }
                    else
                    {
                        // A saved name without a saved id is discarded, so the text box never
                        // shows a value the hidden input cannot back.
                        htmlInput.Value = "";
                    }
                    htmlInputHidden.Attributes.Add("item_type", "unToInType");
                    control.Parent.Controls.Add(htmlInputHidden);
                }

                if (isAllowEdit)
                {
                    Literal literal = new Literal();
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\""
                        + JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择职位信息", "009004025562") + "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(literal);
                    // Only one argument is passed, and each {{{{ in the template comes out as {{.
                    functionBody = string.Format(functionFrame, JavaScriptName);
                }
            }
        }
    }
}
