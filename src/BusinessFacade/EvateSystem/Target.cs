using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.EvateSystem
{
	/// <summary>An appraisal target (a BM_Target row), the item a score is given for.</summary>
	public class Target
	{
		public Guid ID { get; set; }

		/// <summary>The target with this id, or null when there is none.</summary>
		public static Target GetTarget(Guid targetId)
		{
			object id = DbUtils.RunScalarCommand("SELECT ID FROM BM_Target WHERE ID = ?", DbUtils.MakeGuidInParam("ID", targetId));
			if (id == null)
			{
				return null;
			}
			Target target = new Target();
			target.ID = DbUtils.GetGuidValue(id);
			return target;
		}
	}
}
