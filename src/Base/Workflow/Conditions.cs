namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 流程审批结果
    /// </summary>
    public enum Conditions
    {
        /// <summary>
        /// 全部（已办操作）
        /// </summary>
        All = 0,
        /// <summary>
        /// 同意
        /// </summary>
        Agree = 1,
       /// <summary>
       /// 不同意
       /// </summary>
        NoAgree = 2,
        /// <summary>
        /// 无
        /// </summary>
        None = -1
    }
}
