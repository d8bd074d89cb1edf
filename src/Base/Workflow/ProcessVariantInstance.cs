/*
 * Process-level variable instance. The DataRow constructor also reads ProcessInstId. The
 * definition is resolved through ProcessVariantFactory by DefinitionId. SetValue first appends an
 * entry to the owning process instance's data log, then hands the value to
 * ProcessVariantInstanceFactory for storage.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Language;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ProcessVariantInstance : VariantInstance
	{
		public Guid ProcessInstId;
		public ProcessVariantInstance()
		{
		}
		public ProcessVariantInstance(DataRow dataRow):base(dataRow)
		{
			//添加实例的Id
			DbUtils.GetValue(dataRow,"ProcessInstId",out ProcessInstId);
		}
		public ProcessVariant ProcessVariantDefinition
		{
			get
			{
				return ProcessVariantFactory.Instance.GetProcessVariant(DefinitionId);
			}
		}
		public override Variant Definition
		{
			get
			{
				return ProcessVariantDefinition;
			}
		}

		public override void SetValue(object value)
		{
			ProcessInstance processInst = ProcessInstanceFactory.Instance.GetProcessInstance(ProcessInstId);
			// The log entry pairs the localized label with the variable's name and the value
			// specs, and it is written before the value is stored.
			processInst.AddInstanceData(HRResource.GetResource("设置变量实例: ","009004025518") + Definition.Name, DateTime.Now, GetSpecs(value));
			ProcessVariantInstanceFactory.Instance.SetInstanceValue(this, value);
		}
	}
}
