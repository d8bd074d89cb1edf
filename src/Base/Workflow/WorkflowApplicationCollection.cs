namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 工作流应用集合
	/// </summary>
	public class WorkflowApplicationCollection
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public WorkflowApplicationCollection()
		{
			throw new WorkflowException("To be supplied.");
		}
	}
}
