using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
	/// <summary>Status of a talent request and its positions: the values WorkflowWebUtils writes into ReqApplication.Status (1 approved, 3 rejected).</summary>
	public enum ReqAppStatus
	{
		Rejected = 3,
		Approved = 1
	}
}
