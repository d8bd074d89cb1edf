/*
 * Renders an employee picker on workflow web forms, for fields whose input mode equals this
 * picker's Index. ProcessControl makes the text box read-only and fills both its display text and
 * a hidden field holding the employee id. It takes them first from the posted form data, then from
 * a refreshed bill kept in session, then from a kept employee in session, and each id it finds is
 * stored in session. When editing is allowed, it adds a lookup image whose click calls a
 * JavaScript function. That function's body is built by formatting functionFrame.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Base.Workflow.Rule;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 选择员工。
	/// </summary>
	public class ReEngageEmployee : DefalutSelectTree
	{
		public ReEngageEmployee()
		{					
            // Format slots: {0} is the function name, {1} fills the trailing script comment, {2}
            // is the search kind and {3} is the range code. After the single string.Format in
            // ProcessControl, each {{{{ becomes {{. The script writes rtnValue.name to the visible
            // field and rtnValue.id to the field with the "_hd_id" suffix, which matches the
            // hidden control's ID. It then posts back with the target 'refresh'.
            this.functionFrame = @"
		function {0}(itemName)//{1}
		{{{{
			var rtnValue = GeneralSearch('{2}',false,10,'{3}','','select');
					
			if(rtnValue != null)
			{{{{	
				document.forms[0].elements['MyForm_'+itemName].value=rtnValue.name;//显示的名称
				document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value=rtnValue.id; //实际存放的id	
				__doPostBack('refresh','');
			}}}}			
		}}}}
";
		}
		
        public override string Name
        {
            get { return "在离退休员工中选择"; }
        }


        public override string Name_CHT
        {
            get { return "在离退休員工中選擇"; }
        }


        public override string Name_EN
        {
            get { return "Select in reengage staff"; }
        }


        public override ISystemDataTree NewInstance
        {
            get { return new ReEngageEmployee(); }
        }


        public override int Index
        {
            // ProcessControl acts only on items whose InputMode equals this value.
            get { return 101; }
        }


		public override string SelectTreeURL
		{
			// Empty, so the {1} slot of the generated script receives an empty string.
			get	{return "";}
		}


        public override string JavaScriptName
        {
            get { return "showReEngageemployee"; }
        }


        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Items that fail either test get neither the hidden field nor the lookup image.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                HtmlInputControl text_ctrl = control as HtmlInputControl;
                if (text_ctrl != null)
                {
                    // Read-only, so the name can change only through the picker, and the picker
                    // also sets the hidden id.
                    text_ctrl.Attributes.Add("readonly", "readonly");
                    // 设置显示的值
                    if (data != null && data.HasInputValue(item))
                    {
                        text_ctrl.Value = data.GetString(item);
                    }
                    else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        text_ctrl.Value = ((ProcessFormData)HttpContext.Current.Session["workflow.refreshbill.value"]).GetString(item);
                    }
                    else if (HttpContext.Current.Session["workflow.keep.employee"] != null)
                    {
                        text_ctrl.Value = ((Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee)HttpContext.Current.Session["workflow.keep.employee"]).Name;

                    }


                    // 设置真实的数据
                    HtmlInputHidden hidden = new HtmlInputHidden();
                    hidden.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        hidden.Value = data.GetStringID(item);
                        // Each render that finds an id overwrites WorkflowEmployeeID with the id
                        // just shown.
                        HttpContext.Current.Session["WorkflowEmployeeID"] = hidden.Value;
                    }
                    else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        hidden.Value = ((ProcessFormData)HttpContext.Current.Session["workflow.refreshbill.value"]).GetStringID(item);
                        HttpContext.Current.Session["WorkflowEmployeeID"] = hidden.Value;
                    }
                    else if (HttpContext.Current.Session["workflow.keep.employee"] != null)
                    {
                        hidden.Value = ((Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee)HttpContext.Current.Session["workflow.keep.employee"]).ID.ToString();
                        HttpContext.Current.Session["WorkflowEmployeeID"] = hidden.Value;
                    }
                    else
                    {
                        // With no source at all, the visible text is cleared, the hidden value
                        // stays empty, and WorkflowEmployeeID keeps whatever it held before.
                        text_ctrl.Value = "";
                    }
                    hidden.Attributes.Add("item_type", "employee");

                    // The hidden field is added next to the control, so the control must already
                    // have a Parent.
                    control.Parent.Controls.Add(hidden);
                }
				// When editing is not allowed, the fields are still filled, but there is no lookup
				// image and functionBody is not built.
				if(isAllowEdit)
				{ 
					Literal symbol = new Literal();
					symbol.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + this.JavaScriptName 
						+ "('" + control.ID + "');\" title=\""
						+ HRResource.GetResource("选择职员信息", "009004025577") 
						+ "\" style=\"cursor:hand\">";
					control.Parent.Controls.Add(symbol);
					// The quoted "reengage" fills slot {2}, the search kind, and GetRangesCode
					// supplies the {3} range code.
					this.functionBody = string.Format(this.functionFrame, 
						this.JavaScriptName, 
						this.SelectTreeURL,"reengage",GetRangesCode());  
				}
            }
        }

    }
}
