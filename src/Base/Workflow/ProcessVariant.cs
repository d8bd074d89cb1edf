/*
 * Extends Variant with the ID of the process it belongs to, read from and written back to a data
 * row's ProcessId column, and resolves the full Process on demand.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ProcessVariant : Variant
    {
        public Guid ProcessId;

        public ProcessVariant(DataRow dataRow)
            : base(dataRow)
        {
            DbUtils.GetValue(dataRow, "ProcessId", out ProcessId);
        }

        public Process Process
        {
            get
            {
                // The process is fetched through ProcessFactory on every access and is not cached
                // in this object.
                return ProcessFactory.Instance.GetProcess(ProcessId);
            }
        }    

         public override void CopyTo(DataRow dataRow)
        {
            base.CopyTo(dataRow);

            dataRow["ProcessId"] = ProcessId;
        }
    }
}
