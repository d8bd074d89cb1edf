using System;
using System.Data;

namespace Kingdee.Erp.Base.Workflow
{
    public class WorkflowRightRangeDB
    {
        public static WorkflowRightRangeDB Instance { get; set; }
        public DataTable GetEntityData(string v) { throw new NotImplementedException(); }
        public DataTable EmptyTable { get; set; }
        public void Save(DataTable emptyTable) { throw new NotImplementedException(); }
        public void Delete(string v) { throw new NotImplementedException(); }
        public DataTable GetDetailProcessRangeCode(Guid paraID, Guid processID, int ownerType) { throw new NotImplementedException(); }
        public void DeleteProcessRange(Guid processID) { throw new NotImplementedException(); }
        public void DeleteProcessRange(Guid processID, Guid ownerID, int ownerType) { throw new NotImplementedException(); }
        public void DeleteProcessRange(string filter) { throw new NotImplementedException(); }
        public void UpdateProcessID(Guid serviceID, Guid ownerID, Guid newProcessID) { throw new NotImplementedException(); }
        public void SetProcessRange(Guid processID, Guid ownerID, int ownerType, string text3) { throw new NotImplementedException(); }
        public DataTable GetRangeByProcessAndOwner(Guid processID, Guid ownerID) { throw new NotImplementedException(); }
        public DataTable GetRangesOfAll(Guid processID, Guid ownerID) { throw new NotImplementedException(); }
    }
}
