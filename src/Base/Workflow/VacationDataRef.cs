/*
 * Fills key-data fields of workflow forms with values from a leave request. GetRefRootObject finds
 * the leave data in the session, in a temporary form value, or through the base class once a
 * process instance exists. GetRefData turns that data into a display value, plus an ID for
 * employee, position and unit fields, and caches both in fields. PutData writes them into the text
 * box and its hidden field, and ProcessControl decides on each call whether to show saved form
 * values or this looked-up data.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.WorkflowSystem;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Base.Workflow;

using WebControls = System.Web.UI.WebControls;
using WebUI = System.Web.UI;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    [Serializable]
    public class VacationDataRef : DefaultDataRef
    {
        /// <summary>
        /// Hidden-field ID and display text from the last lookup. GetRefData fills them once and
        /// reuses m_value while it is non-null.
        /// </summary>
        private Guid m_id;
        private string m_value;

        public VacationDataRef()
        {
            
        }

        public override String Name
        {
            get
            {
                return "请假相关数据";
            }
        }

        public override String Name_CHT
        {
            get
            {
                return "請假相關資料";
            }
        }

        public override String Name_EN
        {
            get
            {
                return "Leave relevant data";
            }
        }

        public override ISystemDataRef NewInstance
        {
            get
            {
                return new VacationDataRef();
            }
        }

        //取得根对象,返回类型视情况而定
        protected override Object GetRefRootObject(FormItem item, ProcessFormData data)
        {
            // Only fields bound to the vacation reference take the leave-specific paths; all other
            // fields go to the base class.
            if (item.ValueSource.IsSystemRef() && item.SystemRefObject == DefaultDataRef.VacationRefID)
            {
                if (data == null)
                {
                    // With no form data, the leave record ID comes from the session key
                    // VacationID; if that key is absent, the result is null.
                    if (HttpContext.Current.Session["VacationID"] != null)
                    {
                        return VocationHandler.GetVacationList(new Guid(HttpContext.Current.Session["VacationID"].ToString()));
                    }

                    return null;
                }
                else
                {
                    // Once a process instance exists, the base lookup is used. Before that, the ID
                    // is read from the temporary value named by
                    // VocationConfirmHandler.VacationInfoIDName.
                    if (data.ProcessInstance != null)
                    {
                        return base.GetRefRootObject(item, data);
                    }
                    else
                    {
                        if (data.GetTempValue(VocationConfirmHandler.VacationInfoIDName) != null)
                        {
                            return VocationHandler.GetVacationList(new Guid(data.GetTempValue(VocationConfirmHandler.VacationInfoIDName)));
                        }

                        return null;
                    }
                }
            }
            else
            {
                return base.GetRefRootObject(item, data);
            }
        }

        public override Object GetRefData(FormItem item, ProcessFormData data)
        {
            // The lookup runs only while m_value is null, so the first value found is returned for
            // every later call on this instance, whatever item is passed.
            if (m_value == null)
            {
                Object o = this.GetRefRootObject(item, data);
                if (o != null)
                {
                    // A root object that is not a DataTable, or a field that is not key data,
                    // leaves m_value null.
                    DataTable table = o as DataTable;
                    if (table != null && item.IsKeyData)
                    {
                        ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(item.KeyDataID);
                        Retrieve(keyData, table);
                    }
                }
                else
                {
                    // With no root object, falls back to the value already stored in the form data
                    // for this key data.
                    if (item.IsKeyData)
                    {
                        ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(item.KeyDataID);
                        Retrieve(keyData, data);
                    }
                }
            }

            return m_value;
        }       //取得真实值

        public override String GetRefDataName(FormItem item, ProcessFormData data)
        {
            return (String)GetRefData(item, data);
        }                           //取得真实值名称

        public override int Index
        {
            get
            {
                return INDEX;
            }
        }

        /// <summary>
        /// Employee, position and organizational-unit data carry an ID beside their text, so they
        /// need a hidden input.
        /// </summary>
        protected bool IsNeedHidden(ProcessFormKeyData keyData)
        {
            if (keyData.DataType == DataType.Employee || keyData.DataType == DataType.Position || keyData.DataType == DataType.OrganizationalUnit)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the key data's Name to the ID column of the leave row; names outside these four
        /// return null. The mapping goes by Name while IsNeedHidden goes by DataType, so a field
        /// uses this column only when both agree.
        /// </summary>
        protected String GetIDColumnName(ProcessFormKeyData keyData)
        {
            if (keyData.Name == "姓名")
            {
                return "EM_ID";
            }
            if (keyData.Name == "职位")
            {
                return "PositionID";
            }
            if (keyData.Name == "部门")
            {
                return "OrgUnitID";
            }
            if (keyData.Name == "请假类型")
            {
                return "VocationTypeID";
            }
            return null;
        }

        /// <summary>
        /// Maps the key data's Name to the text column of the leave row; names not listed here
        /// return null.
        /// </summary>
        protected string GetColumnName(ProcessFormKeyData keyData)
        {
            if (keyData.Name == "姓名")
            {
                return "EmplyeeName";
            }
            if (keyData.Name == "职位")
            {
                return "PositionName";
            }
            if (keyData.Name == "部门")
            {
                return "OrgUnitName";
            }
            if (keyData.Name == "请假类型")
            {
                return "VacationType";
            }
            if (keyData.Name == "请假开始时间")
            {
                return "BeginTime";
            }
            if (keyData.Name == "请假结束时间")
            {
                return "EndTime";
            }
            if (keyData.Name == "请假时间长度")
            {
                return "VacationInterval";
            }

            return null;
        }

        /// <summary>
        /// With null data nothing changes, and m_value stays null.
        /// </summary>
        protected void Retrieve(ProcessFormKeyData keyData, ProcessFormData data)
        {
            if (data != null)
            {
                if (IsNeedHidden(keyData))
                {
                    m_id = data.GetID(keyData);
                    m_value = data.GetString(keyData);
                }
                else
                {
                    m_value = data.GetString(keyData);
                }
            }
        }

        /// <summary>
        /// Reads only the first row, so the table must have at least one row, and the ID column
        /// must hold a Guid for the cast to work.
        /// </summary>
        protected void Retrieve(ProcessFormKeyData keyData, DataTable data)
        {
            //获取请假单信息表对象
            Kingdee.ERP.HRMS.BusinessFacade.BaseSystem.Table.GetTableBySysName("Wf_biz_VacationInfo");

            if (IsNeedHidden(keyData))
            {
                m_id = (Guid)data.Rows[0][GetIDColumnName(keyData)];
                m_value = data.Rows[0][GetColumnName(keyData)].ToString();
            }
            else
            {
                m_value = data.Rows[0][GetColumnName(keyData)].ToString();
            }
        }

        /// <summary>
        /// The hidden field is written only when it exists and an ID was found; a Guid.Empty ID
        /// leaves it blank.
        /// </summary>
        protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hidden)
        {
            ((HtmlInputControl)htmlControl).Value = m_value;
            if (hidden != null && m_id != Guid.Empty)
            {
                hidden.Value = m_id.ToString();
            }
        }

        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool readOnly)
        {
            // Only key-data fields with a system-reference source are handled.
            if (item.IsKeyData && item.ValueSource.IsSystemRef())
            {
                ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(item.KeyDataID);
                bool needHidden = IsNeedHidden(keyData);
                HtmlInputControl inputControl = control as HtmlInputControl;
                if (inputControl != null)
                {
                    HtmlInputHidden hidden = null;
                    // Fields that need an ID become read-only and get a hidden input named with
                    // the '_hd_id' suffix.
                    if (needHidden)
                    {
                        inputControl.Attributes.Add("readonly", "readonly");
                        hidden = new HtmlInputHidden();
                        hidden.ID = control.ID + "_hd_id";
                    }

                    // The order of these branches matters. Read mode shows saved values, and data
                    // must be non-null there. A vacation reference or any other non-empty
                    // reference always uses looked-up data. Otherwise, looked-up data is used when
                    // there is no form data, no process instance, or a finished one; saved input
                    // is shown only for a running process.
                    if (GetQueryString(control, "Mode") != null && GetQueryString(control, "Mode") == "read")
                    {
                        inputControl.Value = data.GetString(item);
                        if (needHidden)
                        {
                            hidden.Value = data.GetID(item).ToString();
                        }
                    }
                    else if (item.SystemRefObject == DefaultDataRef.VacationRefID)
                    {
                        if (GetRefData(item, data) != null)
                        {
                            PutData(item, data, inputControl, hidden);
                        }
                    }
                    else if (item.SystemRefObject != Guid.Empty)
                    {
                        if (GetRefData(item, data) != null)
                        {
                            PutData(item, data, inputControl, hidden);
                        }
                    }
                    else if (data == null || data.ProcessInstance == null || data.ProcessInstance.IsOver)
                    {
                        if (GetRefData(item, data) != null)
                        {
                            PutData(item, data, inputControl, hidden);
                        }
                    }
                    else if (data != null && data.HasInputValue(item))
                    {
                        inputControl.Value = data.GetString(item);
                        if (needHidden)
                        {
                            hidden.Value = data.GetID(item).ToString();
                        }
                    }

                    // The hidden input is added even when no branch gave it a value.
                    if (needHidden)
                    {
                        control.Parent.Controls.Add(hidden);
                    }
                }
            }
        }

        private static readonly int INDEX = 13;
    }
}
