namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 步骤实例状态
	/// </summary>
	public enum ActivityInstanceState
	{
		/// <summary>
		/// 未激活
		/// </summary>
		Inactive = 0,
		/// <summary>
		/// 激活中
		/// </summary>
		Active = 1,
		/// <summary>
		/// 挂起
		/// </summary>
		Suspended = 2,
		/// <summary>
		/// 已完成
		/// </summary>
		Completed = 3
	}
}
