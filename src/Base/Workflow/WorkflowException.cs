using System;

namespace Kingdee.ERP.HRMS.Base.Workflow
{

    /// <summary>
    /// 工作流异常
    /// </summary>
    public class WorkflowException : Exception
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkflowException()
        { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message">异常信息</param>
        public WorkflowException(string message) : base(message) { }
    }
}
