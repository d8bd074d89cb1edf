/*
 * Wraps one RC_HRPlanPosition row so a caller can change its approval status and write it back
 * with Save.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
	/// <summary>A position line of a yearly HR plan (RC_HRPlanPosition).</summary>
	public class HRPlanPosition
	{
		private Guid _id;

		/// <summary>
		/// The row must carry ID and ApproveStatus columns; the query in HRPlanPositionCollection
		/// supplies both.
		/// </summary>
		internal HRPlanPosition(DataRow row)
		{
			_id = DbUtils.GetGuidValue(row["ID"]);
			ApproveStatus = DbUtils.GetInt32Value(row["ApproveStatus"]);
		}

		public int ApproveStatus { get; set; }

		public void Save()
		{
			DbUtils.RunCommand("UPDATE RC_HRPlanPosition SET ApproveStatus = ? WHERE ID = ?",
				DbUtils.MakeInt32InParam("ApproveStatus", ApproveStatus), DbUtils.MakeGuidInParam("ID", _id));
		}
	}
}
