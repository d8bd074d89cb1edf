/*
 * Resolves the department of the employee behind a workflow form reference and writes it into a
 * form field. GetRefData finds the root user through GetRefRootObject, reads the owner's
 * OrganizationalUnit and caches it in orgUnit, so later calls on the same instance reuse it.
 * GetRefDataName reads the unit's name from that cached value. PutData puts the unit ID into the
 * hidden input and the name into the visible input control. NewInstance hands out a fresh object,
 * which starts with an empty cache.
 */
using System;

using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem ;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Common;

using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 员工的部门
    /// </summary>
    public class DepartmentNameRef : DefaultDataRef
    {
        public DepartmentNameRef()
            : base()
        {
        }


        public override string Name
        {
            get
            {
                return "员工的部门";
            }
        }

        public override string Name_CHT
        {
            get
            {
                return "員工的部門";
            }
        }

        public override string Name_EN
        {
            get
            {
                return "Emp. Dept";
            }
        }

        public override ISystemDataRef NewInstance
        {
            get 
            {
                return new DepartmentNameRef();
            }
        }

        /// <summary>
        /// Cached result of GetRefData. While it is null, each call repeats the lookup, and that
        /// includes the case where the earlier lookup found no user.
        /// </summary>
        private OrganizationalUnit orgUnit;


        public override object GetRefData(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data)
        {
            if (this.orgUnit == null)
            {
                object user = this.GetRefRootObject(item, data);

                if (user != null)
                {
                    this.orgUnit = ((User)user).Owner.OrganizationalUnit;
                }
                else
                {
                    this.orgUnit = null;
                }
            }
      
            return this.orgUnit;
        }


        static readonly int INDEX = 3;

        public override string GetRefDataName(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data)
        {
            // Returns null when no unit was resolved, otherwise the unit's name.
            OrganizationalUnit OUnit = (OrganizationalUnit)this.GetRefData(item, data);
            if (OUnit != null)
            {
                return OUnit.Name;
            }
            else
            {
                return null;
            }
        }

        public override int Index
        {
            get { return INDEX; }
        }

        //赋值 
        protected override void PutData(Kingdee.ERP.HRMS.Form.FormItem item, Kingdee.ERP.HRMS.Base.Workflow.ProcessFormData data, Control htmlControl, HtmlInputHidden hiddenId)
        {
            // Goes through GetRefData, so a unit cached by an earlier call is reused. The unit ID
            // goes to the hidden field and the name to the visible input.
            OrganizationalUnit OUnit = (OrganizationalUnit)this.GetRefData(item, data); ;

            hiddenId.Value = OUnit.ID.ToString();
            HtmlInputControl control = htmlControl as HtmlInputControl;
            control.Value = OUnit.Name;
        }
    }

}
