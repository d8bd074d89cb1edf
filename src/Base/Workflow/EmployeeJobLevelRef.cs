/*
 * Supplies an employee's job level as reference data for a workflow form. The root object for the
 * item is treated as a User, and its Owner's work info gives the JobLevel, which is then cached on
 * the instance. The name lookup and PutData both go through GetRefData, so they share that cache.
 */
using System;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Web.Utils;
using Kingdee.ERP.HRMS.Controls;
using System.Web;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 员工的职级
    /// </summary>
    public class EmployeeJobLevelRef : DefaultDataRef
    {
        private static readonly int INDEX = 9;

        /// <summary>
        /// Filled by the first GetRefData call and reused afterwards whatever item and data are
        /// passed. A null result is not kept, so a later call looks again.
        /// </summary>
        private JobLevel jobLevel;

        public EmployeeJobLevelRef()
        { }
        public override string Name
        {
            get { return "员工的职级"; }
        }

        public override string Name_CHT
        {
            get { return "員工的職級"; }
        }
        public override string Name_EN
        {
            get { return "Emp. prof level"; }
        }
        public override ISystemDataRef NewInstance
        {
            get { return new EmployeeJobLevelRef(); }
        }

        public override object GetRefData(FormItem item, ProcessFormData data)
        {
            if (jobLevel == null)
            {
                object obj = GetRefRootObject(item, data);
                if (obj != null)
                {
                    // The direct cast throws InvalidCastException if the root object is not a
                    // User.
                    jobLevel = ((User)obj).Owner.WorkInfo.JobLevel;
                }
                else
                {
                    jobLevel = null;
                }
            }
            return jobLevel;
        }
        public override string GetRefDataName(FormItem item, ProcessFormData data)
        {
            JobLevel jl = (JobLevel)GetRefData(item, data);
            if (jl != null) return jl.Name;
            return null;
        }
        public override int Index
        {
            get { return INDEX; }
        }
        protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hidden)
        {
            JobLevel jl = (JobLevel)GetRefData(item, data);
            // With no job level, both the hidden field and the visible control are left as they
            // were.
            if (jl != null)
            {
                hidden.Value = jl.ID.ToString();
                ((HtmlInputControl)htmlControl).Value = jl.Name;
            }
        }
    }
}
