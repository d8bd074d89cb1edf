using System;
using System.Xml;

namespace Kingdee.ERP.HRMS.Data
{
    public class WorkflowEnactmentRuleService
    {
        /// <summary>Points the owner's link for the service at another process.</summary>
        public void UpdateServiceProcess(Guid serviceId, Guid processId, Guid ownerId, int ownerType)
        {
            DbUtils.RunCommand("UPDATE HRMS_ServiceProcesses SET ProcessId = ? WHERE ServiceId = ? AND OwnerId = ? AND OwnerType = ?",
                DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("ServiceId", serviceId),
                DbUtils.MakeGuidInParam("OwnerId", ownerId), DbUtils.MakeInt32InParam("OwnerType", ownerType));
        }

        /// <summary>Links an owner (employee, position, unit or job) to the process it uses for the service.</summary>
        public void CreateServiceProcess(Guid serviceId, Guid processId, Guid ownerId, int ownerType)
        {
            DbUtils.RunCommand("INSERT INTO HRMS_ServiceProcesses (ServiceId, ProcessId, OwnerId, OwnerType) VALUES (?, ?, ?, ?)",
                DbUtils.MakeGuidInParam("ServiceId", serviceId), DbUtils.MakeGuidInParam("ProcessId", processId),
                DbUtils.MakeGuidInParam("OwnerId", ownerId), DbUtils.MakeInt32InParam("OwnerType", ownerType));
        }

        public void UpdateService(Guid serviceId, string name, string desc)
        {
            DbUtils.RunCommand("UPDATE HRMS_Services SET Name = ?, Description = ? WHERE Id = ?",
                DbUtils.MakeNVarCharInParam("Name", name, 50), DbUtils.MakeNVarCharInParam("Description", desc, 500),
                DbUtils.MakeGuidInParam("Id", serviceId));
        }

        /// <summary>
        /// A custom HR workflow service (FTopClassID 40, not built in, workflow in use) with the
        /// handler of that index; returns its new id.
        /// </summary>
        public Guid CreateService(string name, string desc, int handler)
        {
            Guid id = Guid.NewGuid();
            DbUtils.RunCommand("INSERT INTO HRMS_Services (Id, Name, Description, HandlerID, IsBuildIn, IsUseWorkflow, FTopClassID) VALUES (?, ?, ?, ?, 0, 1, 40)",
                DbUtils.MakeGuidInParam("Id", id), DbUtils.MakeNVarCharInParam("Name", name, 50),
                DbUtils.MakeNVarCharInParam("Description", desc, 500), DbUtils.MakeInt32InParam("HandlerID", handler));
            return id;
        }

        /// <summary>Drops the service with its process links and its variables.</summary>
        public void DropService(Guid iD)
        {
            DbUtils.RunCommand("DELETE FROM HRMS_ServiceProcesses WHERE ServiceId = ?", DbUtils.MakeGuidInParam("ServiceId", iD));
            DbUtils.RunCommand("DELETE FROM Wf_serviceVariants WHERE ServiceID = ?", DbUtils.MakeGuidInParam("ServiceID", iD));
            DbUtils.RunCommand("DELETE FROM HRMS_Services WHERE Id = ?", DbUtils.MakeGuidInParam("Id", iD));
        }

        public void UpdateActivityAttribute(Guid id, string key, string v1, int v2) { throw new NotImplementedException(); }
        public void AddActivityAttribute(Guid id, string key, string v1, int v2) { throw new NotImplementedException(); }
        public void UpdateProcess(Guid[] ids, Guid id) { throw new NotImplementedException(); }
        public void DropTransition(Guid id) { throw new NotImplementedException(); }
        public Guid CreateTransition(Guid id1, Guid id2, Guid id3, string name, string layout, string desc) { throw new NotImplementedException(); }
        public Guid CreateTransition(Guid id1, Guid id2, Guid id3, string name, string layout, string desc, bool v) { throw new NotImplementedException(); }
        /// <summary>Records an application of a service (its process instance, applicant and data row); returns its id.</summary>
        public Guid CreateServiceData(Guid procInstId, Guid serviceId, System.Guid applicantId, DateTime beginTime, string location, int status, Guid dataId)
        {
            Guid id = Guid.NewGuid();
            DbUtils.RunCommand("INSERT INTO HRMS_ServiceDatas_Main (Id, ProcInstId, ServiceId, ApplicantId, BeginTime, Location, Status, DataId) VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
                DbUtils.MakeGuidInParam("Id", id), DbUtils.MakeGuidInParam("ProcInstId", procInstId),
                DbUtils.MakeGuidInParam("ServiceId", serviceId), DbUtils.MakeGuidInParam("ApplicantId", applicantId),
                DbUtils.MakeDateTimeInParam("BeginTime", beginTime), DbUtils.MakeNVarCharInParam("Location", location, 255),
                DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("DataId", dataId));
            return id;
        }

        /// <summary>Drops an application with its step details.</summary>
        public void DropServiceData(Guid serviceDataId)
        {
            DbUtils.RunCommand("DELETE FROM HRMS_ServiceDatas_Detail WHERE MainDataId = ?", DbUtils.MakeGuidInParam("MainDataId", serviceDataId));
            DbUtils.RunCommand("DELETE FROM HRMS_ServiceDatas_Main WHERE Id = ?", DbUtils.MakeGuidInParam("Id", serviceDataId));
        }

        /// <summary>Drops each application of a comma-separated id list.</summary>
        public void DropServiceData(string serviceDataIds)
        {
            foreach (string id in serviceDataIds.Split(','))
            {
                if (id.Trim().Length > 0)
                    DropServiceData(new Guid(id.Trim()));
            }
        }

        public void RemoveActivityAttribute(Guid id, string key) { throw new NotImplementedException(); }
        public void DropActivity(Guid id) { throw new NotImplementedException(); }
        public void DropActivity(string activityVariants) { throw new NotImplementedException(); }
        public Guid CreateActivityVariant(Guid id, int dataType, string name, string defaultValue) { throw new NotImplementedException(); }
        public Guid CreateActivityVariant(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public void DropActivityVariant(Guid id) { throw new NotImplementedException(); }
        public Guid CreateTransition(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public void SetServiceDataStatus(Guid id, int status)
        {
            DbUtils.RunCommand("UPDATE HRMS_ServiceDatas_Main SET Status = ? WHERE Id = ?",
                DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("Id", id));
        }

        public Guid CreateActivity(Guid id, int startMode, int finishMode, int type, int instanceMode, string name, int duration, int durationUnit, int priority, string layout, string description) { throw new NotImplementedException(); }
        public Guid CreateActivity(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public void AddParticipantToActivity(Guid id, Guid participantId) { throw new NotImplementedException(); }
        public void AddParticipantToActivity(Guid id, Guid participantId, string desc) { throw new NotImplementedException(); }
        /// <summary>Records one step of an application (the activity, who acted, the feedback); returns its id.</summary>
        public Guid CreateServiceDataDetail(Guid mainDataId, Guid nodeId, Guid actorId, int sequence, string feedback, int nodeStatus, string operationTable, Guid operationDataId)
        {
            Guid id = Guid.NewGuid();
            DbUtils.RunCommand("INSERT INTO HRMS_ServiceDatas_Detail (Id, MainDataId, NodeId, ActorId, Sequence, Feedback, NodeStatus, OperationTable, OperationRowId) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                DbUtils.MakeGuidInParam("Id", id), DbUtils.MakeGuidInParam("MainDataId", mainDataId),
                DbUtils.MakeGuidInParam("NodeId", nodeId), DbUtils.MakeGuidInParam("ActorId", actorId),
                DbUtils.MakeInt32InParam("Sequence", sequence), DbUtils.MakeTextInParam("Feedback", feedback),
                DbUtils.MakeInt32InParam("NodeStatus", nodeStatus), DbUtils.MakeNVarCharInParam("OperationTable", operationTable, 100),
                DbUtils.MakeGuidInParam("OperationRowId", operationDataId));
            return id;
        }

        public void DropServiceDataDetail(Guid serviceDataDetailId)
        {
            DbUtils.RunCommand("DELETE FROM HRMS_ServiceDatas_Detail WHERE Id = ?", DbUtils.MakeGuidInParam("Id", serviceDataDetailId));
        }

        /// <summary>Drops each step detail of a comma-separated id list.</summary>
        public void DropServiceDataDetail(string serviceDataDetailIds)
        {
            foreach (string id in serviceDataDetailIds.Split(','))
            {
                if (id.Trim().Length > 0)
                    DropServiceDataDetail(new Guid(id.Trim()));
            }
        }

        public void UpdateServiceDataDetail(Guid id, string feedback, int nodestatus, string operationTable, Guid operationRowId)
        {
            DbUtils.RunCommand("UPDATE HRMS_ServiceDatas_Detail SET Feedback = ?, NodeStatus = ?, OperationTable = ?, OperationRowId = ? WHERE Id = ?",
                DbUtils.MakeTextInParam("Feedback", feedback), DbUtils.MakeInt32InParam("NodeStatus", nodestatus),
                DbUtils.MakeNVarCharInParam("OperationTable", operationTable, 100), DbUtils.MakeGuidInParam("OperationRowId", operationRowId),
                DbUtils.MakeGuidInParam("Id", id));
        }

        public void SetActivityForm(Guid id1, System.Guid id2) { throw new NotImplementedException(); }
        public void DropParticipant(Guid id) { throw new NotImplementedException(); }
        public void DropParticipant(string participantIds) { throw new NotImplementedException(); }
        public Guid CreateParticipant(Guid id, Guid participantId, int participantType, string name, string description) { throw new NotImplementedException(); }
        public Guid CreateParticipant(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public void UpdateProcessAttribute(Guid id, string key, string v1, int v2) { throw new NotImplementedException(); }
        public void AddProcessAttribute(Guid id, string key, string v1, int v2) { throw new NotImplementedException(); }
        public void RemoveProcessAttribute(Guid id, string key) { throw new NotImplementedException(); }
        public void AddProcessToCategory(Guid id1, Guid id2) { throw new NotImplementedException(); }
        public void DropProcessCategory(Guid id) { throw new NotImplementedException(); }
        public void RemoveProcessFromCategory(Guid id1, Guid id2) { throw new NotImplementedException(); }
        public Guid CreateProcessCategory(string name, string desc) { throw new NotImplementedException(); }
        public Guid CreateProcess(Guid packageId, Guid authorId, string name, int underRevision, bool isCrossCompany, string description, int version, string layout) { throw new NotImplementedException(); }
        public Guid CreateProcess(XmlDocument xmlDoc) { throw new NotImplementedException(); }
        public Guid CreateProcess(XmlDocument xmlDoc, bool isUseNewID) { throw new NotImplementedException(); }
        public void DropPackageAllProcess(Guid id) { throw new NotImplementedException(); }
        public void DropProcess(Guid processId) { throw new NotImplementedException(); }
        public void ChangeProcessPulicationsStatus(Guid id, int status) { throw new NotImplementedException(); }
        public Guid CreateProcessVariant(Guid id, int dataType, string name, string defaultValue) { throw new NotImplementedException(); }
        public Guid CreateProcessServiceVariant(Guid serviceId, int dataType, string name, string defaultValue) { throw new NotImplementedException(); }
        public Guid CreateProcessVariant(Guid id, int dataType, string name, string name_cht, string name_en, string defaultValue) { throw new NotImplementedException(); }
        public Guid CreateProcessServiceVariant(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public Guid CloneProcess(Guid id) { throw new NotImplementedException(); }
        public void CloneProcessServiceVariant(Guid sourceServiceId, Guid serviceId) { throw new NotImplementedException(); }
        public Guid CreateProcessVariant(string connInfo, Guid guid, int dataType, string name, string name_cht, string name_en, string defaultValue) { throw new NotImplementedException(); }
        public void DropProcessServiceVariant(Guid variantId) { throw new NotImplementedException(); }
        public void DropProcessVariant(Guid id) { throw new NotImplementedException(); }
        public void SetProcessForm(Guid id1, System.Guid id2) { throw new NotImplementedException(); }
        public void SetProcessResponsible(Guid id, Guid responsibleId) { throw new NotImplementedException(); }
        public void SetProcessStartActivity(Guid id1, Guid id2) { throw new NotImplementedException(); }
        public Guid CreateProcessVariant(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public Guid CreateProcessPackage(string packageName, string packageDesc) { throw new NotImplementedException(); }
        public void DropProcessPackage(string packageName) { throw new NotImplementedException(); }
        public void DropProcessPackage(Guid id) { throw new NotImplementedException(); }
        public void UpdateProcess(Guid id, XmlDocument xmlDoc) { throw new NotImplementedException(); }
        public void CreateProcessOwner(Guid serviceId, Guid processId, Guid ownerId, int ownerType) { throw new NotImplementedException(); }
        public void UpdateProcessOwnerType(string ownerType, Guid processId) { throw new NotImplementedException(); }
        public void DeleteProcessOwner(Guid ownerId, Guid serviceId) { throw new NotImplementedException(); }
        public Guid CreateWorkItemTemplate(Guid activityId, string subject, string content) { throw new NotImplementedException(); }
        public void DropWorkItemTemplate(Guid templateId) { throw new NotImplementedException(); }
    }
}
