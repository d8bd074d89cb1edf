/*
 * A variant instance tied to an activity instance. It reads ActivityInstId from the data row on
 * top of the base fields. It resolves its definition through ActivityVariantFactory by
 * DefinitionId and hands value writes to ActivityVariantInstanceFactory.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;

	using Kingdee.ERP.HRMS.Data;

	public class ActivityVariantInstance : VariantInstance
	{
		public Guid ActivityInstId;

		public ActivityVariantInstance()
		{
		}

		public ActivityVariantInstance(System.Data.DataRow dataRow)
			: base(dataRow)
		{


			DbUtils.GetValue(dataRow, "ActivityInstId", out ActivityInstId);
		}

		public ActivityVariant ActivityVariantDefinition
		{
			get { return ActivityVariantFactory.Instance.GetActivityVariant(this.DefinitionId); }
		}

		public override Variant Definition
		{
			get { return ActivityVariantDefinition; }
		}

		public override void SetValue(object value)
		{
			ActivityVariantInstanceFactory.Instance.SetInstanceValue(this, value);
		}
	}
}
