/*
 * Reads the position lines whose PlanID matches the given plan once, when the collection is made,
 * and hands them out as HRPlanPosition objects through enumeration; later database changes are not
 * seen.
 */
using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
	/// <summary>The position lines of one yearly HR plan, read when the collection is made.</summary>
	public class HRPlanPositionCollection : System.Collections.IEnumerable
	{
		private readonly ArrayList _items = new ArrayList();

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		public HRPlanPositionCollection(Guid dataId)
		{
			DataTable table;
			// A plan without position lines gives an empty collection.
			DbUtils.RunSelectCommand("SELECT ID, ApproveStatus FROM RC_HRPlanPosition WHERE PlanID = ?", out table, DbUtils.MakeGuidInParam("PlanID", dataId));
			foreach (DataRow row in table.Rows)
			{
				_items.Add(new HRPlanPosition(row));
			}
		}
	}
}
