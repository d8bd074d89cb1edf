/*
 * Renders a workflow form field where the user picks a retirement type. ProcessControl makes the
 * existing text box read-only and adds a hidden field for the chosen ID. On editable forms it also
 * adds a lookup image whose click runs a script built from functionFrame. That script opens
 * GeneralSearch on Wf_biz_RetireType and writes the chosen name and ID back into the two fields.
 * Index 10 ties the class to form items whose InputMode is 10.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class RetireTypeList : DefalutSelectTree
    {
        public RetireTypeList()
        {
            // {0} receives JavaScriptName when ProcessControl formats this text, and that
            // string.Format call halves each run of braces. A returned id of 'cancel' leaves both
            // fields untouched.
            functionFrame = @"		
		function {0}(itemName)
		{{{{
			var rtvalue = GeneralSearch('Wf_biz_RetireType','false',10,'KD01','','name');
			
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
            get { return "在离退休类型中选择"; }
        }

        public override string Name_CHT
        {
            get { return "在離退休類型中選擇"; }
        }

        public override string Name_EN
        {
            get { return "Select in retirement type"; }
        }

        public override Kingdee.ERP.HRMS.Base.Workflow.ISystemDataTree NewInstance
        {
            get { return new RetireTypeList(); }
        }

        public override int Index
        {
            get
            {
                return 10;
            }
        }

        public override string SelectTreeURL
        {
            get { return string.Empty; }
        }

        public override string JavaScriptName
        {
            get { return "showRetireTypeSelectTree"; }
        }

        public override void ProcessControl(System.Web.UI.Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Acts only on activity-participant items whose InputMode matches Index; any other
            // item passes through unchanged.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                HtmlInputControl autoText = control as HtmlInputControl;
                if (autoText != null)
                {
                    autoText.Attributes.Add("item_type", "retireType");
                    autoText.Attributes.Add("readonly", "readonly");
                    if (data != null && data.HasInputValue(item))
                    {
                        autoText.Value = data.GetString(item);
                    }
                    //hidden
                    HtmlInputHidden autoHidden = new HtmlInputHidden();
                    // The script finds this field by prefixing MyForm_ to the control ID and
                    // appending _hd_id, so this suffix must stay in step with functionFrame.
                    autoHidden.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        autoHidden.Value = data.GetStringID(item);
                    }
                    else
                    {
                        // A name without a stored ID is blanked, so the text box does not show a
                        // name whose ID was not stored.
                        autoText.Value = "";
                    }
                    autoHidden.Attributes.Add("item_type", "retireType");
                    control.Parent.Controls.Add(autoHidden);
                }
                //lit
                if (isAllowEdit)
                {
                    Literal lit = new Literal();
                    lit.Text = "<img src=\"../images/lookup.gif\"" +
                    " width=\"18\" height=\"18\" onclick=\"" + JavaScriptName + "('" + control.ID +
                    "');\" title=\"" + HRResource.GetResource("选择离退休类型","009004025571") + "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(lit);
                    // functionBody is set only on editable forms, so read-only forms get neither
                    // the lookup image nor its script.
                    this.functionBody = string.Format(functionFrame, JavaScriptName);
                }
            }

        }
    }
}
