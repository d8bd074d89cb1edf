namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 转向线类型
	/// </summary>
	public enum TransitionKind
	{
		/// <summary>
		/// 普通
		/// </summary>
		Regular,
		
		/// <summary>
		/// 循环开始
		/// </summary>
		LoopBegin,
		/// <summary>
		/// 循环结束
		/// </summary>
		LoopEnd,
	}
}
