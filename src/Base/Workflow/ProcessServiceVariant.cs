/*
 * Workflow variant that also carries a ServiceID column. The constructor reads it after the base
 * fields, CopyTo writes the base fields and then ServiceID, and process fetches a process by ID
 * from ProcessFactory.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ProcessServiceVariant: Variant
	{
		public Guid ServiceID;//对应kingdee_hr_Service表中的ID

        public ProcessServiceVariant(DataRow dataRow):base(dataRow)
		{
			DbUtils.GetValue(dataRow,"ServiceID",out ServiceID);
		}

		public static Process process(Guid ProcessId)
		{
			ProcessFactory processFactory = ProcessFactory.Instance;
			return  processFactory.GetProcess(ProcessId);
		}

		public override void CopyTo(System.Data.DataRow dataRow)
		{
			base.CopyTo (dataRow);
			dataRow["ServiceID"] = ServiceID;
		}

	}
}
