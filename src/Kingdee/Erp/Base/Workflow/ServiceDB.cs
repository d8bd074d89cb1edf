using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>
    /// What the XPDL bridge reads of services: the processes their owners (HRMS_ServiceProcesses)
    /// may start, whether a process's form is complete, a service's row and its business object's
    /// operations.
    /// </summary>
    public class ServiceDB
    {
        /// <summary>The probation-confirmation (in-due) service.</summary>
        private const string InDueServiceId = "0FD0D226-6C6C-47DF-83E0-CC138203C18B";

        /// <summary>
        /// The published, open definitions (FProcessID, FCode) of the service that the owner id (an
        /// employee, position or job) is given; with byUnitCode set, id is a unit's code and the owner is the
        /// nearest unit on the way up (codes of higher units are prefixes of it) that is given one.
        /// Null when there is none.
        /// </summary>
        public static DataTable GetOwnedProcess(string serviceId, string id, bool byUnitCode)
        {
            DataTable dt;
            string sql = @"SELECT DISTINCT b.FProcessID, b.FCode{0}
                FROM HRMS_ServiceProcesses a INNER JOIN t_wf_DefProcess b ON b.FProcessID = a.ProcessId{1}
                WHERE a.ServiceID = ? AND b.FPublishStatus = 1 AND b.FClosed = 0{2}";
            if (!byUnitCode)
            {
                DbUtils.RunSelectCommand(string.Format(sql, "", "", " AND a.OwnerId = ?"), out dt,
                    DbUtils.MakeNVarCharInParam("ServiceID", serviceId, 36), DbUtils.MakeNVarCharInParam("OwnerId", id, 36));
                return dt.Rows.Count == 0 ? null : dt;
            }
            DbUtils.RunSelectCommand(string.Format(sql, ", u.Code", " INNER JOIN ORG_Unit u ON u.ID = a.OwnerId", ""), out dt,
                DbUtils.MakeNVarCharInParam("ServiceID", serviceId, 36));
            string nearest = null;
            foreach (DataRow row in dt.Rows)
            {
                string code = row["Code"].ToString();
                if (code.Length > 0 && id != null && id.StartsWith(code) && (nearest == null || code.Length > nearest.Length))
                    nearest = code;
            }
            if (nearest == null)
                return null;
            DataTable owned = dt.Clone();
            foreach (DataRow row in dt.Rows)
                if (row["Code"].ToString() == nearest)
                    owned.ImportRow(row);
            owned.Columns.Remove("Code");
            return owned;
        }

        /// <summary>
        /// Checks the form a process shows against the process's key data. Null when complete;
        /// "itemnotinitial" when an input item has no value source yet; the name of the first key
        /// data that is not bound to a required item of the form (key data named in aryNotInput, a
        /// list like "'备注','x'", are not needed); for the in-due service "notBindBothInDue" unless
        /// "转正后职级" and "职级变动类型" are both unbound or both bound to required items.
        /// </summary>
        public static string CheckForm(string processID, System.Guid id, string aryNotInput, string serviceId)
        {
            Form form = FormFactory.Instance.GetForm(id);
            foreach (FormItem item in form.AllItems)
            {
                if (item.IsInputControl() && item.ValueSource.IsNotInit())
                    return "itemnotinitial";
            }
            List<string> notNeeded = new List<string>(aryNotInput.Trim('\'').Split(new string[] { "','" }, StringSplitOptions.None));
            Dictionary<string, ProcessFormKeyData> keyData = new Dictionary<string, ProcessFormKeyData>();
            foreach (ProcessFormKeyData d in ProcessFormKeyData.List(processID))
            {
                keyData[d.Name] = d;
                if (!notNeeded.Contains(d.Name) && Binding(form, d) != false)
                    return d.Name;
            }
            if (string.Equals(serviceId, InDueServiceId, StringComparison.OrdinalIgnoreCase))
            {
                bool? jobLevel = keyData.ContainsKey("转正后职级") ? Binding(form, keyData["转正后职级"]) : null;
                bool? changeType = keyData.ContainsKey("职级变动类型") ? Binding(form, keyData["职级变动类型"]) : null;
                if ((jobLevel != null || changeType != null) && !(jobLevel == false && changeType == false))
                    return "notBindBothInDue";
            }
            return null;
        }

        /// <summary>Null when no item of the form is bound to the key data, else whether the bound items allow no value.</summary>
        private static bool? Binding(Form form, ProcessFormKeyData keyData)
        {
            bool? allowNull = null;
            foreach (FormItem item in form.AllItems)
            {
                if (item.KeyDataID == keyData.ID)
                    allowNull = (allowNull ?? false) || item.AllowNull;
            }
            return allowNull;
        }

        /// <summary>The service's row (HRMS_Services; its id is column id).</summary>
        public static DataTable GetBasicServiceInfo(Guid serviceVariantID)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM HRMS_Services WHERE Id = ?", out dt, DbUtils.MakeGuidInParam("Id", serviceVariantID));
            return dt;
        }

        /// <summary>
        /// The operations of the service's business object (whose id is the service's), first by
        /// sequence: OperateName, OperateAlias, FTargetUrl, the operation's method (MethodName,
        /// MethodIsStatic), BusinessName, BusinessAlias, and the key field of its table
        /// (sys_field_name_ and its names field_name_Desc, field_name_CHT_Desc, field_name_En_Desc).
        /// </summary>
        public static DataTable GetServiceOperate(Guid serviceVariantID)
        {
            DataTable dt;
            DbUtils.RunSelectCommand(@"SELECT o.FID AS OperateID, o.FName AS OperateName, o.FAlias AS OperateAlias, o.FUrl AS FTargetUrl,
                    m.FName AS MethodName, m.FIsStatic AS MethodIsStatic, b.FName AS BusinessName, b.FAlias AS BusinessAlias,
                    f.sys_field_name_, f.Name AS field_name_Desc, f.Name_CHT AS field_name_CHT_Desc, f.Name_EN AS field_name_En_Desc
                FROM T_WF_Operate o INNER JOIN T_WF_BusinessObject b ON b.FID = o.FBizObjID
                    LEFT JOIN T_WF_Method m ON m.FID = o.FMethodID
                    LEFT JOIN HRMS_Tables t ON t.ID = b.FRelativeTable
                    LEFT JOIN hrms_fields f ON f.ID = t.PrimaryKeyID
                WHERE b.FID = ?
                ORDER BY o.FSequence", out dt, DbUtils.MakeGuidInParam("FID", serviceVariantID));
            return dt;
        }
    }
}
