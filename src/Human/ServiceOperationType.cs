namespace Kingdee.ERP.HRMS.Human
{
    /// <summary>
    /// 业务操作方式
    /// </summary>
    public enum ServiceOperationType
    {
        /// <summary>
        /// 不使用流程
        /// </summary>
        IsNotUseWorkflow = 0,

        /// <summary>
        /// 使用流程
        /// </summary>
        IsUseWorkflow = 1,

        /// <summary>
        /// 两者皆可
        /// </summary>
        IsUseBoth = 2
    }
}
