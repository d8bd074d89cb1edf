/*
 * Renders a form field as a read-only picker for a resignation type, but only for fields whose
 * value source is an activity participant and whose InputMode equals Index (8). ProcessControl
 * marks the input read-only and fills it and a hidden id field from the form data. When editing is
 * allowed, it also adds a lookup image whose click calls the client function built from
 * functionFrame. That script writes the chosen name into the visible field and the chosen id into
 * the field whose name ends in _hd_id. The hidden control gets the same suffix, so both values are
 * posted back together.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade.BasicRelation;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Web.Utils;
using Kingdee.ERP.HRMS.Base.Workflow.Enactment;
using Kingdee.ERP.HRMS.BaseTreeEntity;
using Kingdee.ERP.HRMS.BusinessFacade.BasicInformationManageSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 辞职类型辅助选择控件
	/// </summary>
	public  class DimissionTypeList:DefalutSelectTree
	{
	
		public DimissionTypeList()
		{

			#region 客户端脚本
			// Each brace is written four times because string.Format in ProcessControl halves
			// them, so the formatted body still holds doubled braces; {0} becomes JavaScriptName.
			// A pick whose id is 'cancel' leaves both fields unchanged.
			functionFrame=
				"		\r\n"+
				"		function {0}(itemName)\r\n"+
				"		{{{{\r\n"+
				"			var rtvalue = GeneralSearch('Wf_biz_DemissionType','false',10,'KD01','','name');\r\n"+
				"			\r\n" +
				"			if(rtvalue != null)\r\n"+
				"			{{{{\r\n"+
				"					var result = '';\r\n"+
				"					if(rtvalue.id != 'cancel')\r\n"+
				"					{{{{\r\n"+
				"						document.forms[0].elements['MyForm_'+itemName].value = rtvalue.name;	\r\n"+
				"						document.forms[0].elements['MyForm_'+itemName+'_hd_id'].value = rtvalue.id;	\r\n"+
				"					}}}}\r\n"+
				"				}}}}\r\n"+
				"		}}}}\r\n";
			#endregion

		}
		#region 必须实现的抽象基类


		public override string Name
		{
			get
			{ 				
				return "在辞职类型中选择";
			}
		}

		public override string Name_CHT
		{
			get
			{ 				
				return "在辭職類型中選擇";
			}
		}

		public override string Name_EN
		{
			get
			{ 				
				return "Select in resignation type"; 
			}
		}
		public override ISystemDataTree NewInstance
		{
			get
			{
				return new DimissionTypeList();
				
			}
		}
		
		public override int Index 
		{
			get
			{ 				
				return 8;
			} 
		}
		
		/// <summary>
		/// 选择树页面的URL。
		/// </summary>
		public override string SelectTreeURL 
		{ 			
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// 客户端选择函数的名称
		/// </summary>
		public override string JavaScriptName
		{
			get
			{
				return "showDimissionTypeSelectTree";
			}
		}

		/// <summary>
		/// 处理界面的设计上的相关操作
		/// </summary>
		/// <param name="control"></param>
		/// <param name="item"></param>
		/// <param name="data"></param>
		/// <param name="isAllowEdit"></param>
		public override void ProcessControl(Control control, FormItem item, ProcessFormData data,bool isAllowEdit)
		{
			if(item.ValueSource.IsActivityParticipant()&& item.InputMode == Index)
			{
				HtmlInputControl htmlControl = control as HtmlInputControl;
				if(htmlControl != null)
				{
					// 设置readOnly
					htmlControl.Attributes.Add("item_type", "dimissionType");//控制readonly的属性
					htmlControl.Attributes.Add("readonly","readonly");//只读属性
					// 设置值
					if(data != null && data.HasInputValue(item))
					{
						htmlControl.Value = data.GetString(item);
					}
					// 存放治真实数据的值
					HtmlInputHidden hidden = new HtmlInputHidden();
					hidden.ID = control.ID + "_hd_id";
					if(data != null && data.HasInputValueID(item))
					{
						hidden.Value = data.GetStringID(item);
					}
					else
					{
						// A stored name without a stored id is cleared, so the visible text never
						// shows a value that the hidden field cannot back.
						htmlControl.Value="";
					}
					hidden.Attributes.Add("item_type", "dimissionType");
					// Controls.Add appends, so the hidden field, and then the lookup image, come
					// after the input in its parent.
					control.Parent.Controls.Add(hidden);
				}

				// 必须把帮助按钮生成出来
				if (isAllowEdit)
				{
					Literal help = new Literal();
					help.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择辞职类型", "009004025565") + "\" style=\"cursor:hand\">";
					control.Parent.Controls.Add(help);
					// functionBody is set only when the lookup image is rendered, so a form that
					// does not allow editing gets no script.
					functionBody = string.Format(functionFrame,JavaScriptName);
				}
			}
		}
		#endregion
	}

}
