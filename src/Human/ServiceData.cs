/*
 * Maps one stored service request row (process instance, service, applicant, begin time, location,
 * status, linked data id) to an entry object and back. The constructor reads each column through
 * DbUtils.GetValue, and CopyTo writes the same eight columns into a row. The service, process
 * instance, process definition and detail list are looked up through factory singletons on every
 * property access. SetStatus updates the in-memory status, then hands it to the data factory.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Human
{
    public class ServiceData : IEntry
    {
        public readonly Guid Id;
        public readonly Guid ProcInstId;
        public readonly Guid ServiceId;
        public readonly Guid ApplicantId;
        public readonly DateTime BeginTime;
        public readonly string Location;
        /// <summary>
        /// Status is the only writable field; change it through SetStatus so the factory is told as
        /// well.
        /// </summary>
        public Int32 Status;
        public readonly Guid DataId;
        public ServiceData(DataRow dataRow)
        {
            DbUtils.GetValue(dataRow, "Id", out Id);
            DbUtils.GetValue(dataRow, "ProcInstId", out ProcInstId);
            DbUtils.GetValue(dataRow, "ServiceId", out ServiceId);
            DbUtils.GetValue(dataRow, "ApplicantId", out ApplicantId);
            DbUtils.GetValue(dataRow, "BeginTime", out BeginTime);
            DbUtils.GetValue(dataRow, "Location", out Location);
            DbUtils.GetValue(dataRow, "Status", out Status);
            DbUtils.GetValue(dataRow, "DataId", out DataId);
        }

        public void CopyTo(DataRow dataRow)
        {
            // These are the columns the constructor reads, so a row copied here can be read back
            // into an equal object.
            dataRow["Id"] = Id;
            dataRow["ProcInstId"] = ProcInstId;
            dataRow["ApplicantId"] = ApplicantId;
            dataRow["ServiceId"] = ServiceId;
            dataRow["BeginTime"] = BeginTime;
            dataRow["Location"] = Location;
            dataRow["Status"] = Status;
            dataRow["DataId"] = DataId;
        }

        public Service Service
        {
            get
            {
                return ServiceFactory.Instance.GetService(ServiceId);
            }
        }

        public Kingdee.ERP.HRMS.Base.Workflow.ProcessInstance ProcessInstance
        {
            get
            {
                return ProcessInstanceFactory.Instance.GetProcessInstance(ProcInstId);
            }
        }

        public ServiceDataDetailCollection Details
        {
            get
            {
                return ServiceDataFactory.Instance.GetServiceDataDetailList(this);
            }
        }

        public Kingdee.ERP.HRMS.Base.Workflow.Process Process
        {
            get
            {
                // Each read goes through ProcessInstance, so it first does a process-instance
                // lookup by ProcInstId.
                return ProcessInstance.Definition;
            }
        }

        /// <summary>
        /// Explicit implementation, so Id shows as ID only when the object is typed as IEntry.
        /// </summary>
        Guid IEntry.ID
        {
            get
            {
                return Id;
            }
        }


        public void SetStatus(int value)
        {
            // The field is set first, so the object passed to the factory already carries the new
            // status.
            Status = value;
            ServiceDataFactory.Instance.SetStatus(this, value);
        }
    }
}
