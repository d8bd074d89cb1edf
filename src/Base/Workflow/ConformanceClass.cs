namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 符合类型
	/// </summary>
	public enum ConformanceClass
	{
		/// <summary>
		/// 阻塞
		/// </summary>
		FullBlocked,
		/// <summary>
		/// 无阻塞
		/// </summary>
		LoopBlocked,
		/// <summary>
		/// 非阻塞
		/// </summary>
		NonBlocked
	}
}
