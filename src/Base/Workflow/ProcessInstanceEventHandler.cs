/*
 * Delegate for process instance callbacks that takes the instance and event arguments and returns
 * a bool.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	#region ProcessInstanceEventHandler
	public delegate bool ProcessInstanceEventHandler(ProcessInstance sender, ProcessInstanceEventArgs e);
	#endregion
}
