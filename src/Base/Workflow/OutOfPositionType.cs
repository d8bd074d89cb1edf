namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 异动类型
    /// </summary>
    public enum OutOfPositionType
    {
        /// <summary>
        /// 内部调动
        /// </summary>
        InToUn = 1,

        /// <summary>
        /// 离岗关闭
        /// </summary>
        Dimission = 2,

        /// <summary>
        /// 离职关闭
        /// </summary>
        Fire = 3,

        /// <summary>
        /// 退休关闭
        /// </summary>
        Retire = 4
    }
}
