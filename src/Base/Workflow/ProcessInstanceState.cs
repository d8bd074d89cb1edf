namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 流程实例状态
	/// </summary>
	public enum ProcessInstanceState
	{
		/// <summary>
		/// 已创建
		/// </summary>
		Initiated = 0,
		/// <summary>
		/// 执行中
		/// </summary>
		Running = 1,
		Active = 2,
		
		/// <summary>
		/// 挂起
		/// </summary>
		Suspended = 3,
		/// <summary>
		/// 已终止
		/// </summary>
		Terminated = 4,
		/// <summary>
		/// 已完成
		/// </summary>
		Completed = 5
	}
}
