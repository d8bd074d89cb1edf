namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	///工作项的状态
	/// </summary>
	public enum WorkItemStatus
	{
		/// <summary>
		/// 未读
		/// </summary>
		UnReade=0,

		/// <summary>
		/// 已读
		/// </summary>
		Read=1,

		/// <summary>
		/// 已操作
		/// </summary>
		Acted=2

	}
}
