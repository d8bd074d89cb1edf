/*
 * Holds one detail row of a service data record as public fields. The fields are loaded from a
 * DataRow and written back with CopyTo, using the same column names both ways. The parent
 * ServiceData is loaded lazily from MainDataId, and ProcessInstance and Process are reached
 * through it. Update hands the changed values to ServiceDataDetailFactory.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Base.Workflow;

namespace Kingdee.ERP.HRMS.Human
{
    /// <summary>
    /// Summary description for ServiceDataDetail.
    /// </summary>
    public class ServiceDataDetail : Kingdee.ERP.HRMS.Common.IEntry
    {
        public Guid Id;
        public Guid MainDataId;
        public Guid NodeId;
        public Guid ActorId;
        public int Sequence;
        public string Feedback;
        public int NodeStatus;
        public string OperationTable;
        public Guid OperationRowId;

        private ServiceData mainData;

        public ServiceDataDetail() { }

        /// <summary>
        /// Each field is read from the column of the same name through DbUtils.GetValue.
        /// </summary>
        public ServiceDataDetail(DataRow dataRow)
        {
            DbUtils.GetValue(dataRow, "Id", out this.Id);
            DbUtils.GetValue(dataRow, "MainDataId", out this.MainDataId);
            DbUtils.GetValue(dataRow, "NodeId", out this.NodeId);
            DbUtils.GetValue(dataRow, "ActorId", out this.ActorId);
            DbUtils.GetValue(dataRow, "Sequence", out this.Sequence);
            DbUtils.GetValue(dataRow, "Feedback", out this.Feedback);
            DbUtils.GetValue(dataRow, "NodeStatus", out this.NodeStatus);
            DbUtils.GetValue(dataRow, "OperationTable", out this.OperationTable);
            DbUtils.GetValue(dataRow, "OperationRowId", out this.OperationRowId);
        }

        /// <summary>
        /// Explicit interface member, visible only through IEntry; it returns Id.
        /// </summary>
        Guid Kingdee.ERP.HRMS.Common.IEntry.ID
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// Loaded on first read and then cached, so changing MainDataId afterwards does not reload
        /// it.
        /// </summary>
        public ServiceData MainData
        {
            get
            {
                if (this.mainData == null)
                {
                    this.mainData = ServiceDataFactory.Instance.GetServiceData(this.MainDataId);
                }

                return mainData;
            }
        }

        /// <summary>
        /// Passes this object and the new values to the factory; the method itself does not change
        /// the fields.
        /// </summary>
        public void Update(string feedback, int nodestatus, string operationTable, Guid operationRowId)
        {
            ServiceDataDetailFactory.Instance.UpdateServiceDataDetail(
               this, feedback, nodestatus, operationTable, operationRowId);
        }

        public ProcessInstance ProcessInstance
        {
            get
            {
                // Goes through MainData, so reading it triggers the lazy load.
                return this.MainData.ProcessInstance;
            }
        }

        public Process Process
        {
            get
            {
                return this.MainData.Process;
            }
        }

        /// <summary>
        /// Writes every field back, including Id, so the row must have all nine columns.
        /// </summary>
        public void CopyTo(DataRow dataRow)
        {
            dataRow["Id"] = this.Id;
            dataRow["MainDataId"] = this.MainDataId;
            dataRow["NodeId"] = this.NodeId;
            dataRow["ActorId"] = this.ActorId;
            dataRow["Sequence"] = this.Sequence;
            dataRow["Feedback"] = this.Feedback;
            dataRow["NodeStatus"] = this.NodeStatus;
            dataRow["OperationTable"] = this.OperationTable;
            dataRow["OperationRowId"] = this.OperationRowId;
        }
    }
}
