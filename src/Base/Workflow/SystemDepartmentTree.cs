/*
 * Adds an organisation-unit picker to a workflow form field. ProcessControl acts only on
 * participant items whose input mode is 1: it makes the input read-only, fills it and a companion
 * hidden ID field from the submitted form data, and, when editing is allowed, appends a lookup
 * icon and fills functionBody from the script template built in the constructor. The icon calls
 * that script with the control ID, and the script writes the chosen name and ID back into the two
 * fields.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;
using System.Web;
using Kingdee.ERP.HRMS.Organisation.Form;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessInterface;
using System.Data;
using Kingdee.ERP.HRMS.DataAccess;
using Kingdee.ERP.HRMS.Framework.SystemFramework;
using System;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	

	/// <summary>
	/// 系统组织架构 树选择器
	/// </summary>
	public class SystemDepartmentTree : DefalutSelectTree
	{

		public SystemDepartmentTree()
		{

            // Placeholders are the function name, the selector URL (used only inside a trailing
            // script comment here), the search type and the range code. Each quadrupled brace
            // becomes a doubled brace after one String.Format pass, so the generated text still
            // carries doubled braces.
            functionFrame = @"
		function {0}(itemName)//{1}
		{{{{
			var rtnValue = GeneralSearch('{2}',false,10,'{3}','','');
					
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
			get
			{
				return	"在系统组织架构中选择";
			}
		}

        public override string Name_CHT
        {
            get
            {
                return "在系統組織架構中選擇";
            }
        }

        public override string Name_EN
        {
            get
            {
                return "Select in system orgnization structure";
            }
        }

		public override ISystemDataTree NewInstance
		{
			get
			{
				return new SystemDepartmentTree();
			}
		}

		public override int Index
		{
			get
			{
				return 1;
			}
		}

		public override string SelectTreeURL
		{
			get
			{
				return "";
			}
		}

		public override string JavaScriptName
		{
			get
			{
				return "showselecttree";
			}
		}

		public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
		{
           
			if(item.ValueSource.IsActivityParticipant())
			{
				// Only items whose input mode equals this selector's Index of 1 are handled; any
				// other item is left untouched.
				if(item.InputMode == this.Index)
				{
					HtmlInputControl htmlCtrl = control as HtmlInputControl;
					if(htmlCtrl != null)
					{
						htmlCtrl.Attributes.Add("readonly", "readonly");
						if (data != null && data.HasInputValue(item))
						{
							htmlCtrl.Value = data.GetString(item);
						}

						// The script writes the selected ID into the field whose name ends with
						// this _hd_id suffix, so the hidden control's ID must keep that naming.
						HtmlInputHidden hiddenCtrl = new HtmlInputHidden();
						hiddenCtrl.ID = control.ID + "_hd_id";

						if(data != null && data.HasInputValueID(item))
						{
							hiddenCtrl.Value = data.GetStringID(item);
						}
						else
						{
							// Without a stored ID the displayed name is cleared as well, so a name
							// is not shown without its matching ID.
							htmlCtrl.Value = "";
						}
						control.Parent.Controls.Add(hiddenCtrl);
					}

					if(isAllowEdit)
					{
						Literal literal = new Literal();
						literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\""
							+ JavaScriptName + "('" + control.ID + "');\" title=\""
							+ HRResource.GetResource("选择组织单元信息", "009004025575")
							+"\" style=\"cursor:hand\">";
						control.Parent.Controls.Add(literal);

						functionBody = String.Format(functionFrame,
							JavaScriptName,
							SelectTreeURL,
							"orgunit",
							GetRangesCode()
							);
					}
				}
			}        
		}

	}
}
