namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 自动化模式
	/// </summary>
	public enum AutomationMode
	{
        /// <summary>
        /// 系统调用
        /// </summary>
        Automatic,
		/// <summary>
		/// 人为调用
		/// </summary>
        Manual
	}
}
