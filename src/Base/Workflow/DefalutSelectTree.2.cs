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
						htmlControl.Value="";
					}
					hidden.Attributes.Add("item_type", "dimissionType");
					control.Parent.Controls.Add(hidden);
				}

				// 必须把帮助按钮生成出来
				if (isAllowEdit)
				{
					Literal help = new Literal();
					help.Text = "<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"" + JavaScriptName + "('" + control.ID + "');\" title=\"" + HRResource.GetResource("选择辞职类型", "009004025565") + "\" style=\"cursor:hand\">";
					control.Parent.Controls.Add(help);
					functionBody = string.Format(functionFrame,JavaScriptName);
				}
			}
		}
		#endregion
	}


	
	#region 系统预定义数据参照（得到系统当前时间）

	/// <summary>
	/// 系统预定义数据参照——得到系统当前时间
	/// </summary>
	public class SystemDateRef : DefaultDataRef
	{
		#region 可选重载的虚函数
		/// <summary>
		/// 获取比较的时候使用的数据
		/// </summary>
		/// <param name="item"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public override object GetRefData(FormItem item,ProcessFormData data)
		{
			return System.DateTime.Now;
		}
		public override String GetRefDataName(FormItem item,ProcessFormData data)
		{
			return System.DateTime.Now.ToString();
		}
		#endregion

		#region 必须重载的抽象函数
		public SystemDateRef()
		{
		}
		public override string Name
		{
			get
			{
				return  "系统当前时间";
			}
		}
		public override string Name_CHT
		{
			get
			{
				return  "系統當前時間";
			}
		}
		public override string Name_EN
		{
			get
			{
				return  "System current time";
			}
		}
		private static readonly int INDEX = 6;
		public override int Index
		{
			get
			{
				return INDEX;
			}
		}
		protected override bool IsNeedHidden
		{
			get
			{
				return false;
			}
		}
		protected override void PutData(FormItem item,ProcessFormData data,Control htmlControl,HtmlInputHidden hidden)
		{
			(htmlControl as HtmlInputControl).Value = GetRefDataName(item,data);
		}

		public override ISystemDataRef NewInstance
		{
			get
			{
				return new SystemDateRef();
			}
		}
		#endregion
	}


	#endregion



	#region 系统预定义数据参照（职称）

	/// <summary>
	/// 系统预定义数据参照——员工的职称
	/// </summary>
	public class EmployeeTitleRef : DefaultDataRef
	{
		#region 可选重载的虚函数
		private Speciality title;
		/// <summary>
		/// 获取比较的时候使用的数据
		/// </summary>
		/// <param name="item"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public override object GetRefData(FormItem item, ProcessFormData data)
		{
			if(title == null)
			{
				object refRootObject = GetRefRootObject(item,data);
				if(refRootObject != null)
				{
					Speciality.EmployeeSpeciality speciality = Speciality.GetEmployeeSpeciality((refRootObject as User).Owner);
					if(speciality != null)
					{
						title = speciality.Title;
					}
					else
					{
						title = null;
					}
				}
			}
			return title;
		}
		public override string GetRefDataName(FormItem item, ProcessFormData data)
		{
			Speciality speciality = (Speciality)GetRefData(item,data);
			if(speciality != null)
			{
				return speciality.Name;
			}
			return null;
		}
		#endregion

		#region 必须重载的抽象函数
		public EmployeeTitleRef()
		{
		}
		public override string Name
		{
			get
			{
				return  "员工的职称";
			}
		}
		public override string Name_CHT
		{
			get
			{
				return  "員工的職稱";
			}
		}
		public override string Name_EN
		{
			get
			{
				return  "Emp. prof title";
			}
		}
		private static readonly int INDEX = 10;
		public override int Index
		{
			get
			{
				return INDEX;
			}
		}
		protected override void PutData(FormItem item,ProcessFormData data,Control htmlControl,HtmlInputHidden hiddenId)
		{
			Speciality speciality = (Speciality)GetRefData(item,data);
			hiddenId.Value = speciality.ID.ToString();
			(htmlControl as HtmlInputControl).Value = speciality.Name;
		}


		/// <summary>
		/// 取得直连引用数据，对于指向外部数据的字段而言，应该上如果引用的时直连外部的人
		/// 那么可以直接得到其值，应该用于设置其初值
		/// </summary>
		/// <param name="control"></param>
		/// <param name="item"></param>
		/// <param name="data"></param>
		/// <param name="readOnly"></param>
		public override void ProcessControl(Control control,FormItem item,ProcessFormData data,bool readOnly)
		{
			if(item.ValueSource.IsSystemRef())
			{
				HtmlInputControl htmlControl = control as HtmlInputControl;
				if(htmlControl != null)
				{
					if (readOnly)
						htmlControl.Attributes.Add("readonly","readonly");
					HtmlInputHidden hidden = new HtmlInputHidden();
					hidden.ID = control.ID + "_hd_id";
					if(GetQueryString(control,"Mode")!=null&&GetQueryString(control,"Mode")=="read")
					{					
						htmlControl.Value = data.GetString(item);
						hidden.Value = data.GetStringID(item);
					}
					else if(item.SystemRefObject != Guid.Empty)
					{
						if(GetRefData(item,data) != null)
						{
							PutData(item,data,htmlControl,hidden);
						}
					}
					else
					{
						if(data == null || data.ProcessInstance == null)
						{	
							if(GetRefData(item,data) != null)
							{
								PutData(item,data,htmlControl,hidden);
							}
						}
						else if(data != null && data.HasInputValueID(item))
						{
							htmlControl.Value = data.GetString(item);
							hidden.Value = data.GetStringID(item);
						}
					}
					control.Parent.Controls.Add(hidden);
				}
			}				
		}


		public override ISystemDataRef NewInstance
		{
			get
			{
				return new EmployeeTitleRef();
			}
		}
		#endregion
	}


	#endregion
}
