/*
 * Two selection providers for workflow form fields: one picks a company employee, the other an
 * in-position-to-out-of-position employee type. Each supplies localized names, an Index that must
 * equal FormItem.InputMode, a JavaScript function name and a script template in functionFrame.
 * ProcessControl makes the text box read-only and fills it. It adds a hidden input whose ID is the
 * control ID plus _hd_id to hold the selected id. When editing is allowed, it adds a lookup image
 * that calls the script and formats the template into functionBody.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.Erp.Base.Workflow;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Language;
using Kingdee.ERP.HRMS.Utils;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 系统员工树流程上下文实现
	/// </summary>
	public class SystemEmployeeTree : DefalutSelectTree
	{
		public SystemEmployeeTree()
		{
			// String.Format in ProcessControl fills {0} with JavaScriptName, {1} with
			// SelectTreeURL, {2} with "employee" and {3} with GetRangesCode(). The script writes
			// the chosen name into the visible field and the chosen id into the matching _hd_id
			// field, then posts back with 'refresh'.
			this.functionFrame = @"
		function {0}(itemName)//{1}
		{{{{
			var rtnValue = GeneralSearch('{2}',false,10,'{3}','status=1','select');
					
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
			get
			{
				return "在公司员工中选择"; 
			}
		}

		public override string Name_CHT
		{
			get
			{
				return "在公司員工中選擇"; 
			}
		}

		public override string Name_EN
		{
			get
			{
				return "Select in company staff";
			}
		}
		public override ISystemDataTree NewInstance
		{
			get
			{
				return new SystemEmployeeTree();
			}
		}
		public override int Index
		{
			get
			{
				// ProcessControl acts only on items whose InputMode equals 3.
				return 3;
			}
		}
		public override string SelectTreeURL
		{
			get
			{
				return  ""; 
			}
		}
		public override string JavaScriptName
		{
			get
			{
				return  "showemployeesselecttree";
			}
		}
		/// <summary>
		/// Values are taken in this order: saved form data first, then the form snapshot kept in
		/// session under workflow.refreshbill.value, then the employee kept in session under
		/// workflow.keep.employee.
		/// </summary>
		public override void ProcessControl(System.Web.UI.Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
		{
			//判断包括输入模式
			if(item.ValueSource.IsActivityParticipant() && item.InputMode == Index  )
			{
				HtmlInputControl textBox = control as HtmlInputControl;
				if(textBox != null)
				{
					textBox.Attributes.Add("readonly","readonly");//文本框不允许输入
					if(data != null && data.HasInputValue(item))
						textBox.Value = data.GetString(item);
						//如果是刷新
					else if (System.Web.HttpContext.Current.Session["workflow.refreshbill.value"] != null)
					{
						textBox.Value =( System.Web.HttpContext.Current.Session["workflow.refreshbill.value"] as ProcessFormData ).GetString(item);
					}
					else if (System.Web.HttpContext.Current.Session["workflow.keep.employee"] != null)
					{
						textBox.Value =( System.Web.HttpContext.Current.Session["workflow.keep.employee"] as Employee).Name;
					}
					// The script finds the hidden field by appending _hd_id to the field name it
					// is given, so this suffix must match the script.
					HtmlInputHidden hidden = new HtmlInputHidden();
					hidden.ID = control.ID  + "_hd_id";
					if(data != null && data.HasInputValueID(item))
					{
						hidden.Value= data.GetStringID(item);
						// Each branch that finds an id also copies it to session key
						// WorkflowEmployeeID.
						System.Web.HttpContext.Current.Session["WorkflowEmployeeID"]=hidden.Value;
					}
					else if (System.Web.HttpContext.Current.Session["workflow.refreshbill.value"] != null)
					{
						hidden.Value =( System.Web.HttpContext.Current.Session["workflow.refreshbill.value"] as ProcessFormData).GetStringID(item);
						System.Web.HttpContext.Current.Session["WorkflowEmployeeID"]=hidden.Value;
					}
					else if (System.Web.HttpContext.Current.Session["workflow.keep.employee"] != null)
					{
						hidden.Value =((Employee)System.Web.HttpContext.Current.Session["workflow.keep.employee"]).ID.ToString();
						System.Web.HttpContext.Current.Session["WorkflowEmployeeID"]=hidden.Value;
					}
					else
						textBox.Value = "";
					hidden.Attributes.Add("item_type" ,"employee");
					// The IsKeyData attribute is written as the text true or false on the hidden
					// input.
					if(item.IsKeyData)
						hidden.Attributes.Add("IsKeyData","true");
					else
						hidden.Attributes.Add("IsKeyData","false");

					control.Parent.Controls.Add(hidden);
				}
				//允许编辑时，显示选择控件
				if(isAllowEdit)
				{
					Literal lit = new Literal();
					lit.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" 
						+this.JavaScriptName+"('"+control.ID+"');\" title=\"" + HRResource.GetResource("选择职员信息", "009004025577") + "\" style=\"cursor:hand\">";
					control.Parent.Controls.Add(lit);
					// functionBody is only set when editing is allowed, so a read-only form gets
					// the field without the lookup script.
					this.functionBody = String.Format(functionFrame,this.JavaScriptName,this.SelectTreeURL,"employee",GetRangesCode());
				}
			}
		}
	}

	/// <summary>
	/// 在职转不在职选择职员类型。
	/// </summary>
	public class InToUnEmpType : DefalutSelectTree
	{
		public InToUnEmpType()
		{
			// Only {0}, the function name, is filled. The search is restricted by fInPosition=1. A
			// result whose id is 'cancel' leaves both fields unchanged, and no postback follows.
			this.functionFrame = @"		
		function {0}(itemName)
		{{{{
			var rtvalue = GeneralSearch('emptype','false',10,'KD01','fInPosition=1','');
			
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
			get
			{
				return "在在职转不在职职员类型中选择"; 
			}
		}

		public override string Name_CHT
		{
			get
			{
				return "在在職轉不在職職員類型中選擇"; 
			}
		}

		public override string Name_EN
		{
			get
			{
				return "Select in Employee type of In Position to Out of Position";
			}
		}

		public override string SelectTreeURL
		{
			get
			{
				return  ""; 
			}
		}
		public override ISystemDataTree NewInstance
		{
			get
			{
				return new InToUnEmpType();
			}
		}
		public override int Index
		{
			get
			{
				// ProcessControl acts only on items whose InputMode equals 20.
				return 20;
			}
		}
		public override string JavaScriptName
		{
			get
			{
				return  "showInToUnEmpTypeCodeSelectTree";
			}
		}
		public override void ProcessControl(System.Web.UI.Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
		{
			//判断包括输入模式
			if(item.ValueSource.IsActivityParticipant() && item.InputMode == Index  )
			{
				HtmlInputControl textBox = control as HtmlInputControl;
				if(textBox != null)
				{
					// Both the text box and the hidden input carry item_type inToUnEmpType.
					textBox.Attributes.Add("item_type" ,"inToUnEmpType");
					textBox.Attributes.Add("readonly","readonly");//文本框不允许输入
					if(data != null && data.HasInputValue(item))
						textBox.Value = data.GetString(item);
					HtmlInputHidden hidden = new HtmlInputHidden();
					hidden.ID = control.ID  + "_hd_id";
					if(data != null && data.HasInputValueID(item))
					{
						hidden.Value= data.GetStringID(item);
					}
					else
						textBox.Value = "";

					hidden.Attributes.Add("item_type" ,"inToUnEmpType");
					control.Parent.Controls.Add(hidden);
				}
				if(isAllowEdit)
				{
					Literal lit = new Literal();
					lit.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" 
						+this.JavaScriptName+"('"+control.ID+"');\" title=\"" + HRResource.GetResource("选择职位信息", "009004025562") + "\" style=\"cursor:hand\">";
					control.Parent.Controls.Add(lit);
					// Only the function name is formatted into the template here.
					this.functionBody = String.Format(functionFrame,this.JavaScriptName);
				}
			}
		}
	}
}
