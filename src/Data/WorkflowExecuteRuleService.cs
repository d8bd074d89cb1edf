using System;

namespace Kingdee.ERP.HRMS.Data
{
    public class WorkflowExecuteRuleService
    {
        public Guid CreateActivityVariantInstance(Guid id1, Guid id2, string defaultValue) { throw new NotImplementedException(); }
        public void DropActivityVariantInstance(Guid id) { throw new NotImplementedException(); }
        public void SetActivityInstanceState(Guid id, int state) { throw new NotImplementedException(); }
        public void SetActivityInstanceOperationInfo(Guid id, int operationType, DateTime now) { throw new NotImplementedException(); }
        public void DropActivityInstance(Guid id) { throw new NotImplementedException(); }
        public void DropActivityInstance(string ids) { throw new NotImplementedException(); }
        public Guid CreateActivityInstance(Guid id1, Guid id2, string instanceData, int v) { throw new NotImplementedException(); }
        public void SetActivityInstanceData(Guid id, string instanceData) { throw new NotImplementedException(); }
        public void AddActorToActivityInstance(Guid id, System.Guid iD) { throw new NotImplementedException(); }
        public void SetProcessInstanceInitiator(Guid processInstanceId, System.Guid iD) { throw new NotImplementedException(); }
        public void DropProcesssAllInstance(Guid id) { throw new NotImplementedException(); }
        public void DropProcessInstance(Guid id) { throw new NotImplementedException(); }
        public void DropProcessInstance(string ids) { throw new NotImplementedException(); }
        public Guid CreateProcessInstance(Guid id, object value, int v) { throw new NotImplementedException(); }
        public void CreateProcessInstance(Guid toCreatedID, Guid id, object value, int v) { throw new NotImplementedException(); }
        public void SetProcessVariantInstanceValue(Guid id, string strValue) { throw new NotImplementedException(); }
        public Guid CreateProcessVariantInstance(Guid id1, Guid id2, string defaultValue) { throw new NotImplementedException(); }
        public void DropProcessVariantInstance(Guid id) { throw new NotImplementedException(); }
        public void SetProcessInstanceState(Guid id, int state) { throw new NotImplementedException(); }
        public void SetProcessInstanceFormData(Guid id, string formData) { throw new NotImplementedException(); }
        public Guid CreateTransitionInstance(Guid id1, Guid id2, Guid id3, Guid id4) { throw new NotImplementedException(); }
        public void SetProcessInstanceData(Guid id, string instanceData) { throw new NotImplementedException(); }
        public void DropTransitionInstance(Guid id) { throw new NotImplementedException(); }
        public void DropTransitionInstance(string ids) { throw new NotImplementedException(); }
        public Guid CreateWorkItem(Guid activityId, string subject, string content, int v, DateTime expireTime) { throw new NotImplementedException(); }
        public void SetWorkItemStatus(Guid id, int status) { throw new NotImplementedException(); }
        public void AssignWorkItemToUser(Guid id, System.Guid iD) { throw new NotImplementedException(); }
        public void AssignWorkItemToUser(Guid id, Guid[] userIds) { throw new NotImplementedException(); }
        public void DropWorkItem(Guid workItemId) { throw new NotImplementedException(); }
    }
}
