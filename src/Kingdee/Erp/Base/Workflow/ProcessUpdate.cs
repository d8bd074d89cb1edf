using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Xml;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>
    /// Writes the definitions of the XPDL engine (t_wf_DefProcess) and, when a whole workflow is
    /// copied into another service, what hangs on a definition. A plain class (COM+ does not run
    /// under Mono); calls made inside a RunInTransaction join its transaction.
    /// </summary>
    public class ProcessUpdate : IDisposable
    {
        /// <summary>Adds the definition the fields (ProcessID, Code, Name, ..., ServiceID; see ProcessManage.GetList) describe, unpublished unless PublishStatus says so.</summary>
        public void Add(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand(@"INSERT INTO t_wf_DefProcess (FCode, FName, FDescription, FProcessXml, FCreateDate, FAuthorID, FPublishStatus,
                    FVersion, FValidFrom, FValidTo, FSystemVersion, FServiceID, FProcessID)
                VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", connInfo.ConnectionString, Parameters(listDictionary));
        }

        public void Dispose()
        {
        }

        /// <summary>Writes the fields over the definition's; false when there is no such definition.</summary>
        public bool Update(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            if (!Exists(connInfo.ConnectionString, (string)listDictionary["ProcessID"]))
                return false;
            DbUtils.RunCommand(@"UPDATE t_wf_DefProcess SET FCode = ?, FName = ?, FDescription = ?, FProcessXml = ?, FCreateDate = ?, FAuthorID = ?,
                    FPublishStatus = ?, FVersion = ?, FValidFrom = ?, FValidTo = ?, FSystemVersion = ?, FServiceID = ?
                WHERE FProcessID = ?", connInfo.ConnectionString, Parameters(listDictionary));
            return true;
        }

        /// <summary>Removes what hangs on the definition: its owners (HRMS_ServiceProcesses) and the engine's instances of it.</summary>
        public void Delete(KDConnectionInfo connInfo, string sID)
        {
            DbUtils.RunCommand("DELETE FROM HRMS_ServiceProcesses WHERE ProcessId = ?", connInfo.ConnectionString, Id(sID));
            DbUtils.RunCommand("DELETE FROM t_wf_runassignment WHERE FProcessInstID IN (SELECT FKey FROM t_wf_runobject WHERE FProcessID = ?)", connInfo.ConnectionString, Id(sID));
            DbUtils.RunCommand("DELETE FROM t_wf_runobject WHERE FProcessID = ?", connInfo.ConnectionString, Id(sID));
        }

        /// <summary>Removes the definition's row; false when there was none.</summary>
        public bool DeleteProcess(KDConnectionInfo connInfo, string sID)
        {
            if (!Exists(connInfo.ConnectionString, sID))
                return false;
            DbUtils.RunCommand("DELETE FROM t_wf_DefProcess WHERE FProcessID = ?", connInfo.ConnectionString, Id(sID));
            return true;
        }

        /// <summary>Publishes (FPublishStatus 1) or unpublishes (0) the definition; false when there is none.</summary>
        public bool Release(KDConnectionInfo connInfo, string sID, bool bRelease)
        {
            if (!Exists(connInfo.ConnectionString, sID))
                return false;
            DbUtils.RunCommand("UPDATE t_wf_DefProcess SET FPublishStatus = ? WHERE FProcessID = ?", connInfo.ConnectionString,
                DbUtils.MakeInt32InParam("FPublishStatus", bRelease ? 1 : 0), Id(sID));
            return true;
        }

        public void SetProcDefXml(string processDefXml, string processId)
        {
            DbUtils.RunCommand("UPDATE t_wf_DefProcess SET FProcessXml = ? WHERE FProcessID = ?",
                DbUtils.MakeLongVarWCharInParam("FProcessXml", processDefXml), Id(processId));
        }

        /// <summary>
        /// Copies the definition wfInfo["SourceProcessId"] into the service wfInfo["ServiceId"] under a
        /// new id and code (in its XPDL too), unpublished, with the form wfInfo["FormId"] ("" none).
        /// Returns the new id, "" when there is no such definition.
        /// </summary>
        public string CopyWFDef(Hashtable wfInfo, out XmlDocument xmlDoc)
        {
            xmlDoc = new XmlDocument();
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM t_wf_DefProcess WHERE FProcessID = ?", out dt, Id(wfInfo["SourceProcessId"].ToString()));
            if (dt.Rows.Count == 0)
                return "";
            DataRow row = dt.Rows[0];
            string newId = Guid.NewGuid().ToString();
            string code = Guid.NewGuid().ToString();
            xmlDoc.LoadXml(row["FProcessXml"].ToString());
            XmlElement process = (XmlElement)xmlDoc.SelectSingleNode("/Package/WorkflowProcesses/WorkflowProcess");
            process.SetAttribute("Id", newId);
            XmlNode codeNode = process.SelectSingleNode("ExtendedAttributes/ExtendedAttribute[@Name='Code']");
            if (codeNode != null)
                codeNode.InnerText = code;
            string formId = wfInfo["FormId"] == null ? "" : wfInfo["FormId"].ToString();
            DbUtils.RunCommand(@"INSERT INTO t_wf_DefProcess (FProcessID, FCode, FName, FDescription, FProcessXml, FCreateDate, FAuthorID, FPublishStatus,
                    FVersion, FValidFrom, FValidTo, FSystemVersion, FServiceID, FormId)
                VALUES (?, ?, ?, ?, ?, ?, ?, 0, ?, ?, ?, ?, ?, ?)",
                Id(newId),
                DbUtils.MakeNVarCharInParam("FCode", code, 255),
                DbUtils.MakeNVarCharInParam("FName", row["FName"] as string, 255),
                DbUtils.MakeNVarCharInParam("FDescription", row["FDescription"] as string, 255),
                DbUtils.MakeLongVarWCharInParam("FProcessXml", xmlDoc.OuterXml),
                DbUtils.MakeDateTimeInParam("FCreateDate", DateTime.Now),
                DbUtils.MakeNVarCharInParam("FAuthorID", row["FAuthorID"] as string, 255),
                DbUtils.MakeNVarCharInParam("FVersion", row["FVersion"] as string, 50),
                Date("FValidFrom", row["FValidFrom"]),
                Date("FValidTo", row["FValidTo"]),
                DbUtils.MakeNVarCharInParam("FSystemVersion", row["FSystemVersion"] as string, 50),
                DbUtils.MakeNVarCharInParam("FServiceID", wfInfo["ServiceId"].ToString(), 36),
                DbUtils.MakeNVarCharInParam("FormId", formId == "" ? null : formId, 36));
            return newId;
        }

        /// <summary>Gives the definition the key data of the service (its handler's DefineKeyData).</summary>
        public void CopyWFVariant(string processId, string serviceId)
        {
            Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetService(new Guid(serviceId));
            service.BizInfoHandler.DefineKeyData(processId, service);
        }

        /// <summary>
        /// Binds the items of the form (a copy of the source definition's) to the new definition's key
        /// data of the same names, in place of the source's.
        /// </summary>
        public void BindWFFormItem(string processIdSrc, string processIdNew, string formId)
        {
            DbUtils.RunCommand(@"UPDATE Frm_FormItems SET KeyDataID =
                    (SELECT n.Id FROM Wf_ProcesseVariants s INNER JOIN Wf_ProcesseVariants n ON n.Name = s.Name
                     WHERE s.Id = Frm_FormItems.KeyDataID AND n.ProcessId = ?)
                WHERE FormId = ? AND KeyDataID IN (SELECT Id FROM Wf_ProcesseVariants WHERE ProcessId = ?)",
                Id(processIdNew), Id(formId), Id(processIdSrc));
        }

        /// <summary>Names the definition's first activities (after its start) after the service, and stores the XPDL.</summary>
        public void ModifyFirstNodeInfo(XmlDocument xmlDoc, string serviceId, string processId, string cultureName)
        {
            Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetService(new Guid(serviceId));
            Model.Process process = Enactment.DefinitionManager.GetProcessDefinition("Global", processId);
            ArrayList first;
            Enactment.WfBusinessManager.GetFirstToolActivity(process.StartActivity, out first);
            foreach (Model.Activity activity in first)
            {
                foreach (XmlElement node in xmlDoc.SelectNodes("/Package/WorkflowProcesses/WorkflowProcess/Activities/Activity"))
                {
                    if (node.GetAttribute("Id") == activity.Id)
                        node.SetAttribute("Name", service.Name);
                }
            }
            SetProcDefXml(xmlDoc.OuterXml, processId);
        }

        /// <summary>Gives the new definition's owners (HRMS_ServiceProcesses) of the service those of the source definition.</summary>
        public void CopyWFHolder(Guid newServiceId, Guid srcProcessId, Guid newProcessId)
        {
            DbUtils.RunCommand("INSERT INTO HRMS_ServiceProcesses (ownerId, OwnerType, ProcessId, ServiceID) SELECT ownerId, OwnerType, ?, ? FROM HRMS_ServiceProcesses WHERE ProcessId = ?",
                DbUtils.MakeGuidInParam("ProcessId", newProcessId), DbUtils.MakeGuidInParam("ServiceID", newServiceId), DbUtils.MakeGuidInParam("ProcessId", srcProcessId));
        }

        /// <summary>Gives the new definition's owners the data ranges (HR_WF_ProcessRange) they have in the source definition.</summary>
        public void CopyWFOwnerRight(Guid srcProcessId, Guid destProcessId)
        {
            DataTable source;
            DbUtils.RunSelectCommand("SELECT FOwnerID, FOwnerType, FRange FROM HR_WF_ProcessRange WHERE FProcessID = ?", out source,
                DbUtils.MakeGuidInParam("FProcessID", srcProcessId));
            DataTable copy = WorkflowRightRangeDB.Instance.EmptyTable;
            foreach (DataRow row in source.Rows)
            {
                DataRow added = copy.NewRow();
                added["FProcessID"] = destProcessId;
                added["FOwnerID"] = row["FOwnerID"];
                added["FOwnerType"] = row["FOwnerType"];
                added["FRange"] = row["FRange"];
                copy.Rows.Add(added);
            }
            WorkflowRightRangeDB.Instance.Save(copy);
        }

        /// <summary>
        /// The managers of a definition are the responsibles of its XPDL (RedefinableHeader/Responsibles),
        /// which CopyWFDef copied with it; nothing else is kept of them.
        /// </summary>
        public void CopyWFManager(Guid srcProcessId, Guid newProcessId)
        {
        }

        /// <summary>Gives the new definition the receivers of the source's end-of-process message (Wf_ProcessOverReceivers).</summary>
        public void CopyWFReceiver(Guid srcProcessId, Guid newProcessId)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM Wf_ProcessOverReceivers WHERE ProcessId = ?", out dt, DbUtils.MakeGuidInParam("ProcessId", srcProcessId));
            foreach (DataRow row in dt.Rows)
            {
                DbUtils.RunCommand("INSERT INTO Wf_ProcessOverReceivers (ID, ProcessId, ReceiverID, ReceiverType, Condition, FIsCanViewBill) VALUES (?, ?, ?, ?, ?, ?)",
                    DbUtils.MakeGuidInParam("ID", Guid.NewGuid()),
                    DbUtils.MakeGuidInParam("ProcessId", newProcessId),
                    DbUtils.MakeNVarCharInParam("ReceiverID", row["ReceiverID"] is DBNull ? null : row["ReceiverID"].ToString(), 36),
                    DbUtils.MakeNVarCharInParam("ReceiverType", row["ReceiverType"] is DBNull ? null : row["ReceiverType"].ToString(), 10),
                    DbUtils.MakeNVarCharInParam("Condition", row["Condition"] as string, 255),
                    DbUtils.MakeNVarCharInParam("FIsCanViewBill", row["FIsCanViewBill"] is DBNull ? null : row["FIsCanViewBill"].ToString(), 10));
            }
        }

        /// <summary>Closes the definition: no one may start it any more.</summary>
        public void CloseProcess(KDConnectionInfo connInfo, Guid processId)
        {
            DbUtils.RunCommand("UPDATE t_wf_DefProcess SET FClosed = 1 WHERE FProcessID = ?", connInfo.ConnectionString, Id(processId.ToString()));
        }

        public void OpenProcess(KDConnectionInfo connInfo, Guid processId)
        {
            DbUtils.RunCommand("UPDATE t_wf_DefProcess SET FClosed = 0 WHERE FProcessID = ?", connInfo.ConnectionString, Id(processId.ToString()));
        }

        /// <summary>Binds the form (its id) to the definition.</summary>
        public void Update(KDConnectionInfo connInfo, string processID, string formId)
        {
            DbUtils.RunCommand("UPDATE t_wf_DefProcess SET FormId = ? WHERE FProcessID = ?", connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FormId", formId, 36), Id(processID));
        }

        /// <summary>The fields in the order of the INSERT and UPDATE above, the id last.</summary>
        private static IDbDataParameter[] Parameters(ListDictionary list)
        {
            return new IDbDataParameter[] {
                DbUtils.MakeNVarCharInParam("FCode", (string)list["Code"], 255),
                DbUtils.MakeNVarCharInParam("FName", (string)list["Name"], 255),
                DbUtils.MakeNVarCharInParam("FDescription", (string)list["Description"], 255),
                DbUtils.MakeLongVarWCharInParam("FProcessXml", (string)list["ProcessXml"]),
                DbUtils.MakeDateTimeInParam("FCreateDate", (DateTime)list["CreateDate"]),
                DbUtils.MakeNVarCharInParam("FAuthorID", (string)list["AuthorID"], 255),
                DbUtils.MakeInt32InParam("FPublishStatus", (int)list["PublishStatus"]),
                DbUtils.MakeNVarCharInParam("FVersion", (string)list["Version"], 50),
                DbUtils.MakeDateTimeInParam("FValidFrom", (DateTime)list["ValidFrom"]),
                DbUtils.MakeDateTimeInParam("FValidTo", (DateTime)list["ValidTo"]),
                DbUtils.MakeNVarCharInParam("FSystemVersion", (string)list["SystemVersion"], 50),
                DbUtils.MakeNVarCharInParam("FServiceID", (string)list["ServiceID"], 36),
                Id((string)list["ProcessID"]) };
        }

        private static IDbDataParameter Id(string processId)
        {
            return DbUtils.MakeNVarCharInParam("FProcessID", processId, 255);
        }

        private static IDbDataParameter Date(string name, object value)
        {
            return value is DBNull ? DbUtils.MakeLongVarWCharInParam(name, null) : DbUtils.MakeDateTimeInParam(name, (DateTime)value);
        }

        private static bool Exists(string connectionString, string processId)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT FProcessID FROM t_wf_DefProcess WHERE FProcessID = ?", connectionString, out dt, Id(processId));
            return dt.Rows.Count > 0;
        }
    }
}
