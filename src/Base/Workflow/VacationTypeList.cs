/*
 * Turns a workflow form field into a drop-down of leave type names read through
 * VocationTypeFactory.List, replacing the original control in place; it needs no client script.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

using HRBaseLogin = Kingdee.K3.HR.Common.HRLogin;
using Kingdee.ERP.HRMS.Form;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class VacationTypeList : DefalutSelectTree
    {
        public static string[] VacationType
        {
            get
            {
                // Queries the table on every access and returns the Name column in row order. A
                // DBNull Name makes the string cast throw InvalidCastException.
                DataTable dt = VocationTypeFactory.List();
                string[] strTypes = new string[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strTypes[i] = (string)dt.Rows[i]["Name"];
                }
                return strTypes;
            }
        }

        public override string Name { get { return "在请假类型中选择"; } }

        public override string Name_CHT { get { return "在請假類型中選擇"; } }

        public override string Name_EN { get { return "Select in leave type"; } }

        public override ISystemDataTree NewInstance { get { return new VacationTypeList(); } }

        public override int Index { get { return 6; } }

        public override string SelectTreeURL { get { return string.Empty; } }

        public override string JavaScriptName { get { return string.Empty; } }

        public override string GetJavaScriptBody(params string[] rangeCode) { return string.Empty; }

        /// <summary>
        /// No InputMode or value-source check is made here, so any control passed in is replaced.
        /// </summary>
        public override void ProcessControl(Control control, Form.FormItem item, ProcessFormData data, bool isAllowEdit)
        {
            HtmlSelect sel = new HtmlSelect();
            DataTable dt = VocationTypeFactory.List();
            int i;
            for (i = 0; i < dt.Rows.Count; i++)
            {
                // Each name serves as both text and value, so the stored value is the name itself.
                sel.Items.Add(dt.Rows[i]["Name"].ToString());
            }
            sel.ID = control.ID;
            sel.Disabled = !isAllowEdit;

            #region 修改界面上内容的设置
            if (data != null && data.HasInputValue(item))
            {
                string value = data.GetString(item);
                for (int j = 0; j < sel.Items.Count; j++)
                {
                    // Matching is by exact string, so a stored name missing from the list leaves
                    // the select on its default item.
                    if (sel.Items[j].Value == value)
                    {
                        sel.SelectedIndex = j;
                        break;
                    }
                }
            }
            #endregion
            int index = control.Parent.Controls.IndexOf(control);
            Control parent = control.Parent;
            // The select takes the old control's ID and index, so it keeps its place and its name
            // in the parent.
            parent.Controls.RemoveAt(index);
            parent.Controls.AddAt(index, sel);
        }
    }
}
