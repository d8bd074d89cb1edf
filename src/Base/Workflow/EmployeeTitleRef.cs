/*
 * Fills a workflow form field with the professional title of the user that the reference resolves
 * to, taken from that person's speciality record. It writes the title's name into the input and
 * its id into a hidden field. GetRefData looks the title up and keeps it in the title field, and
 * GetRefDataName and PutData both read through it. ProcessControl decides, case by case, whether
 * the field shows stored form values or the freshly looked-up title.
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

	#region 系统预定义数据参照（职称）

	/// <summary>
	/// 系统预定义数据参照——员工的职称
	/// </summary>
	public class EmployeeTitleRef : DefaultDataRef
	{
		#region 可选重载的虚函数
		/// <summary>
		/// Cache for GetRefData. Once it holds a title, that title is returned for any later item
		/// and data given to this instance. A null result is not kept, so a missing title is looked
		/// up again on each call.
		/// </summary>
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
		/// <summary>
		/// Expects GetRefData to return a value; both callers in ProcessControl check for null
		/// before calling.
		/// </summary>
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
					// A page in read mode shows what the form already stored, not the current
					// title.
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
						// With no data or no process instance yet, the field starts from the
						// looked-up title. Once an instance exists, stored values take precedence,
						// and they are shown only when an id was stored.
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
