/*
 * Replaces a form field's control with a drop-down that chooses which side of a secondment the
 * organization unit is on: the unit seconded out of or the unit seconded into. ProcessControl
 * builds an HtmlSelect with two localized options and selects the stored value when present. It
 * then puts the list into the parent at the original control's position, with the same ID. The
 * URL, JavaScript name and script body are empty, so no picker script is emitted.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.K3.HR.Common;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Base.Workflow;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 借调调入调出组织类型
    /// </summary>
    public class TransferUnitType : DefalutSelectTree
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TransferUnitType()
        {
          
        }
        #region 重载方法
        /// <summary>
        /// 功能名称
        /// </summary>
        public override string Name
        {
            get { return "在借调后所属组织单元中选择"; }
        }

        /// <summary>
        /// 功能繁体名称
        /// </summary>
        public override string Name_CHT
        {
            get { return "在借調後所屬組織單元中選擇"; }
        }

        /// <summary>
        /// 功能英文名称
        /// </summary>
        public override string Name_EN
        {
            get { return "Select in Transfer afert Org. Unit"; }
        }

        /// <summary>
        /// 全新的对象
        /// </summary>
        public override ISystemDataTree NewInstance
        {
            get { return new TransferUnitType();}
        }

        /// <summary>
        /// 主键
        /// </summary>
        public override int Index
        {
            get { return 107; }
        }

        /// <summary>
        /// 选择URL
        /// </summary>
        public override string SelectTreeURL
        {
            get { return string.Empty; }
        }

        /// <summary>
        ///  JavaScript函数
        /// </summary>
        public override string JavaScriptName
        {
            get { return string.Empty; }
        }

        /// <summary>
        ///  设定框架中函数的内容
        /// </summary>
        public override string GetJavaScriptBody(params string[] rangeCode)
        {
            return string.Empty;
        }

        /// <summary>
        /// 处理控件
        /// </summary>
        /// <param name="control"></param>
        /// <param name="item"></param>
        /// <param name="data"></param>
        /// <param name="isAllowEdit"></param>
        public override void ProcessControl(System.Web.UI.Control control, Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            // The option values are "0" for the unit transferred out of and "1" for the unit
            // transferred into, listed in that order.
            HtmlSelect ddl = new HtmlSelect();
            ListItem li = new ListItem(HRResource.GetResource("借调调出组织单元", "009004025590"), "0");
            ddl.Items.Add(li);
            li = new ListItem(HRResource.GetResource("借调调入组织单元", "009004025589"), "1");
            ddl.Items.Add(li);
            ddl.ID = control.ID;
            // When editing is not allowed, the list stays visible but disabled.
            ddl.Disabled = !isAllowEdit;
            // If no stored value matches, no option is marked selected. A single-select list then
            // shows its first entry, the transferred-out-of unit with value "0".
            if (data != null && data.HasInputValue(item))
            {
                string value = data.GetString(item);
                for (int i = 0; i < ddl.Items.Count; i++)
                {
                    if (ddl.Items[i].Value == value)
                    {
                        // The loop stops at the first match; the two values differ, so at most one
                        // option can match.
                        ddl.SelectedIndex = i;
                        break;
                    }

                }
            }
            // Removing the control at the found index and inserting the list there keeps sibling
            // order unchanged. The original control must already belong to a parent.
            int index = control.Parent.Controls.IndexOf(control);
            Control parent = control.Parent;
            parent.Controls.RemoveAt(index);
            parent.Controls.AddAt(index, ddl);//在指定位置插入控件自身

        }
        #endregion
    }
}
