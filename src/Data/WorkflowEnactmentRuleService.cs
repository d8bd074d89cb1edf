using System;
using System.Xml;

namespace Kingdee.ERP.HRMS.Data
{
    public class WorkflowEnactmentRuleService
    {
        public void UpdateServiceProcess(Guid serviceId, Guid processId, Guid ownerId, int ownerType) { throw new NotImplementedException(); }
        public void CreateServiceProcess(Guid serviceId, Guid processId, Guid ownerId, int ownerType) { throw new NotImplementedException(); }
        public void UpdateService(Guid serviceId, string name, string desc) { throw new NotImplementedException(); }
        public Guid CreateService(string name, string desc, int handler) { throw new NotImplementedException(); }
        public void DropService(Guid iD) { throw new NotImplementedException(); }
        public void UpdateActivityAttribute(Guid id, string key, string v1, int v2) { throw new NotImplementedException(); }
        public void AddActivityAttribute(Guid id, string key, string v1, int v2) { throw new NotImplementedException(); }
        public void UpdateProcess(Guid[] ids, Guid id) { throw new NotImplementedException(); }
        public void DropTransition(Guid id) { throw new NotImplementedException(); }
        public Guid CreateTransition(Guid id1, Guid id2, Guid id3, string name, string layout, string desc) { throw new NotImplementedException(); }
        public Guid CreateTransition(Guid id1, Guid id2, Guid id3, string name, string layout, string desc, bool v) { throw new NotImplementedException(); }
        public Guid CreateServiceData(Guid id1, Guid id2, System.Guid iD, DateTime beginTime, string location, int status, Guid dataId) { throw new NotImplementedException(); }
        public void DropServiceData(Guid serviceDataId) { throw new NotImplementedException(); }
        public void DropServiceData(string serviceDataIds) { throw new NotImplementedException(); }
        public void RemoveActivityAttribute(Guid id, string key) { throw new NotImplementedException(); }
        public void DropActivity(Guid id) { throw new NotImplementedException(); }
        public void DropActivity(string activityVariants) { throw new NotImplementedException(); }
        public Guid CreateActivityVariant(Guid id, int dataType, string name, string defaultValue) { throw new NotImplementedException(); }
        public Guid CreateActivityVariant(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public void DropActivityVariant(Guid id) { throw new NotImplementedException(); }
        public Guid CreateTransition(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public void SetServiceDataStatus(Guid id, int status) { throw new NotImplementedException(); }
        public Guid CreateActivity(Guid id, int startMode, int finishMode, int type, int instanceMode, string name, int duration, int durationUnit, int priority, string layout, string description) { throw new NotImplementedException(); }
        public Guid CreateActivity(Guid id, XmlNode node) { throw new NotImplementedException(); }
        public void AddParticipantToActivity(Guid id, Guid participantId) { throw new NotImplementedException(); }
        public void AddParticipantToActivity(Guid id, Guid participantId, string desc) { throw new NotImplementedException(); }
        public Guid CreateServiceDataDetail(Guid id1, Guid id2, Guid actorId, int sequence, string feedback, int nodeStatus, string operationTable, Guid operationDataId) { throw new NotImplementedException(); }
        public void DropServiceDataDetail(Guid serviceDataDetailId) { throw new NotImplementedException(); }
        public void DropServiceDataDetail(string serviceDataDetailIds) { throw new NotImplementedException(); }
        public void UpdateServiceDataDetail(Guid id, string feedback, int nodestatus, string operationTable, Guid operationRowId) { throw new NotImplementedException(); }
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
