/*
 * Defines the selection tree for transfer-out types, registered under `Index` 19. Its constructor
 * replaces the base dialog script with one that calls `GeneralSearch` with fixed arguments and
 * copies the returned name and id into the field and its hidden "_hd_id" partner. `ProcessControl`
 * follows the base class's protected overload, but tags both controls with `item_type`
 * "transferType" and uses a localized tooltip. It also clears the visible text when no stored ID
 * exists.
 */
using System;
using System.Text;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.WebUI;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.Organization;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.IntRecSystem;
using Kingdee.ERP.HRMS.BusinessFacade.PayrollCostSystem;
using Kingdee.ERP.HRMS.BusinessFacade.PersonTranSystem;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 借调调出类型
	/// </summary>
	public class TransferOutType : DefalutSelectTree
	{
        public TransferOutType()
        {
            // Replaced before any `ProcessControl` call, which formats it. Only `{0}` (the
            // function name) is used, so `SelectTreeURL`, `Name` and any range codes passed to
            // `GetJavaScriptBody` do not appear in the script. The quadruple braces reduce to
            // single braces after both formatting passes.
            this.functionFrame=@"		
		  function {0}(itemName)
		  {{{{
			var rtvalue = GeneralSearch('pubcode','false',10,'KD01','5780DDDE-B359-4BAA-B898-4EAF5621AB02','');
			
			if(rtvalue != null)
			{{{{
					var result = '';
					if(rtvalue.id != 'cancel')
					{{{{
						document.forms[0].elements['MyForm_'+itemName].value = rtvalue.name;	
						document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value = rtvalue.id;	
					}}}}
				}}}}
		  }}}}";
		}
		public override string Name
        {
            get { return "在借调调出类型中选择"; }
        }
        public override string Name_CHT
        {
            get { return "在借調調出類型中選擇"; }
        }

        public override string Name_EN
        {
            get { return "Select in Transfer-out Type"; }
        }

        public override string SelectTreeURL
        {
            // Empty because the replacement script opens no URL.
            get { return ""; }

        }

        public override ISystemDataTree NewInstance
        {
            get { return new TransferOutType(); }
        }

        public override int Index
        {
            // Must be unique among the types registered in `SystemDataTreeManager`, and equals
            // `item.InputMode` for fields that use this tree.
            get { return 19; }
        }

        public override string JavaScriptName
        {
            get { return "showTransferOutTypeSelectTree"; }
        }

        #region 对象控制事件

        public override void ProcessControl(Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Same guard as the base overload: only activity-participant fields whose input mode
            // selects this tree are changed.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                HtmlInputControl htmlControl = control as HtmlInputControl;
                if (htmlControl != null)
                {
                    htmlControl.Attributes.Add("item_type", "transferType");
                    htmlControl.Attributes.Add("readonly", "readonly");//在此文本框中添加readonly控制
                    //判断表单中是否有数据
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlControl.Value = data.GetString(item);
                    }

                    HtmlInputHidden hidden = new HtmlInputHidden();
                    hidden.ID = control.ID + "_hd_id";//控制隐藏表单的ID
                    // Without a stored ID the visible text is cleared, so a name is never shown
                    // without its matching ID.
                    if (data != null && data.HasInputValueID(item))
                    {
                        //显示的名称	
                        hidden.Value = data.GetStringID(item);
                    }
                    else
                        htmlControl.Value = "";
                    hidden.Attributes.Add("item_type", "transferType");
                    control.Parent.Controls.Add(hidden);
                }

                if (isAllowEdit)
                {
                    Literal img = new Literal();
                    // The same tooltip text is used whatever type is selected.
                    img.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择职位信息", "009004025562") + "\" style=\"cursor:hand\">";

                    control.Parent.Controls.Add(img);

                    // First formatting pass; `GetJavaScriptBody` returns null until this runs, so
                    // read-only fields get no script.
                    functionBody = string.Format(functionFrame, JavaScriptName, SelectTreeURL, Name);

                }
            }
        }
        #endregion
    }
}
