using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
	/// <summary>A plan that fills a talent gap in stages (RC_RecruitPlan). ApproveStatus: 2 approved, 3 rejected or broken off.</summary>
	public class RecruitPlan
	{
		private Guid _id;

		/// <summary>Loads the plan; an id without a row gives an empty plan whose Save changes nothing.</summary>
		public RecruitPlan(Guid dataId)
		{
			_id = dataId;
			DataTable table;
			DbUtils.RunSelectCommand("SELECT ApproveStatus, ApproveDate FROM RC_RecruitPlan WHERE ID = ?", out table, DbUtils.MakeGuidInParam("ID", dataId));
			if (table.Rows.Count > 0)
			{
				ApproveStatus = DbUtils.GetInt32Value(table.Rows[0]["ApproveStatus"]);
				ApproveDate = DbUtils.GetDateTimeValue(table.Rows[0]["ApproveDate"]);
			}
		}

		public int ApproveStatus { get; set; }

		/// <summary>DateTime.MinValue when the plan has none.</summary>
		public DateTime ApproveDate { get; set; }

		public void Save()
		{
			DbUtils.RunCommand("UPDATE RC_RecruitPlan SET ApproveStatus = ?, ApproveDate = ? WHERE ID = ?",
				DbUtils.MakeInt32InParam("ApproveStatus", ApproveStatus), DbUtils.MakeInParam("ApproveDate", DbUtils.GetNullValue(ApproveDate)), DbUtils.MakeGuidInParam("ID", _id));
		}
	}
}
