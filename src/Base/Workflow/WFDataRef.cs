/*
 * Two form data references that take a value from the employee behind a workflow form field: the
 * entry date, and the full name of the employee's organizational unit. Each asks the base class
 * for the root object, treats it as a User and reads the value through Owner. GetRefDataName turns
 * that value into display text, and PutData writes the text into the field's input control. Index
 * identifies each reference, and NewInstance returns a fresh object.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Base.Workflow.Rule;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 员工的入职日期。
	/// </summary>
	public class EmployeeEntryDateRef : DefaultDataRef
	{
        private static readonly int INDEX = 5;

        /// <summary>
        /// MinValue means "not loaded yet". It stays MinValue while no user is found, so a later
        /// call tries the lookup again.
        /// </summary>
        private DateTime entryDate = DateTime.MinValue;

		public EmployeeEntryDateRef()
		{
		}


        public override string Name
        {
            get { return "员工的入职日期"; }
        }

        public override string Name_CHT
        {
            get { return "員工的入職日期"; }
        }

        public override string Name_EN
        {
            get { return "Emp. job starting date"; }
        }

        /// <summary>
        /// Returns false. The PutData override here writes only the display text and leaves the
        /// hidden field alone.
        /// </summary>
        protected override bool IsNeedHidden
        {
            get { return false; }
        }


        public override ISystemDataRef NewInstance
        {
            get { return new EmployeeEntryDateRef(); }
        }


        public override object GetRefData(FormItem item, ProcessFormData data)
        {
            // After one successful load, the cached date is returned without reading item or data
            // again.
            if (entryDate == DateTime.MinValue)
            {
                User user = (User)GetRefRootObject(item, data);
                if (user != null)
                {
                    entryDate = user.Owner.WorkInfo.EnterDate;
                }
            }
            // Returns null rather than MinValue, so GetRefDataName and other callers can test for
            // a missing date.
            if (entryDate == DateTime.MinValue)
            {
                return null;
            }
            return entryDate;
        }


        public override string GetRefDataName(FormItem item, ProcessFormData data)
        {
            object entryObj = this.GetRefData(item, data);
            if (entryObj != null)
            {
                // Formatted with the current thread culture's short date pattern.
                return ((DateTime)entryObj).ToShortDateString();
            }
            return null;
        }

        public override int Index
        {
            get { return INDEX; }
        }

        /// <summary>
        /// The cast requires an HtmlInputControl; when there is no date, the value is set to null.
        /// </summary>
        protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hidden)
        {
            ((HtmlInputControl)htmlControl).Value =
                this.GetRefDataName(item, data);
        }
    }

    /// <summary>
    /// 获取员工所属组织单元全名称
    /// </summary>
    public class DepartmentFullNameRef : DefaultDataRef
    {
        private static readonly int INDEX = 17;

        public DepartmentFullNameRef()
        {
        }


        public override string Name
        {
            get { return "员工所属组织单元全名称"; }
        }

        public override string Name_CHT
        {
            get { return "員工所屬組織單元全名稱"; }
        }

        public override string Name_EN
        {
            get { return "Emp. Dept Full Name"; }
        }


        public override ISystemDataRef NewInstance
        {
            get { return new DepartmentFullNameRef(); }
        }


        /// <summary>
        /// Nothing is cached here, unlike the entry date, so every call looks the user up again.
        /// The result is null when no user is found, and the user's unit itself may also be null.
        /// </summary>
        public override object GetRefData(FormItem item, ProcessFormData data)
        {
            OrganizationalUnit ou = null;
            object objUser = GetRefRootObject(item, data);
            if (objUser != null)
            {
                ou = ((User)objUser).Owner.OrganizationalUnit;
            }
            return ou;
        }


        public override string GetRefDataName(FormItem item, ProcessFormData data)
        {
            OrganizationalUnit ou = (OrganizationalUnit)this.GetRefData(item, data);
            if (ou != null)
            {
                return ou.FullName;
            }
            return null;
        }

        public override int Index
        {
            get { return INDEX; }
        }

        /// <summary>
        /// hiddenId is never written; only the unit's full name goes into the input control, or
        /// null when there is no unit.
        /// </summary>
        protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hiddenId)
        {
            ((HtmlInputControl)htmlControl).Value =
                this.GetRefDataName(item, data);
        }
    }
}
