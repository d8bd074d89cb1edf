namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using Kingdee.ERP.HRMS.Data;
	using Kingdee.ERP.HRMS.Common;
	using Kingdee.ERP.HRMS.BusinessFacade;
	using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

    /// <summary>
    /// 代理状态
    /// </summary>
    public enum ProxyStatus
    {
        /// <summary>
        /// 计划，指代理计划
        /// </summary>
        Planning,
        /// <summary>
        /// 已执行一次代理
        /// </summary>
        Started,
        /// <summary>
        /// 停止代理，满足StepProxy.Stop()条件
        /// </summary>
        Stopped,
        /// <summary>
        /// 代理超时，流程实例已经过截止时间
        /// </summary>
        Expired
    }

}
