/*
 * Renders a professional-title picker for workflow form fields whose input mode is 5.
 * ProcessControl makes the visible input read-only and fills it and a companion hidden ID field,
 * taking values from the posted form data or from a form snapshot kept in session. When editing is
 * allowed, it adds a lookup icon and formats the script that opens the title search and writes the
 * chosen name and ID back into the two fields.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Base.BusinessEntity;
using Kingdee.ERP.HRMS.Base.BusinessEntity.FormEntity.InputMode;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.OrganizationSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 浏览器请求提交数据中的职称体系部分
    /// </summary>
    public class SystemSpecialityTree : DefalutSelectTree
    {

        public SystemSpecialityTree()
        {
            // Format template: {0} is the function name, {1} the select URL placed in a trailing
            // script comment, and {2} the search key; string.Format turns each quadruple brace
            // into a double brace. The script writes the picked name to the visible field and the
            // ID to the field with the _hd_id suffix.
            functionFrame = @"
			function {0}(itemName)//{1}
			{{{{
				var rtnValue = GeneralSearch('{2}',false,10,'KD01','','select');
						
				if(rtnValue != null)
				{{{{	
					document.forms[0].elements['MyForm_'+itemName].value=rtnValue.name;//显示的名称
					document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value=rtnValue.id; //实际存放的id		
					//__doPostBack('refresh','');
				}}}}			
			}}}}
			";
        }

        public override string Name
        {
            get { return "在职称体系中选择"; }
        }

        public override string Name_CHT
        {
            get { return "在職稱體系中選擇"; }
        }

        public override string Name_EN
        {
            get { return "Select in prof title system"; }
        }

        public override ISystemDataTree NewInstance
        {
            get { return new SystemSpecialityTree(); }
        }

        public override int Index
        {
            get { return 5; }
        }

        public override string SelectTreeURL
        {
            get { return "HumanManage/PositionTitleSelect.aspx?type="; }
        }

        public override string JavaScriptName
        {
            get { return "showSpecialitysselecttree"; }
        }

        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Only fields whose values come from an activity participant and whose input mode
            // equals this picker's Index are handled; all others are left untouched.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                HtmlInputControl htmlcontrol = control as HtmlInputControl;

                if (htmlcontrol != null)
                {
                    // Read-only so the value can change only through the picker script.
                    htmlcontrol.Attributes.Add("readonly", "readonly");

                    if (data != null && data.HasInputValue(item))
                    {
                        htmlcontrol.Value = data.GetString(item);
                    }
                    else if (System.Web.HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        htmlcontrol.Value = ((ProcessFormData)System.Web.HttpContext.Current.Session["workflow.refreshbill.value"]).GetString(item);
                    }

                    // The ID must be the control ID plus _hd_id, the suffix the picker script uses
                    // to find the hidden field.
                    HtmlInputHidden controlID = new HtmlInputHidden();
                    controlID.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        controlID.Value = data.GetStringID(item);
                    }
                    else if (System.Web.HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        controlID.Value = ((ProcessFormData)System.Web.HttpContext.Current.Session["workflow.refreshbill.value"]).GetStringID(item);
                        // When the ID comes from the session snapshot, it is also stored under
                        // WorkflowEmployeeID.
                        System.Web.HttpContext.Current.Session["WorkflowEmployeeID"] = controlID.Value;
                    }
                    else
                    {
                        // With no ID from either source, the visible text is cleared, even if a
                        // text value was found above.
                        htmlcontrol.Value = "";
                    }
                    control.Parent.Controls.Add(controlID);
                }

                if (isAllowEdit)
                {
                    Literal literal = new Literal();
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + this.JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择组织单元信息", "009004025575") + "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(literal);

                    // The search key passed into the script is speciality.
                    functionBody = string.Format(functionFrame, this.JavaScriptName, this.SelectTreeURL, "speciality");
                }
            }
        }

    }
}
