using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
	/// <summary>A talent request (RC_ReqApplication) with its requested positions (RC_ReqApplicationPosition); Status holds a ReqAppStatus value.</summary>
	public class ReqApplication
	{
		/// <summary>Loads the request; an id without a row gives an empty request whose Save changes nothing.</summary>
		public ReqApplication(Guid dataId)
		{
			ID = dataId;
			DataTable table;
			DbUtils.RunSelectCommand("SELECT Status FROM RC_ReqApplication WHERE ID = ?", out table, DbUtils.MakeGuidInParam("ID", dataId));
			if (table.Rows.Count > 0)
			{
				Status = DbUtils.GetInt32Value(table.Rows[0]["Status"]);
			}
		}

		public int Status { get; set; }

		public void Save()
		{
			DbUtils.RunCommand("UPDATE RC_ReqApplication SET Status = ? WHERE ID = ?",
				DbUtils.MakeInt32InParam("Status", Status), DbUtils.MakeGuidInParam("ID", ID));
		}

		public Guid ID { get; set; }

		/// <summary>Gives every requested position of the request this status.</summary>
		public static void UpdateReqPositionStatus(System.Guid reqAppId, int status)
		{
			DbUtils.RunCommand("UPDATE RC_ReqApplicationPosition SET Status = ? WHERE ReqAppID = ?",
				DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("ReqAppID", reqAppId));
		}
	}
}
