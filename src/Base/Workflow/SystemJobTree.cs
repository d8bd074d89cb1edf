/*
 * Adds a job-grade picker to a workflow form field whose input mode is 4. ProcessControl makes the
 * input read-only, tags it with item_type joblevel and fills it from the submitted data or from a
 * form snapshot held in session. When editing is allowed, it also adds a hidden ID field, a lookup
 * icon and the generated script. The script finds the form's position or employee field by its
 * item_type, resolves a position ID, opens the grade dialog for that position and writes the
 * chosen name and uniqueId back.
 */
using System.Text;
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
using System;
using Kingdee.ERP.HRMS.HRManager.PersonnelFiles.Form;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 职级体系 树选择器
	/// </summary>
	public class SystemJobTree : DefalutSelectTree
	{

		public SystemJobTree()
		{

			// Placeholders are the function name, the dialog page and the dialog title. The
			// CustomRootItemData {{0}} sequence becomes a literal {0} after formatting, and the
			// alert texts are resolved once, when the instance is built. A position field on the
			// form takes precedence: once one is found, isCheckPosition stays true for the page,
			// and an empty position stops the dialog. Otherwise the employee field's value is
			// posted to ClientGetData.aspx to obtain the position ID, and a missing employee also
			// stops the dialog.
			functionFrame = @"
				var isCheckPosition=false;//是否需要检查position
				function getEmpItem()
				{{{{
					var result = '';
					var elements = document.forms[0].elements;
					for( i=0;i< elements.length;i++)
					{{{{
						if(elements.item(i).item_type=='employee')
						{{{{
							//alert(elements.item(i).value);
							result = elements.item(i).value;
							break;
						}}}}
					}}}}	
					return result;
				}}}}

				function getPostionItem()
				{{{{
					var result = '';
					var elements = document.forms[0].elements;
					for( i=0;i< elements.length;i++)
					{{{{
						if(elements.item(i).item_type=='position')
						{{{{
							isCheckPosition=true;
							//alert(elements.item(i));
							result = elements.item(i).value;
							//result = document.forms[0].elements[elements.item(i).id+'_hd_id'].value;
							break;
						}}}}
					}}}}	
					return result;
				}}}}

				function {0}(itemName)
				{{{{
					var rtnValue, url, title, feature;

					url = '{1}?CustomRootItemData={{0}}&positionId=';
					positionId = getPostionItem();
					
					if(isCheckPosition)
					{{{{
						if(positionId=='')
						{{{{
							alert('" + HRResource.GetResource("请先选择职位信息", "009004025580") + @"');
							return;
						}}}}
					}}}}
					else 
					{{{{
						//post到后台,取得positionId
						var empId = getEmpItem();
						if(empId.length<1)
						{{{{
							alert('" + HRResource.GetResource("请先选择职员", "009004025581") + @"');
							return;
						}}}}
						var posturl = encodeURI('../workflow/ClientGetData.aspx?source=getpositionid&emid=' + empId);
						positionId = PostDataText(posturl,'');				
					}}}}

					url = url + positionId;
					//alert(url);
					feature = 'dialogWidth:300px;dialogHeight:385px;center:yes;help:no;resizable:yes;status:no;scroll:no';
					title = '{2}';

					rtnValue = showDialogBox(dialogboxUrl, url, title, feature);
							
					if(rtnValue != null)
					{{{{	
						document.forms[0].elements['MyForm_'+itemName].value=rtnValue.name;//显示的名称
						document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value=rtnValue.uniqueId; //实际存放的id		
					}}}}			
				}}}}
		";
		}

		public override string Name
		{
			get
			{
				return	"在职级体系中选择";
			}
		}

        public override string Name_CHT
        {
            get
            {
                return "在職級體系中選擇";
            }
        }

        public override string Name_EN
        {
            get
            {
                return "Select in Job Grade system";
            }
        }

		public override ISystemDataTree NewInstance
		{
			get
			{
				return new SystemJobTree();
			}
		}

		public override int Index
		{
			get
			{
				return 4;
			}
		}

		public override string SelectTreeURL
		{
			get
			{
				return "OrganizationalManage/SelectGradeLevel.aspx";
			}
		}

		public override string JavaScriptName
		{
			get
			{
				return "showJobLevelselecttree";
			}
		}

		public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
		{
			if(item.ValueSource.IsActivityParticipant())
			{
				if(item.InputMode == this.Index)
				{
					HtmlInputControl htmlCtrl = control as HtmlInputControl;
					if(htmlCtrl != null)
					{

                        // The joblevel tag lets client script recognise this field by its
                        // item_type attribute, the same way this script finds the employee and
                        // position fields.
                        htmlCtrl.Attributes.Add("item_type", "joblevel");
						htmlCtrl.Attributes.Add("readonly", "readonly");
						// When the submitted data has no value, the snapshot stored in session
						// under workflow.refreshbill.value supplies it instead.
						if (data != null && data.HasInputValue(item))
						{
							htmlCtrl.Value = data.GetString(item);
						}
						else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
						{
							htmlCtrl.Value = ((ProcessFormData) HttpContext.Current.Session["workflow.refreshbill.value"]).GetString(item);
						}
					}

					if(isAllowEdit)
					{
						// Unlike the visible input, the hidden ID field is created only when
						// editing is allowed.
						HtmlInputHidden hiddenCtrl = new HtmlInputHidden();
						hiddenCtrl.ID = control.ID + "_hd_id";

						if(data != null && data.HasInputValueID(item))
						{
							hiddenCtrl.Value = data.GetStringID(item);
						}
						else if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
						{
							hiddenCtrl.Value = ((ProcessFormData) HttpContext.Current.Session["workflow.refreshbill.value"]).GetStringID(item);
							// The restored ID is also kept in session as WorkflowEmployeeID; this
							// happens only on the session-snapshot path, not when the ID comes
							// from the submitted data.
							HttpContext.Current.Session["WorkflowEmployeeID"] = hiddenCtrl.Value;
						}
						else
						{
							htmlCtrl.Value = "";
						}

						hiddenCtrl.Attributes.Add("item_type", "joblevel");
						
						control.Parent.Controls.Add(hiddenCtrl);
						
						
						Literal literal = new Literal();
						literal.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\""
							+ JavaScriptName + "('" + control.ID + "');\" title=\""
							+ HRResource.GetResource("选择职级名称", "009004025579")
							+"\" style=\"cursor:hand\">";
						control.Parent.Controls.Add(literal);


						// The dialog title follows the current culture. For example, a culture
						// name of EN lowers to en and picks Name_EN, zh-CHT picks Name_CHT, and
						// any other culture keeps the simplified-Chinese Name.
						string rootName = Name;
            string cul = HRResource.GetCultureInfo().Name.ToLower();
            if (cul == "en")
            {
                rootName = Name_EN;
            }
            else if (cul == "zh-cht")
            {
                rootName = Name_CHT;
            }
            functionBody = String.Format(functionFrame,
							JavaScriptName,
							SelectTreeURL,
							rootName
							);
					}
				}
			}
		}

	}
}
