/*
 * Provides a read-only picker for redeployment types on workflow forms. The text box and a hidden
 * id field are filled from the form data or, failing that, from a ProcessFormData held in session
 * under "workflow.refreshbill.value". An editable item also gets a lookup button bound to a
 * generated search script, which writes the chosen name and id back into the two fields. Only
 * items whose input mode equals Index are handled.
 */
using System;
using System.Text;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Form.FormManager;
using Kingdee.ERP.HRMS.Form.FormManager.FormCollection;
using Kingdee.ERP.HRMS.Form.FormManager.FormEntity;
using Kingdee.ERP.HRMS.Page;
using System.Data;
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.ERP.HRMS.WebControls;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Web.UI;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Model;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 异动类型tree控件
    /// </summary>
    public class RedployTypeList : DefalutSelectTree
    {
        public RedployTypeList()
        {
            // ProcessControl fills {0} with JavaScriptName and halves the braces. The script
            // changes nothing if the search returns null or an id of 'cancel'.
            this.functionFrame = @"		
		function {0}(itemName)
		{{{{
			var rtvalue = GeneralSearch('Wf_biz_RedeployType','false',10,'KD01','','name');
			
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
                return "在异动类型中选择";
            }
        }


        public override string Name_CHT
        {
            get
            {
                return "在異動類型中選擇";
            }
        }

        #region ISystemControl 成员

        public override string Name_EN
        {
            get
            {
                return "Select in abnormal moving type";
            }
        }

        #endregion
        public override ISystemDataTree NewInstance
        {
            get
            {
                return new RedployTypeList();
            }
        }
        public override int Index
        {
            get
            {
                // ProcessControl handles only items whose InputMode equals 7.
                return 7;
            }
        }

        public override string SelectTreeURL
        {
            get
            {
                return string.Empty;
            }
        }

        public override string JavaScriptName
        {
            get
            {
                return "showRedployTypeSelectTree";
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
                HtmlInputControl htmlinputControl = control as HtmlInputControl;
                // A control that is not an HTML input gets no hidden field, but it still gets the
                // button when editable.
                if (htmlinputControl != null)
                {   
                    htmlinputControl.Attributes.Add("item_type", "redployType");
                    //禁止用户输入异动类型
                    htmlinputControl.Attributes.Add("readonly", "readonly");
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlinputControl.Value = data.GetString(item);
                    }
                    else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        htmlinputControl.Value = ((ProcessFormData)HttpContext.Current.Session["workflow.refreshbill.value"]).GetString(item);
                    }

                    HtmlInputHidden textIdHtml = new HtmlInputHidden();
                    // The '_hd_id' suffix matches the field name the script writes the chosen id
                    // into.
                    textIdHtml.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        textIdHtml.Value = data.GetStringID(item);
                    }
                    else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        textIdHtml.Value = ((ProcessFormData)HttpContext.Current.Session["workflow.refreshbill.value"]).GetStringID(item);
                        // An id taken from the session is also stored under "WorkflowEmployeeID".
                        // This happens only on the session fallback, never when data supplies the
                        // id.
                        HttpContext.Current.Session["WorkflowEmployeeID"] = textIdHtml.Value;
                    }
                    else
                    {
                        // Reached only when data has no id and the session holds no form. The text
                        // is then cleared even if data supplied it, so name and id stay paired.
                        htmlinputControl.Value = "";
                    }

                    textIdHtml.Attributes.Add("item_type", "redployType");
                    control.Parent.Controls.Add(textIdHtml);

                }
                if (isAllowEdit)//如果是可以编辑加入按钮
                {
                    Literal literal = new Literal();
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + this.JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择离退休类型", "009004025571") + "\" style=\"cursor:hand\">";
                    //以上就添加了点击事件

                    control.Parent.Controls.Add(literal);
                    // Only editable items get the button and the script body.
                    this.functionBody = string.Format(this.functionFrame, this.JavaScriptName);
                }
            }
        }


    }
}
