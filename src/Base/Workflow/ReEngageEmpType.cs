/*
 * Provides a picker for the employee type of a re-engaged employee on workflow forms. The
 * constructor stores a JavaScript template in functionFrame. ProcessControl marks the text input
 * read-only, restores any stored name and ID, and adds a paired hidden input. When editing is
 * allowed, it also adds a lookup image whose click calls the script named by JavaScriptName. That
 * script writes the chosen name and ID back into the two fields.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Form;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
   /// <summary>
   /// 返聘职员类型
   /// </summary>
   public class ReEngageEmpType : DefalutSelectTree   
    {
       /// <summary>
       /// 构造函数
       /// </summary>
       public ReEngageEmpType()
       {
            // The template holds {0} for the function name. After the single string.Format in
            // ProcessControl, each {{{{ becomes {{ in functionBody.
            functionFrame =
   @"		
		function {0}(itemName)
		{{{{
			var rtvalue = GeneralSearch('emptype','false',10,'KD01','fInPosition=0','');
			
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
        #region 重载方法
       /// <summary>
        /// 功能名称
        /// </summary>
        public override string Name
        {
            get { return "在返聘职员类型中选择"; }
        }

        /// <summary>
        /// 功能繁体名称
        /// </summary>
        public override string Name_CHT
        {
            get { return "在返聘職員類型中選擇"; }
        }

        /// <summary>
        /// 功能英文名称
        /// </summary>
        public override string Name_EN
        {
            get { return "Select in Employee type of Reemployment"; }
        }

        /// <summary>
        /// 选择URL
        /// </summary>
        public override string SelectTreeURL
        {
            get { return ""; }
        }

        /// <summary>
        /// 全新的对象
        /// </summary>
        public override ISystemDataTree NewInstance
        {
            get { return new ReEngageEmpType(); }
        }

        /// <summary>
        /// 主键
        /// </summary>
        public override int Index
        {
            // ProcessControl acts only when item.InputMode equals this value.
            get { return 102; }
        }

        /// <summary>
        /// JavaScript函数
        /// </summary>
        public override string JavaScriptName
        {
            get { return "showReEngageEmpTypeCodeSelectTree"; }
        }

        /// <summary>
        /// 处理控件
        /// </summary>
        /// <param name="control"></param>
        /// <param name="item"></param>
        /// <param name="data"></param>
        /// <param name="isAllowEdit"></param>
        public override void ProcessControl(System.Web.UI.Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Both conditions must hold. Any other item is left untouched, with no hidden input,
            // image or script added.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)//如果是活动参与人则
            {
                HtmlInputControl txtControl = control as HtmlInputControl;
                if (txtControl != null)
                {
                    txtControl.Attributes.Add("item_type", "ReEngageEmpType");
                    // The field is read-only even when editing is allowed; the picker script is
                    // what fills it.
                    txtControl.Attributes.Add("readonly", "readonly");
                    if (data != null && data.HasInputValue(item))
                    {
                        txtControl.Value = data.GetString(item);
                    }
                    HtmlInputHidden id = new HtmlInputHidden();
                    id.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        id.Value = data.GetStringID(item);
                    }
                    else
                    {
                        // Without a stored ID the visible name is cleared, so a name is never
                        // shown without a matching ID.
                        txtControl.Value = "";
                    }
                    id.Attributes.Add("item_type", "ReEngageEmpType");
                    // The hidden input is named control.ID + "_hd_id", the same suffix the script
                    // uses when it writes rtvalue.id.
                    control.Parent.Controls.Add(id);
                }
                // This block runs even if the control is not an HtmlInputControl.
                if (isAllowEdit)
                {
                    Literal literal = new Literal();
                    // The image passes control.ID to the script as itemName. Its tooltip text
                    // comes from HRResource.
                    literal.Text = @"<img src=""../images/lookup.gif"" width=""18"" height=""18"" onclick=""" + JavaScriptName + @"('" + control.ID + @"');"" title=""" + Kingdee.ERP.HRMS.Common.HRResource.GetResource("选择职位信息", "009004025562") + @""" style=""cursor:hand"">";          
                    control.Parent.Controls.Add(literal);
                    // functionBody is filled only on this path, so a form that does not allow
                    // editing gets no picker script.
                    this.functionBody = string.Format(functionFrame, JavaScriptName);
                }
            }
        }
        #endregion
    }
}
