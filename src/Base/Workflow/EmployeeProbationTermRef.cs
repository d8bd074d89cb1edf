/*
 * Supplies the probation term of the employee behind a workflow form reference, as text, and fills
 * a form input with it. GetRefData resolves the root user through GetRefRootObject, turns the
 * owner's WorkInfo.ProbationTerm into a string and caches it in entryDate on this instance.
 * GetRefDataName and PutData both read through GetRefData. IsNeedHidden returns false, and PutData
 * writes only the visible control, leaving the hidden input untouched.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Data.SqlClient;
using System.EnterpriseServices;

using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.DataServices;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.WebUI;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 员工的试用期
    /// </summary>
    public class EmployeeProbationTermRef : DefaultDataRef
    {
        public EmployeeProbationTermRef()
            : base()
        {
        }


        public override string Name
        {
            get
            {
                return "员工的试用期";
            }
        }

        public override string Name_CHT
        {
            get
            {
                return "員工的試用期";
            }
        }

        public override string Name_EN
        {
            get
            {
                return "Emp. Probation Period";
            }
        }

        //由流程数据中获取信息，无需隐藏
        protected override bool IsNeedHidden
        {
            get
            {
                return false;
            }
        }

        public override ISystemDataRef NewInstance
        {
            get 
            {
                return new EmployeeProbationTermRef();
            }
        }

        /// <summary>
        /// Holds the ProbationTerm text once it is found. It stays null when no user was resolved,
        /// so the next call tries the lookup again.
        /// </summary>
        private string entryDate;


        public override object GetRefData(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data)
        {
            if (entryDate == null)
            {
                object user = this.GetRefRootObject(item, data);

                if (user != null)
                {
                    entryDate = ((User)user ).Owner .WorkInfo.ProbationTerm.ToString();
                }
                else
                {
                    // With no user, null is returned without caching anything, unlike a found
                    // value, which is kept for later calls.
                    return null;
                }
            }
            
      
            return entryDate;
        }


        static readonly int INDEX = 8;

        public override string GetRefDataName(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data)
        {
            if (this.GetRefData(item, data) == null)
            {
                return null;
            }

            // This second GetRefData call returns the value cached by the null check just above.
            return this.GetRefData(item, data).ToString();
        }

        public override int Index
        {
            get { return INDEX; }
        }

        //赋值 
        protected override void PutData(Kingdee.ERP.HRMS.Form.FormItem item, Kingdee.ERP.HRMS.Base.Workflow.ProcessFormData data, System.Web.UI.Control htmlControl, HtmlInputHidden hidden)
        {
            HtmlInputControl control = htmlControl as HtmlInputControl;
            // The text comes from GetRefDataName, so a missing user leaves the control value null.
            control.Value = this.GetRefDataName(item, data);
        }
    }

}
