/*
 * Supplies a form data-reference item that looks up an employee's contract end date and shows it
 * as a short date string. GetRefData resolves the User behind the form item, queries that owner's
 * contracts and caches the date it finds in the instance field entryDate. GetRefDataName formats
 * that value, and PutData writes the text into the form control. Because the cache lives on the
 * instance, NewInstance returns a fresh object so that each use starts with no cached date.
 */
using System;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;

using System.Data;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 员工合同到期日获取
    /// </summary>
    public class EmployeeContractDeadLine : DefaultDataRef
    {
        /// <summary>
        /// 创建一个员工合同到期日类
        /// </summary>
        public EmployeeContractDeadLine()
        {
        }
        /// <summary>
        /// 取值项显示的名称
        /// </summary>
        public override string Name
        {
            get
            {
                return "合同到期日";
            }
        }
        /// <summary>
        /// 取值项显示的繁体名称
        /// </summary>
        public override string Name_CHT
        {
            get
            {
                return "合同到期日";
            }
        }
        /// <summary>
        /// 取值项显示的英文名称
        /// </summary>
        public override string Name_EN
        {
            get
            {
                return "Contract Expiry";
            }
        }
        /// <summary>
        /// 取值项不需要隐藏
        /// </summary>
        protected override bool IsNeedHidden
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// 创建取值项对象
        /// </summary>
        public override ISystemDataRef NewInstance
        {
            get
            {
                return new EmployeeContractDeadLine();
            }
        }
        /// <summary>
        /// 取值项的索引
        /// </summary>
        public override int Index
        {
            get
            {
                return INDEX;
            }
        }

        /// <summary>
        /// 获取员工的合同到期日
        /// </summary>
        /// <param name="emId">员工编码</param>
        /// <returns>员工合同到期日</returns>
        private DateTime GetContractEndDate(Guid emId)
        {
            DataTable rltTable;
            // Ordering by beginDate descending makes Rows[0] the contract with the latest begin
            // date.
            string strCmd = "SELECT *\tFROM HM_EM_Contracts Where EM_ID = ? order by beginDate desc";

            DataRow[] drs;
            new DbInfo ().RunSelectCommand(strCmd, out rltTable, DbUtils.MakeGuidInParam("EM_ID",emId));
            if (rltTable.Rows.Count > 0)
            {
                
                // A row flagged IsDefaultSingletonValue=1 wins over the begin-date order; if
                // several rows are flagged, the first in that order is used.
                drs = rltTable.Select(" IsDefaultSingletonValue=1 ");
                if (drs.Length > 0)
                {
                    return DbUtils.GetDateTimeValue(drs[0]["Enddate"]);
                }
                else 
                {
                    // Without a flagged row, the code falls back to the contract that began most
                    // recently; for example, with contracts A and B where B starts later and
                    // neither is flagged, B's Enddate is returned.
                    return DbUtils.GetDateTimeValue(rltTable.Rows[0]["Enddate"]);
                }
            }
            // MinValue means no contract row exists for the employee, and GetRefData treats it as
            // no value.
            return DateTime.MinValue;
        }

        /// <summary>
        /// 获取员工的合同到期日
        /// </summary>
        /// <param name="item">表单项</param>
        /// <param name="data">表单数据</param>
        /// <returns>员工的合同到期日</returns>
        public override object GetRefData(FormItem item, ProcessFormData data)
        {
            // A found date is cached and reused on later calls, but a missing one stays MinValue,
            // so the lookup runs again on each call.
            if (entryDate == DateTime.MinValue)
            {
                User user = (User)this.GetRefRootObject(item, data);
                if (user != null)
                {
                    // The contract query uses the ID of the user's Owner, not the ID of the user
                    // itself.
                    entryDate = this.GetContractEndDate(user.Owner.ID);
                }
            }

            if (entryDate == DateTime.MinValue)
            {
                return null;
            }
            return entryDate;
        }
        /// <summary>
        /// 获取员工的合同到期日的显示文字
        /// </summary>
        /// <param name="item">表单项</param>
        /// <param name="data">表单数据</param>
        /// <returns>员工合同到期日的显示文字</returns>
        public override string GetRefDataName(FormItem item, ProcessFormData data)
        {
            object refData = this.GetRefData(item, data);
            if (refData != null)
            {
                // ToShortDateString follows the current thread culture, so the displayed text
                // varies by locale.
                return ((DateTime)refData).ToShortDateString();
            }
            return null;
        }

        /// <summary>
        /// 将引用的员工的合同到期日赋给表单的控件
        /// </summary>
        /// <param name="htmlControl">表单控件</param>
        /// <param name="hidden">表单隐藏控件</param>
        /// <param name="item">表单项</param>
        /// <param name="data">表单数据</param>
        protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hidden)
        {
            string code = this.GetRefDataName(item, data);
            if (code == null)
            {
                // When there is no date, the control's existing value is left untouched.
                return;
            }
            ((HtmlInputControl)htmlControl).Value = code;
        }

        private static readonly int INDEX = 12;
        private DateTime entryDate = DateTime.MinValue;
    }
}
