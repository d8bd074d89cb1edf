namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using Kingdee.ERP.HRMS.Data;
	using Kingdee.ERP.HRMS.Common;
	using Kingdee.ERP.HRMS.BusinessFacade;
	using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

    #region 步骤活动类型
    /// <summary>
    /// 步骤活动类型
    /// </summary>
    public enum ActivityType
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal,
        /// <summary>
        /// 表单处理
        /// </summary>
        Application,
        /// <summary>
        /// 子流程
        /// </summary>
        Subflow,
        /// <summary>
        /// 循环
        /// </summary>
        Loop,
        /// <summary>
        /// 实施
        /// </summary>
        Implementation = Loop,
        /// <summary>
		/// 虚拟位置，仅供测试所用
		/// </summary>
		Route,
        /// <summary>
        /// 虚拟位置，仅供测试所用
        /// </summary>
        Dummy = Route
    } 
    #endregion


	/// <summary>
	/// 步骤实例执行方式
	/// </summary>
	public enum ActivityInstanceMode
	{
		/// <summary>
		/// 执行一次
		/// </summary>
		Once,
		/// <summary>
		/// 执行多次
		/// </summary>
		Multiple
	}
}
