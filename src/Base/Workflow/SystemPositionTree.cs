/*
 * Lets a form field's value be picked from the system's position hierarchy through a client-side
 * search dialog. The constructor stores a JavaScript template in functionFrame. ProcessControl
 * makes the field read-only and fills it and a companion hidden id input from saved form data or a
 * session copy. When editing is allowed, it also adds a lookup icon and formats the template into
 * functionBody. In the browser, picking a position writes its name and id, clears the job level
 * field and fetches the position type property and the unit full name into fields tagged by
 * item_type.
 */
using System;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;
using System.Web.UI;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class SystemPositionTree:DefalutSelectTree
	{
		public SystemPositionTree()
		{
			// string.Format fills this template with {0} the function name, {1} SelectTreeURL
			// inside a script comment, {2} the search type and {3} the range codes; each {{{{
			// comes out as {{. getJobLevelItem only clears the first joblevel element and returns
			// an empty string, and the two display helpers likewise write only to the first
			// element with their item_type.
			functionFrame = @"
		function getJobLevelItem()
		{{{{
			var result = '';
			var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{{{{
				if(elements.item(i).item_type=='joblevel')
				{{{{
					elements.item(i).value = '';
					break;
				}}}}
			}}}}	
			return result;
		}}}}	
        function f_displayPositionPerty(positionproperty)
        {{{{
			var result = '';
			var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{{{{
				if(elements.item(i).item_type=='positiontypeproperty')
				{{{{
					elements.item(i).value = positionproperty;
					break;
				}}}}
			}}}}	
			return result;
        }}}}
		function f_displayUnitFullName(unitFullName)
        {{{{
			var result = '';
			var elements = document.forms[0].elements;
			for( i=0;i< elements.length;i++)
			{{{{
				if(elements.item(i).item_type=='unitfullname')//跟DepartmentFullNameTree.cs定义的类型一致
				{{{{
					elements.item(i).value = unitFullName;
					break;
				}}}}
			}}}}	
			return result;
        }}}}
		function {0}(itemName)//{1}
		{{{{
			var rtnValue = GeneralSearch('{2}',false,10,'{3}','','');
					
			if(rtnValue != null)
			{{{{	
				document.forms[0].elements['MyForm_'+itemName].value=rtnValue.name;//显示的名称
				document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value=rtnValue.id; //实际存放的id		
				getJobLevelItem();

                url = encodeURI('../workflow/ClientGetData.aspx?source=getpositionproperty&positionId=' + rtnValue.id)
				var positionproperty = PostDataText(url,'');
				//把找到的职位分类属性，展示在表单的相应的控件上
				f_displayPositionPerty(positionproperty);

				url = encodeURI('../workflow/ClientGetData.aspx?source=getunitfullname&positionId=' + rtnValue.id)
				var unitFullName = PostDataText(url,'');
				//把找到的职位分类属性，展示在表单的相应的控件上
				f_displayUnitFullName(unitFullName);

			}}}}			
		}}}}
";
		}

        public override string Name
        {
            get { return "在系统职位体系中选择"; }
        }

        public override string Name_CHT
        {
            get { return "在系統職位體系中選擇"; }
        }

        public override string Name_EN
        {
            get { return "Seleect in position system"; }
        }

        public override Kingdee.ERP.HRMS.Base.Workflow.ISystemDataTree NewInstance
        {
            get { return new SystemPositionTree(); }
        }

        public override int Index
        {
            // Input mode 2: ProcessControl acts only on items whose InputMode equals this value.
            get { return 2; }
        }

        public override string SelectTreeURL
        {
            get { return ""; }
        }

        public override string JavaScriptName
        {
            get { return "showpsselecttree"; }
        }

        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Items of any other input mode, or items whose value does not come from an activity
            // participant, are left untouched.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == Index)
            {
                HtmlInputControl htmlInput = control as HtmlInputControl;
                if (htmlInput != null)
                {
                    htmlInput.Attributes.Add("readonly", "readonly");
                    // Saved form data wins; the session copy under workflow.refreshbill.value is
                    // used only when data has no value for this item.
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlInput.Value = data.GetString(item);
                    }
                    //退回后刷新type=6 设置value
                    else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        htmlInput.Value = ((ProcessFormData)HttpContext.Current.Session["workflow.refreshbill.value"]).GetString(item);
                    }

                    HtmlInputHidden htmlInputHidden = new HtmlInputHidden();
                    htmlInputHidden.ID = control.ID + "_hd_id";

                    // The visible text survives only if an id is also found; when neither data nor
                    // the session supplies one, the text box is cleared so the text is never left
                    // without an id.
                    if (data != null && data.HasInputValueID(item))
                    {
                        htmlInputHidden.Value = data.GetStringID(item);
                    }
                    else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        htmlInputHidden.Value = ((ProcessFormData)HttpContext.Current.Session["workflow.refreshbill.value"]).GetStringID(item);
                        //退回后刷新type=6 设置value
                        HttpContext.Current.Session["WorkflowEmployeeID"] = htmlInputHidden.Value; 
                    }
                    else
                    {
                        htmlInput.Value = "";
                    }
                    // The hidden input is appended at the end of the parent's children rather than
                    // beside the text box; the client script finds it by name, not by position.
                    htmlInputHidden.Attributes.Add("item_type", "position");
                    control.Parent.Controls.Add(htmlInputHidden);
                }

                if (isAllowEdit)
                {
                    Literal literal = new Literal();
                    // The icon's onclick passes control.ID as itemName, and the client function
                    // prefixes it with MyForm_ to reach the text box and its _hd_id twin.
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\""
                        + JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择职位信息", "009004025562") + "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(literal);
                    // functionBody is set only when editing is allowed, so read-only forms carry
                    // no picker script.
                    functionBody = string.Format(functionFrame, JavaScriptName
                        , SelectTreeURL, "position", GetRangesCode());
                }
            }
        }
    }
}
