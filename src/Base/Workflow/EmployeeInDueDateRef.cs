/*
 * Supplies the probation-end (转正) date of the employee who owns the workflow's root user as a form
 * reference value. GetRefData loads the date once from the root user's owner's work info and keeps
 * it in an instance field. GetRefDataName formats that date as a short date string, and PutData
 * writes the text into the HTML input. NewInstance hands out a fresh object, so each instance
 * keeps its own cached date.
 */
using System;

using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using  Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.Erp.Base.Workflow;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
   /// <summary>
    /// 员工的转正日期
    /// </summary>
   public class EmployeeInDueDateRef : DefaultDataRef
   {
      	/// <summary>
      	/// DateTime.MinValue serves as both "not yet loaded" and "no date". A looked-up date equal
      	/// to MinValue is never kept, so the lookup runs again on every call.
      	/// </summary>
      	DateTime entryDate = DateTime.MinValue;//入职日期 

       /// <summary>
       /// Returned by Index; no other member reads it.
       /// </summary>
       private static readonly int INDEX = 7;

       /// <summary>
       /// 构造函数
       /// </summary>
       public EmployeeInDueDateRef()
       {

       }
           #region 重载方法、属性
       /// <summary>
        /// 功能名称
        /// </summary>
        public override string Name
        {
            get { return "员工的转正日期"; }
        }

        /// <summary>
        /// 功能繁体名称
        /// </summary>
        public override string Name_CHT
        {
            get { return "員工的轉正日期"; }
        }

        /// <summary>
        /// 功能英文名称
        /// </summary>
        public override string Name_EN
        {
            get { return "Emp. formalizing date"; }
        }
        /// <summary>
        /// 需要隐含域
        /// </summary>
        protected override bool IsNeedHidden
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// 全新对象
        /// </summary>
        public override ISystemDataRef NewInstance
        {
            get { return new EmployeeInDueDateRef(); }
        }

        /// <summary>
        /// 获取对象值
        /// </summary>
        /// <param name="item"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override object GetRefData(FormItem item, Kingdee.ERP.HRMS.Base.Workflow.ProcessFormData data)
        {
            // Only a call that finds the field still at MinValue goes to the root object. Later
            // calls reuse the stored date even if item or data differ.
            if (entryDate == DateTime.MinValue)
            {
                User user = (User)GetRefRootObject(item, data);
                if (user != null)
                {
                    entryDate = user.Owner.WorkInfo.InDueDate;
                }
            }
            // Returns null rather than MinValue, so callers such as GetRefDataName can detect a
            // missing date with a null test.
            if (entryDate == DateTime.MinValue)
            {
                return null;
            }
            return entryDate;
        }

        /// <summary>
        /// 获取对象名称
        /// </summary>
        /// <param name="item"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override string GetRefDataName(FormItem item, Kingdee.ERP.HRMS.Base.Workflow.ProcessFormData data)
        {
            object date = GetRefData(item, data);
            if (date != null)
            {
                // The text follows the current culture's short date pattern.
                return ((DateTime)date).ToShortDateString();
            }
            return null;
        }

        /// <summary>
        /// BillDataRef序号
        /// </summary>
        public override int Index
        {
            get { return INDEX; }
        }

        /// <summary>
        /// 将值放置到控件中
        /// </summary>
        /// <param name="item"></param>
        /// <param name="data"></param>
        /// <param name="htmlControl"></param>
        /// <param name="hidden"></param>
        protected override void PutData(FormItem item, ProcessFormData data, System.Web.UI.Control htmlControl, System.Web.UI.HtmlControls.HtmlInputHidden hidden)
        {
            ((HtmlInputControl)htmlControl).Value = GetRefDataName(item, data);
        }
        #endregion
    }
}
