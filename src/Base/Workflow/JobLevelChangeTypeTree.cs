/*
 * Supplies a select-tree input for workflow form fields whose input mode equals this tree's Index.
 * It makes the text box read-only and adds a hidden field for the chosen record's id. When editing
 * is allowed, it also adds a lookup image and a client-side script. The script opens GeneralSearch
 * and writes the chosen name and id back into the two fields, so the server-side control IDs and
 * the script's element names must stay in step.
 */
using System;
using System.CodeDom;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// JobLevelChangeTypeTree 的摘要说明。
	/// </summary>
	public class JobLevelChangeTypeTree : DefalutSelectTree 
	{
        public JobLevelChangeTypeTree() 
		{
            // Template for functionBody, where {0} becomes JavaScriptName. After the single
            // string.Format below, each {{{{ reaches functionBody as {{. The script finds the text
            // box as 'MyForm_' plus the id passed in, and the hidden field by adding the '_hd_id'
            // suffix that ProcessControl gives it.
            functionFrame = @"		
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

        public override String Name
        {
            get
            {
                return "在职级变动类型中选择";
            }
        }

        public override String Name_CHT
        {
            get
            {
                return "在職級變動類型中選擇";
            }
        }

        public override String Name_EN
        {
            get
            {
                return "Select in JobLevel Change type";
            }
        }

        /// <summary>
        /// Returns a new tree on each read, not this instance.
        /// </summary>
        public override ISystemDataTree NewInstance
        {
            get
            {
                return new JobLevelChangeTypeTree();
            }
        }

        public override int Index
        {
            get { return 111; }
        }

        public override String SelectTreeURL
        {
            get
            {
                return string.Empty;
            }
        }

        public override String JavaScriptName
        {
            get
            {
                return "showRedployTypeSelectTree";
            }
        }

        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Acts only on activity-participant fields whose InputMode equals Index; other fields
            // are left untouched.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                HtmlInputControl htmlControl = control as HtmlInputControl;
                if (htmlControl != null)
                {
                    htmlControl.Attributes.Add("item_type", "redployType");
                    htmlControl.Attributes.Add("readonly", "readonly");
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlControl.Value = data.GetString(item);
                    }

                    HtmlInputHidden hidden = new HtmlInputHidden();
                    hidden.ID = control.ID + "_hd_id";
                    // When no stored id exists, the visible text is cleared even if a name was set
                    // above, so the field never shows a name without an id.
                    if (data != null && data.HasInputValueID(item))
                    {
                        hidden.Value = data.GetStringID(item);
                    }
                    else
                    {
                        htmlControl.Value = "";
                    }
                    hidden.Attributes.Add("item_type", "redployType");
                    control.Parent.Controls.Add(hidden);
                }

                if (isAllowEdit)
                {

                    Literal literal = new Literal();
                    // The onclick passes the control's own ID, which the script prefixes with
                    // 'MyForm_' to find the text box and its hidden field.
                    literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + JavaScriptName + "('" + control.ID +
                        "');\" title=\"" + HRResource.GetResource("选择职级变动类型","009004025568") +
                        "\" style=\"cursor:hand\">";
                    control.Parent.Controls.Add(literal);

                    functionBody = string.Format(functionFrame, this.JavaScriptName);
                }
            }
        }

	}
}
