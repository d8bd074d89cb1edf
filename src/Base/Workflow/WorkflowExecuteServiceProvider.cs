namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

	/// <summary>
	/// 工作流服务提供者
	/// </summary>
	public class WorkflowExecuteServiceProvider
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public WorkflowExecuteServiceProvider()
		{
		}

		/// <summary>
		/// 创建流程实例
		/// </summary>
		/// <param name="process"></param>
		/// <returns></returns>
		public ProcessInstance CreateProcessInstance(Process process)
		{
			return ProcessInstanceFactory.Instance.CreateProcessInstance(process);
		}

		/// <summary>
		/// 启动工作流
		/// </summary>
		/// <param name="processInst">流程实例</param>
		public void StartProcessInstance(ProcessInstance processInst)
		{
			processInst.Start(false);
		}
		
		/// <summary>
		/// 流程实例状态转移
		/// </summary>
		/// <param name="activityInst">活动</param>
		/// <returns>状态转移是否完成</returns>
		public bool Trans(ActivityInstance activityInst)
		{
			return activityInst.Trans();
		}

		/// <summary>
		/// 获取用户的工作任务
		/// </summary>
		/// <param name="user">用户</param>
		/// <returns>工作任务</returns>
		public WorkItemCollection GetWorkItems(User user)
		{
			return WorkItemFactory.Instance.GetUserAllWorkItemList(user);
		}
	}
}
