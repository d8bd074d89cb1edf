/*
 * Supplies the form input type that shows a position-category property in a workflow form. It
 * reports its display names in three languages and the type number 109. It gives an empty
 * selection page and an empty callback, so it offers no popup tree. ProcessControl only handles
 * form items whose input mode is 109 and whose value source is an activity participant. It tags
 * the HTML input, makes it read-only, and fills it from the saved form data.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Web.UI.HtmlControls;


using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.ERPSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Base.Workflow.Definition;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 职位分类属性系统数据源控制类
    /// </summary>
    public class SystemPositionPropertyTree : DefalutSelectTree
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SystemPositionPropertyTree(): base()
        {
              
        }

        /// <summary>
        /// 控件名称
        /// </summary>
        public override string Name
        {
            get 
            {
                return "显示职位分类属性";
            }
        }
        /// <summary>
        /// 获取控件繁体名称
        /// </summary>
        public override string Name_CHT
        {
            get
            {
                return "顯示職位分類屬性";
            }
        }

        /// <summary>
        /// 获取控件英文名称。
        /// </summary>
        public override string Name_EN
        {
            get
            {
                return "Display position type property";
            }
        }
        /// <summary>
        /// 创建控件事例
        /// </summary>
        public override ISystemDataTree NewInstance
        {
            // Each call returns a new tree control object.
            get { return new SystemPositionPropertyTree(); }
        }

        /// <summary>
        /// 控件标识符
        /// </summary>
        public override int Index
        {
            // Type number that ProcessControl compares with a form item's InputMode to decide
            // whether this class owns the item.
            get { return 109; }
        }
        #region 构造真正的弹出树形菜单
        /// <summary>
        /// 树形选择控件页面地址
        /// </summary>
        public override string SelectTreeURL
        {
            get
            {
                // An empty address means no popup selection page is opened for this input type.
                return "";
            }
        }

        /// <summary>
        /// 选中值后的回调javascript函数名称
        /// </summary>
        public override string JavaScriptName
        {
            get { return ""; }
        }
        #endregion
        /// <summary>
        /// 为页面添加控件时，指定控件的其它相关信息(覆盖)类型
        /// </summary>
        /// <param name="control"></param>
        /// <param name="item"></param>
        public override void ProcessControl(System.Web.UI.Control control, Form.FormItem item, 
            ProcessFormData data, bool isAllowEdit)
        {
            // Both conditions must hold; any other form item passes through unchanged.
            if (item.ValueSource.IsActivityParticipant() && item.InputMode == this.Index)
            {
                // Controls that are not HTML input controls are left untouched, because the cast
                // yields null.
                HtmlInputControl input = control as HtmlInputControl;
                if (input != null)
                {
                    // The item_type attribute labels the input's kind in the rendered HTML. The
                    // readonly attribute lets the user see the value but not type into it.
                    input.Attributes.Add("item_type", "positiontypeproperty");
                    input.Attributes.Add("readonly", "readonly");
                    // The stored value is copied in only when form data exists and holds a value
                    // for this item; otherwise the input keeps whatever value it already had.
                    if (data != null && data.HasInputValue(item))
                    {
                        input.Value = data.GetString(item);
                    }
                }
            }
        }
    }
}
