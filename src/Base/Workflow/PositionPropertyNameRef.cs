/*
 * Supplies a form field with the position type name of the primary position held by the owner of
 * the User returned by GetRefRootObject, and writes it into the field's input box. The value is
 * computed once per instance and cached in positionProperty, and NewInstance hands out fresh
 * instances with an empty cache.
 */
using System;
using Kingdee.ERP.HRMS.Form;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 表单字段引用——人事 申请人的职位分类属性
    /// </summary>
    public class PositionPropertyNameRef : DefaultDataRef
    {
        private static readonly int INDEX = 16;

        /// <summary>
        /// Null means not yet computed; an empty string is cached when there is no root object, so
        /// the lookup is not retried.
        /// </summary>
        private string positionProperty;

        public PositionPropertyNameRef()
        {
        }

        public override string Name
        {
            get { return "员工的职位分类属性"; }
        }

        public override string Name_CHT
        {
            get { return "員工的職位分類屬性"; }
        }

        public override string Name_EN
        {
            get { return "Emp. Position Type Name"; }
        }

        public override ISystemDataRef NewInstance
        {
            get { return new PositionPropertyNameRef(); }
        }

        public override object GetRefData(FormItem item, ProcessFormData data)
        {
            if (positionProperty == null)
            {
                object root = GetRefRootObject(item, data);
                if (root != null)
                {
                    positionProperty = ((User)root).Owner.PrimaryPosition.PositionTypeName;
                }
                else
                {
                    positionProperty= "";
                }
            }
            return positionProperty;
        }

        public override string GetRefDataName(FormItem item, ProcessFormData data)
        {
            return (string)GetRefData(item, data);
        }


        public override int Index
        {
            get { return INDEX; }
        }

        /// <summary>
        /// The control must be an HtmlInputControl or the cast throws; the hidden id field is not
        /// written.
        /// </summary>
        protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hiddenId)
        {
            string str = (string)GetRefData(item, data);
            HtmlInputControl input = (HtmlInputControl)htmlControl;
            input.Value = str;
        }
    }
}
