namespace Kingdee.ERP.HRMS.Common
{
	/// <summary>
	/// State written into Wf_ProcessInstances.State when a service starts a process instance. The
	/// code treats State = 0 as a saved or voided application (ProcessManage.CancelStartProcess
	/// sets it, ProcessInstance looks drafts up by it), so a started instance is 1.
	/// </summary>
	public enum ProcessState
	{
		Enabled = 1
	}
}
