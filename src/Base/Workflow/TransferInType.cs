/*
 * Provides a form-item picker for transfer-back types. It renders the item's text box read-only,
 * adds a hidden id field beside it and, when editing is allowed, adds a lookup button that calls a
 * generated script. The script opens a search and writes the chosen name and id into those two
 * fields, so values enter only through the picker. Only items whose input mode equals Index are
 * handled.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Form.FormManager;
using Kingdee.ERP.HRMS.Form.FormManager.FormCollection;
using Kingdee.ERP.HRMS.Form.FormManager.FormEntity;
using Kingdee.ERP.HRMS.Page;
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 调回类型tree控件
    /// </summary>
    public class TransferInType : DefalutSelectTree
    {
        public TransferInType()
        {
            // ProcessControl replaces {0} with JavaScriptName, and that Format call halves each
            // run of braces, so {{{{ becomes {{ in functionBody. A null result or an id of
            // 'cancel' leaves both fields unchanged.
            this.functionFrame = @"		
		  function {0}(itemName)
		  {{{{
			var rtvalue = GeneralSearch('pubcode','false',10,'KD01','3824BFD7-C0B8-4E2C-BBDE-A0B44C43A02A','');
			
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
            get
            {
                return "在借调调回类型中选择";
            }
        }

        public override string Name_CHT
        {
            get
            {
                return "在借調調回類型中選擇";
            }
        }

        #region ISystemControl 成员

        public override string Name_EN
        {
            get
            {
                return "Select in Transfer-back Type";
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
                return new TransferInType();
            }
        }


        public override int Index
        {
            get
            {
                // ProcessControl acts only on items whose InputMode equals this value.
                return 108;
            }
        }

        public override string JavaScriptName
        {
            get
            {
                return "showTransferInTypeSelectTree";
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
                // If the control is not an HTML input, no hidden field is added, but the button
                // below is still added when the item is editable.
                HtmlInputControl htmlinputControl = control as HtmlInputControl;
                if (htmlinputControl != null)
                {
                    htmlinputControl.Attributes.Add("item_type", "transferType");
                    htmlinputControl.Attributes.Add("readonly", "readonly");
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlinputControl.Value = data.GetString(item);
                    }

                    HtmlInputHidden textIdHtml = new HtmlInputHidden();
                    // This suffix matches the '_hd_id' that the script appends to the item name,
                    // which pairs the hidden id with the visible text.
                    textIdHtml.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        textIdHtml.Value = data.GetStringID(item);
                    }
                    else
                    {
                        // Without a stored id the visible text is cleared too, so a name never
                        // shows without its id.
                        htmlinputControl.Value = "";
                    }

                    textIdHtml.Attributes.Add("item_type", "transferType");
                    control.Parent.Controls.Add(textIdHtml);
                }
                if (isAllowEdit)//如果是可以编辑加入按钮
                {
                    Literal literal = new Literal();
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + this.JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择职位信息", "009004025562") + "\" style=\"cursor:hand\">";
                    //以上就添加了点击事件

                    control.Parent.Controls.Add(literal);
                    // functionBody is set only when the item is editable, so a read-only item gets
                    // neither the button nor the script.
                    this.functionBody = string.Format(this.functionFrame, this.JavaScriptName);
                }
            }
        }
    }
}
