/*
 * Declares a serializable delegate that takes an activity instance and its event arguments and
 * returns a bool.
 */
using System.Web.UI.WebControls;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;

	#region ActivityInstanceEventHandler
	[Serializable]
	public delegate bool ActivityInstanceEventHandler(ActivityInstance sender, ActivityInstanceEventArgs e);
	#endregion
}
