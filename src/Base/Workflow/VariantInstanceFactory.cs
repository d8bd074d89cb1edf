/*
 * Abstract factory that yields a VariantInstance by id or from a data row.
 */
using System;
using System.Data;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public abstract class VariantInstanceFactory
	{
		public abstract VariantInstance GetVariantInstance(Guid variantInstanceId);
		public abstract VariantInstance GetVariantInstance(DataRow dataRow);
	}
}
