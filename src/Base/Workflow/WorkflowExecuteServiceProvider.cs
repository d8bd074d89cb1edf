/*
 * Wraps process creation, start and activity transition with the optional business handler of the
 * service that owns the process. Before creating an instance or transiting an activity it asks the
 * handler to check and turns a refusal into a WorkflowException carrying the handler's message;
 * after starting or transiting it lets the handler react. When no service is found, the handler is
 * null and the calls go straight to the factories and instances.
 */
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
			IBizInfoHandler handler = GetHandler(process);
			string message;
			// The check receives null as its second argument; creation is refused only when a
			// handler exists and its check fails.
			if (handler != null && !handler.CheckBeforeProcessInsCreated(process, null, out message))
			{
				throw new WorkflowException(message);
			}
			return ProcessInstanceFactory.Instance.CreateProcessInstance(process);
		}

		/// <summary>
		/// 启动工作流
		/// </summary>
		/// <param name="processInst">流程实例</param>
		public void StartProcessInstance(ProcessInstance processInst)
		{
			// The instance is started before the handler is told, so DoAfterProcessInsCreated sees
			// a started process.
			processInst.Start(false);
			IBizInfoHandler handler = GetHandler(processInst.Definition);
			if (handler != null)
			{
				handler.DoAfterProcessInsCreated(processInst);
			}
		}
		
		/// <summary>
		/// 流程实例状态转移
		/// </summary>
		/// <param name="activityInst">活动</param>
		/// <returns>状态转移是否完成</returns>
		public bool Trans(ActivityInstance activityInst)
		{
			ProcessInstance processInst = activityInst.ProcessInstance;
			IBizInfoHandler handler = GetHandler(processInst.Definition);
			string message;
			if (handler != null && !handler.CheckBeforeActivityInsTrans(processInst, activityInst, processInst.ProcessData, out message))
			{
				throw new WorkflowException(message);
			}
			// If Trans throws, neither after-hook is called.
			bool transited = activityInst.Trans();
			if (handler != null)
			{
				// Fetched again by Id so the completion check uses a fresh instance rather than
				// the one held before the transition; exactly one of the two hooks then runs.
				processInst = ProcessInstanceFactory.Instance.GetProcessInstance(processInst.Id);
				if (processInst.IsCompleted)
				{
					handler.DoAfterProcessComplate(processInst);
				}
				else
				{
					handler.DoAfterActivityInsTrans(processInst, activityInst);
				}
			}
			// A false result means the transition failed and the process instance was suspended.
			return transited;
		}

		/// <summary>
		/// 流程所属服务的业务处理类（无服务时为 null）
		/// </summary>
		private static IBizInfoHandler GetHandler(Process process)
		{
			// A process with no service yields null, which every caller checks before using the
			// handler.
			Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetService(process);
			return service == null ? null : service.BizInfoHandler;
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
