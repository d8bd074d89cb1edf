/*
 * Form-item selector for choosing an employee type when an employee moves from out of position to
 * in position. It only acts on items whose InputMode equals Index. For those it makes the input
 * read-only and adds a hidden "_hd_id" field for the chosen ID. When editing is allowed, it adds a
 * lookup image that calls the client function named by JavaScriptName. That function calls
 * GeneralSearch with the filter fInPosition=0 and writes the chosen name and ID back into the two
 * fields.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 不在职转在职在职员类型中选择
    /// </summary>
    public class UnToInEmpType : DefalutSelectTree
    {
        public UnToInEmpType()
        {
            // The verbatim literal keeps {{{{ as written. The single string.Format in
            // ProcessControl reduces each to {{, so functionBody still contains doubled braces.
            this.functionFrame
                = @"		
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

        public override string Name
        {
            get { return "在不在职转在职职员类型中选择"; }
        }

        public override string Name_CHT
        {
            get
            {
                return "在不在職轉在職職員類型中選擇";
            }
        }

        public override string Name_EN
        {
            get { return "Select in Employee type of Out of Position to In Position"; }
        }

        public override string SelectTreeURL
        {
            get { return ""; }
        }

        public override ISystemDataTree NewInstance
        {
            get { return new UnToInEmpType(); }
        }

        public override int Index
        {
            // ProcessControl compares this value with item.InputMode to decide whether to handle
            // an item.
            get { return 21; }
        }

        public override string JavaScriptName
        {
            get { return "showUnToInEmpTypeCodeSelectTree"; }
        }

        public override void ProcessControl(Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                //设置字符串输入框属性，并赋初始值
                HtmlInputControl ctl = control as HtmlInputControl;
                if (ctl != null)
                {
                    ctl.Attributes.Add("item_type", "unToInEmpType");
                    ctl.Attributes.Add("readonly", "readonly");

                    // The visible value is copied only when data holds one for this item.
                    if (data != null && data.HasInputValue(item)) 
                    { 
                        ctl.Value = data.GetString(item); 
                    }
                    HtmlInputHidden ctItem = new HtmlInputHidden();
                    // The script finds the field named 'MyForm_' + itemName + '_hd_id', and
                    // itemName is control.ID, so this suffix must match the script.
                    ctItem.ID = control.ID + "_hd_id";
                    // If no ID is stored, the visible value is cleared even when it was just set.
                    // For example, a name with no ID leaves both fields empty.
                    if (data != null && data.HasInputValueID(item)) 
                    {
                        ctItem.Value = data.GetStringID(item);  
                    }
                    else
                    {
                        ctl.Value = "";
                    }
                    ctItem.Attributes.Add("item_type", "unToInEmpType");
                    control.Parent.Controls.Add(ctItem);
                }
                if (isAllowEdit)
                {
                    //在信息项后面添加一个选择图片
                    Literal lit = new Literal();
                    // control.ID is passed as itemName, which connects the click to the two fields
                    // the script fills.
                    lit.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\""
                        + JavaScriptName + "('" + control.ID + "');\" title=\""
                        + HRResource.GetResource("选择职位信息","009004025562") + "\" style=\"cursor:hand\">";
                    // functionBody is filled only when editing is allowed, so read-only items emit
                    // no script.
                    control.Parent.Controls.Add(lit);
                    //获取javascript脚本
                    this.functionBody = string.Format(functionFrame, JavaScriptName);
                }
            }
        }
    }
}
