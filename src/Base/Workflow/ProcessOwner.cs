/*
 * Holds one process-owner record and converts it to and from a DataRow using the same four column
 * names in both directions, plus a static lookup of a Process through the shared ProcessFactory
 * instance.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ProcessOwner
    {

        public Guid ServiceID;
        public Guid ProcessID;
        public Guid OwnerID;
        public int OwnerType;

        public ProcessOwner() 
        {
        }
        /// <summary>
        /// Reads each column by name into its matching field.
        /// </summary>
        public ProcessOwner(DataRow dataRow)
        {

            DbUtils.GetValue(dataRow, "ServiceID", out ServiceID);
            DbUtils.GetValue(dataRow, "ProcessID", out ProcessID);
            DbUtils.GetValue(dataRow, "OwnerID", out OwnerID);
            DbUtils.GetValue(dataRow, "OwnerType", out OwnerType);
        }

        public static Process process(Guid ProcessId) {
            return ProcessFactory.Instance.GetProcess(ProcessId);    
        }


        /// <summary>
        /// The target row's table must already define all four columns.
        /// </summary>
        public virtual void CopyTo(DataRow dataRow)
        {

            dataRow["ServiceID"] = ServiceID;
            dataRow["ProcessID"] = ProcessID;
            dataRow["OwnerID"] = OwnerID;
            dataRow["OwnerType"] = OwnerType;

        }


    }
}
