/*
 * Guards activity-instance operations in the workflow engine. Each check tests one condition on an
 * instance, activity or process instance. When the condition fails, the check passes a message and
 * false to the inherited ReturnOrException, and that call's result becomes the answer.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ActivityInstanceConstraint : WorkflowConstraint
	{
		public ActivityInstanceConstraint()
		{
		}

		public ActivityInstanceConstraint(bool isAllowedThrowException):base(isAllowedThrowException)
		{
		}

		public bool IsComplated(ActivityInstance instance)
		{
			if(instance.State == ActivityInstanceState.Completed)
				return true;
			return false;
		}

		public bool IsValidToCreateActivityInstance(Activity activity, ProcessInstance processInst)
		{
			// Because || short-circuits, ReturnOrException runs only when the activity refuses
			// another instance or the process instance is already over.
			return (activity.IsValidToMakeInstance(processInst) && (!processInst.IsOver))
				|| ReturnOrException("If Activity instanceMode is Once ,you can not create more than one ActivityInstance!", false);
		}

		public bool IsValidToTransite(ActivityInstance instance)
		{
			return (!instance.IsTransited) || ReturnOrException("ActivityInstance already transited.", false);
		}

		public bool IsValidToCreateWorkItem(ActivityInstance instance)
		{
			return (instance.State ==  ActivityInstanceState.Active) 
				|| ReturnOrException("ActivityInstance just at state Active to create workItem.", false);
		}

		public bool IsValidToComplete(ActivityInstance instance)
		{
			return (instance.State ==  ActivityInstanceState.Active)
				|| ReturnOrException("ActivityInstance already transited.", false);
		}
	}
}
