/*
 * Renders a workflow form field for choosing an employee who moves from out-of-position to
 * in-position. ProcessControl fills a read-only text box and a hidden ID field from the form data.
 * Failing that, it uses the session entries workflow.refreshbill.value or workflow.keep.employee,
 * and it copies any ID it finds into the session under WorkflowEmployeeID. On editable forms a
 * lookup image calls a script that opens GeneralSearch with the outofposition source and the range
 * codes. The script then writes the pick back and posts the page back with a refresh event.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;

using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class UnToInEmployee : DefalutSelectTree
    {
        #region ISystemDataTree 成员

        public UnToInEmployee()
        {
            // ProcessControl fills the four placeholders: {0} is the function name, {1} is
            // SelectTreeURL inside a script comment, {2} is the search source and {3} is
            // GetRangesCode(). That string.Format call halves each run of braces.
            functionFrame = @"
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
            get { return "在不在职转在职员工中选择"; }
        }

        public override string Name_CHT
        {
            get { return "在不在職轉在職員工中選擇"; }
        }

        public override string Name_EN
        {
            get { return "Select in Employee of Out of Position to be In Position"; }
        }

        public override ISystemDataTree NewInstance
        {
            get { return new UnToInEmployee(); }
        }

        public override int Index
        {
            get { return 100; }
        }

        public override string SelectTreeURL
        {
            get { return ""; }
        }

        public override string JavaScriptName
        {
            get { return "showUnToInemployee"; }
        }

        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Only activity-participant items whose InputMode equals Index 100 are changed.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                //文本框
                HtmlInputControl autoText = control as HtmlInputControl;
                if (autoText != null)
                {
                    autoText.Attributes.Add("readonly", "readonly");
                    // Sources are tried in a fixed order: posted form data first, then the
                    // refreshed bill kept in session, then the kept Employee. The name chain and
                    // the ID chain run separately, so each can come from a different source.
                    if (data != null && data.HasInputValue(item))
                    {
                        autoText.Value = data.GetString(item);
                    }
                    else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        // The two session entries are read as ProcessFormData and Employee
                        // respectively; the as cast yields null for any other type.
                        autoText.Value = (HttpContext.Current.Session["workflow.refreshbill.value"] as ProcessFormData).GetString(item);
                    }
                    else if (HttpContext.Current.Session["workflow.keep.employee"] != null)
                    {
                        autoText.Value = (HttpContext.Current.Session["workflow.keep.employee"] as Employee).Name;
                    }
                    //hidden
                    HtmlInputHidden autoHidden = new HtmlInputHidden();
                    autoHidden.ID = control.ID + "_hd_id";
                    if (data != null && data.HasInputValueID(item))
                    {
                        autoHidden.Value = data.GetStringID(item);
                        // Each branch that finds an ID also copies it to the WorkflowEmployeeID
                        // session entry.
                        HttpContext.Current.Session["WorkflowEmployeeID"] = autoHidden.Value;
                    }
                    else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                    {
                        autoHidden.Value = (HttpContext.Current.Session["workflow.refreshbill.value"] as ProcessFormData).GetStringID(item);
                        HttpContext.Current.Session["WorkflowEmployeeID"] = autoHidden.Value;
                    }
                    else if (HttpContext.Current.Session["workflow.keep.employee"] != null)
                    {
                        autoHidden.Value = (HttpContext.Current.Session["workflow.keep.employee"] as Employee).ID.ToString();
                        HttpContext.Current.Session["WorkflowEmployeeID"] = autoHidden.Value;
                    }
                    else
                    {
                        // When no source gives an ID, the name is cleared even if one was found
                        // above, so a name does not stand without its ID.
                        autoText.Value = "";
                    }

                    autoHidden.Attributes.Add("item_type", "employee");
                    control.Parent.Controls.Add(autoHidden);
                }
                //lit
                if (isAllowEdit)
                {
                    Literal lit = new Literal();
                    lit.Text = "<img src=\"../images/lookup.gif\"" +
                    " width=\"18\" height=\"18\" onclick=\"" + this.JavaScriptName + "('" + control.ID +
                    "');\" title=\"" + HRResource.GetResource("选择职员信息","009004025577") + "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(lit);
                    // The script is generated only for editable forms, with outofposition as the
                    // GeneralSearch source and the current range codes.
                    this.functionBody = string.Format(this.functionFrame, this.JavaScriptName, this.SelectTreeURL,"outofposition",
                    this.GetRangesCode());
                }
            }
        }
        #endregion
    }
}
