/*
 * Supplies a form input mode that shows an activity participant's organizational-unit full name,
 * after a transfer, as a read-only field. Name, Name_CHT and Name_EN give its display names in
 * three languages, NewInstance yields a fresh copy, and Index is the code that form items store in
 * InputMode. ProcessControl marks matching input controls and fills them from the submitted form
 * data.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Base.Workflow;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 显示员工异动后的所属组织单元全名称的辅助器
    /// </summary>
    public class DepartmentFullNameTree : DefalutSelectTree
    {
        /// <summary>
        /// 创建一个部门全称处理类
        /// </summary>
        public DepartmentFullNameTree()
        {
        }

        /// <summary>
        ///  输入模式的显示名称
        /// </summary>
        public override string Name
        {
            get
            {
                return "显示异动后的所属组织单元全名称";
            }
        }

        /// <summary>
        /// 输入模式繁体的显示名称
        /// </summary>
        public override string Name_CHT
        {
            get
            {
                return "顯示異動後的所屬組織單元全名稱";
            }
        }
        /// <summary>
        /// 输入模式英文的显示名称
        /// </summary>
        public override string Name_EN
        {
            get
            {
                return "Display department full name";
            }
        }

        /// <summary>
        /// 输入模式的类
        /// </summary>
        public override Kingdee.ERP.HRMS.Base.Workflow.ISystemDataTree NewInstance
        {
            get { return new DepartmentFullNameTree(); }
        }
        /// <summary>
        /// 该输入模式的编码
        /// </summary>
        public override int Index
        {
            // ProcessControl acts only on items whose InputMode equals this value, so changing it
            // detaches this mode from items already set up with 110.
            get { return 110; }
        }




        #region 表单中的作为带出数据的解决方法

        /// <summary>
        /// 链接到部门全称的URL
        /// </summary>
        public override string  SelectTreeURL
        {
 	        // The URL and the script name are both empty, so this mode supplies no selection page
 	        // or script function of its own.
 	        get { return "";}
        }

        /// <summary>
        /// 提供给脚本文件的方法名
        /// </summary>
        public override string JavaScriptName
        {
            get { return ""; }
        }

        /// <summary>
        /// 在表单中处理控件,以实现重载后不同的功能
        /// </summary>
        public override void ProcessControl(System.Web.UI.Control control, FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // Both conditions must hold: the value must come from an activity participant and the
            // item must use this input mode.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                HtmlInputControl htmlControl = control as HtmlInputControl;
                // Controls that are not an HtmlInputControl are left unchanged.
                if (htmlControl != null)
                {
                    htmlControl.Attributes.Add("item_type", "unitfullname");
                    htmlControl.Attributes.Add("readonly", "readonly");
                    // The value is set only when the form data has an entry for this item;
                    // otherwise the control keeps what it already holds.
                    if (data != null && data.HasInputValue(item))
                    {
                        htmlControl.Value = data.GetString(item);
                    }
                }
            }
        }
        #endregion
    }

}
