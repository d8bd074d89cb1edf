/*
 * Fills a form field with the server's current date and time, written into the input as text with
 * no hidden id value.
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
			// Reads the clock on each call and caches nothing, so GetRefDataName, which reads the
			// clock again, can return a later time than this.
			return System.DateTime.Now;
		}
		public override String GetRefDataName(FormItem item,ProcessFormData data)
		{
			// Uses the current culture's default date and time format.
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
				// Returns false because the value has no id; PutData accordingly leaves its hidden
				// argument unused.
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


}
