/*
 * Provides a picker for the reason an employee moves from in-service to out-of-service on workflow
 * forms. For a matching item it makes the text box read-only, adds a hidden id field and, when
 * editable, adds a lookup button whose generated script searches the reason codes. The script
 * writes the chosen name and id into the two fields. Items are handled only when their input mode
 * equals Index.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Form.FormManager;
using Kingdee.ERP.HRMS.Form.FormManager.FormCollection;
using Kingdee.ERP.HRMS.Form.FormManager.FormEntity;
using Kingdee.ERP.HRMS.Page;
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 在职转不在职原因tree控件
    /// </summary>
    public class InToUnReasonTree : DefalutSelectTree
    {
        public InToUnReasonTree()
        {
            // After the single Format call in ProcessControl, {0} becomes JavaScriptName and each
            // {{{{ becomes {{. A null or 'cancel' result leaves the fields untouched.
            this.functionFrame = @"		
		function {0}(itemName)
		{{{{
			var rtvalue = GeneralSearch('HM_EM_Code_InUnActServReason','false',10,'KD01','','name');
			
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
                return "在在职转不在职原因中选择";
            }
        }


        public override string Name_CHT
        {
            get
            {
                return "在在職轉不在職原因中選擇";
            }
        }

        #region ISystemControl 成员

        public override string Name_EN
        {
            get
            {
                return "Select in Reason of In Position to Out of Position";
            }
        }


        #endregion
        public override string SelectTreeURL
        {
            get
            {
                return "";
            }
        }

        public override ISystemDataTree NewInstance
        {
            get
            {
                return new InToUnReasonTree();
            }
        }


        public override int Index
        {
            get
            {
                // Only items whose InputMode equals 22 are processed by ProcessControl.
                return 22;
            }
        }

        public override string JavaScriptName
        {
            get
            {
                return "showInToUnResonCodeSelectTree";
            }
        }
        /// <summary>
        /// 处理控件
        /// </summary>
        /// <param name="control">控件</param>
        /// <param name="item">formView取得formItem</param>
        public override void ProcessControl(
            Control control,//Web控件
            FormItem item, //Item定义
            ProcessFormData data,//FormData
            bool isAllowEdit//item是否允许编辑
            )
        {
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                // For a control that is not an HTML input, no hidden field is created, though an
                // editable item still gets the button.
                HtmlInputControl htmlinputControl = control as HtmlInputControl;
                if (htmlinputControl != null)
                {
                    htmlinputControl.Attributes.Add("item_type", "inToUnReason");
                    htmlinputControl.Attributes.Add("readonly", "readonly");
                    // The text is read only from the form data; this picker uses no session
                    // fallback.
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlinputControl.Value = data.GetString(item);
                    }

                    HtmlInputHidden textIdHtml = new HtmlInputHidden();
                    // The hidden field takes the control ID plus '_hd_id', the same suffix the
                    // script targets for the id.
                    textIdHtml.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        textIdHtml.Value = data.GetStringID(item);
                    }
                    else
                    {
                        // With no stored id, the text is emptied as well, so the box never shows a
                        // reason without its id.
                        htmlinputControl.Value = "";
                    }

                    textIdHtml.Attributes.Add("item_type", "inToUnReason");
                    control.Parent.Controls.Add(textIdHtml);
                }
                if (isAllowEdit)//如果是可以编辑加入按钮
                {
                    Literal literal = new Literal();
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + this.JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择原因", "009004025563") + "\" style=\"cursor:hand\">";
                    //以上就添加了点击事件

                    control.Parent.Controls.Add(literal);
                    // The script body is produced only for editable items, together with their
                    // button.
                    this.functionBody = string.Format(this.functionFrame, this.JavaScriptName);
                }
            }
        }

    }
}
