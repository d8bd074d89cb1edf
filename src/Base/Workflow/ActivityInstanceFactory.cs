/*
 * Reads and writes workflow rows through the DbInfo helper. ActivityInstanceFactory covers the
 * steps running inside process instances and the users who acted on them, and TransitionFactory
 * covers the links between steps of a process definition. Each class is a lazily created singleton
 * reached through Instance. Reads use SQL with unnamed ? placeholders and wrap the resulting
 * DataTable in a domain object or collection. Writes go through a rule service, and every create
 * call reads the new row back by the Guid the service returns, so the caller gets the stored
 * state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Kingdee.ERP.HRMS.Data;

using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
namespace Kingdee.ERP.HRMS.Base.Workflow 
{
	/// <summary>
	/// ActivityInstanceFactory 的摘要说明。
	/// </summary>
	public class ActivityInstanceFactory
	{
		private static ActivityInstanceFactory _instance;

		/// <summary>
		/// Created on first access and reused afterwards. The constructor is private, so this
		/// property is the only way to get an instance.
		/// </summary>
		public static ActivityInstanceFactory Instance 
		{
			get 
			{
				if(_instance == null) 
				{
					_instance = new ActivityInstanceFactory();
				}
				return _instance;
			}

		}

		/// <summary>
		/// Shared by all callers. It holds only the column layout and is never handed out directly.
		/// </summary>
		private static DataTable __dt;

		private ActivityInstanceFactory()
		{

		}

		/// <summary>
		/// Builds the column list once, then returns Clone(), which copies the columns but no rows.
		/// Callers can fill their copy without touching the shared template.
		/// </summary>
		public DataTable SchemaTable 
		{
			get 
			{
			
				lock(this)
				{
				if (__dt == null) 
				{
					__dt = new DataTable();
					
					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("DefinitionId", typeof(object));
					__dt.Columns.Add("ProcessInstId", typeof(object));
					__dt.Columns.Add("InstanceData",typeof(object));
					__dt.Columns.Add("FormData",typeof(object));
					__dt.Columns.Add("State", typeof(object));
					__dt.Columns.Add("CreationTime",typeof(object));

				}
				}
				return __dt.Clone();
			}
		}
		
		/// <summary>
		/// Returns null rather than throwing when no row matches the Id, and only the first row is
		/// used.
		/// </summary>
		public ActivityInstance GetActivityInstance(Guid Id)
		{
          string sqlText = @"
					SELECT * 
						FROM Wf_ActivityInstances 
							WHERE Id = ?
				";

			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("Id", Id));
			if (dt.Rows.Count == 0)
				return null;

			return new ActivityInstance(dt.Rows[0]);			
		}

		/// <summary>
		/// Unlike GetActivityInstance, a missing row is an error here: a null scalar throws. The
		/// stored integer is cast straight to ActivityInstanceState, so the column holds the enum's
		/// numeric values.
		/// </summary>
		public ActivityInstanceState GetActivityInstanceState(Guid Id)
		{
          string sqlText = @"
					SELECT State 
						FROM Wf_ActivityInstances 
							WHERE Id = ?
				";

			DbInfo db = new DbInfo();
			object value = db.RunScalarCommand(sqlText, DbUtils.MakeGuidInParam("Id", Id));
				
			if(value == null)
				throw (new Exception("Can't find the activity instance"));

			return (ActivityInstanceState)DbUtils.GetInt32Value(value);
		}

		/// <summary>
		/// When one step ran several times in the same process instance, ordering by CreationTime
		/// makes this return the earliest run. The list overload taking an Activity returns all of
		/// them.
		/// </summary>
		public ActivityInstance GetActivityInstance(ProcessInstance procInst, Activity activity)
		{
          string sqlText = @"
					SELECT * 
						FROM Wf_ActivityInstances 
							WHERE ProcessInstId = ?
								AND DefinitionId = ?
						ORDER BY CreationTime
				";

			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("ProcessInstId", procInst.Id),
									DbUtils.MakeGuidInParam("DefinitionId", activity.Id));
			if (dt.Rows.Count == 0)
				return null;

			return new ActivityInstance(dt.Rows[0]);			
		}

		/// <summary>
		/// True once at least one transition instance starts from this step instance. The count
		/// comes back boxed and is cast directly to int.
		/// </summary>
		public bool IsTransited(ActivityInstance instance)
		{
          string sqlText = @"
					SELECT count(*) 
						FROM Wf_TransitionInstances 
							WHERE FromActivityInstId = ?
				";

			DbInfo db = new DbInfo();
			int ret = (int)db.RunScalarCommand(sqlText, 
				DbUtils.MakeGuidInParam("FromActivityInstId", instance.Id));

			return ret>0;
		}

		/// <summary>
		/// Removal is delegated to the rule service, and this class runs no delete SQL of its own.
		/// </summary>
		public void RemoveActivityInstance(Guid Id)
		{
			WorkflowExecuteRuleService ser = new WorkflowExecuteRuleService();
			ser.DropActivityInstance(Id);
		}

		public void RemoveActivityInstance(string Ids)
		{
			WorkflowExecuteRuleService ser = new WorkflowExecuteRuleService();
			ser.DropActivityInstance(Ids);
		}

		/// <summary>
		/// All step instances of one process instance, oldest first.
		/// </summary>
		public ActivityInstanceCollection GetActivityInstanceList(ProcessInstance processInst)
		{   
          string sqlText = @"
					SELECT * 
						FROM Wf_ActivityInstances 
							WHERE ProcessInstId = ?
								Order by CreationTime								

				";

			DbInfo db = new DbInfo();
			DataTable dt;
			db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("ProcessInstId", processInst.Id));
			
			return new ActivityInstanceCollection(dt);
		}

		
		/// <summary>
		/// Gets the steps the user either acted on directly (Wf_ActivityInstanceActors) or took
		/// part in through a work item (Wf_WorkItemParticipants). AND binds tighter than OR, so the
		/// condition reads as (actor match and process match) or id in the subquery, and the
		/// subquery repeats the process filter itself. Unlike the other lists, results come newest
		/// first.
		/// </summary>
		public ActivityInstanceCollection GetActivityInstanceList(ProcessInstance processInst, User actor)
		{   
          string sqlText = @"
			select b.* From Wf_ActivityInstances b
					inner join Wf_ProcessInstances a ON a.Id = b.ProcessInstID
					inner join Wf_ActivityInstanceActors c ON b.id=c.ActivityInstId 
					
				Where c.ActorId= ? and b.ProcessInstID= ?
					or B.id in (
			select b.id From Wf_ActivityInstances b
					inner join Wf_ProcessInstances a ON a.Id = b.ProcessInstID
					inner join Wf_WorkItems d ON b.id=d.ActivityInstId
					inner join Wf_WorkItemParticipants e ON d.id=e.WorkItemId
					
				Where e.ParticipantId= ? and b.ProcessInstID= ?
					
)
				Order by b.CreationTime desc								
				";

			DbInfo db = new DbInfo();
			DataTable dt;
			// Each ? is unnamed, so the values follow the order of the placeholders in the SQL:
			// user, process, user, process.
			db.RunSelectCommand(sqlText, out dt,
				DbUtils.MakeGuidInParam("ActorId", actor.ID), 
				DbUtils.MakeGuidInParam("ProcessInstId", processInst.Id),
				DbUtils.MakeGuidInParam("ActorId", actor.ID),
				DbUtils.MakeGuidInParam("ProcessInstId", processInst.Id)
				);
			
			return new ActivityInstanceCollection(dt);
		}

		/// <summary>
		/// Every run of one step definition within the process instance, oldest first. This is
		/// useful for steps that were entered more than once.
		/// </summary>
		public ActivityInstanceCollection GetActivityInstanceList(ProcessInstance processInst,
																  Activity activity)
		{   
			string sqlText = @"
					SELECT * 
						FROM Wf_ActivityInstances 
							WHERE ProcessInstId = ? and DefinitionId=?
							Order by CreationTime								
				";

			DbInfo db = new DbInfo();
			DataTable dt;
			db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("ProcessInstId", processInst.Id),
									DbUtils.MakeGuidInParam("DefinitionId", activity.Id));
			
			return new ActivityInstanceCollection(dt);
		}

		public ActivityInstanceCollection GetActivityInstanceList(ProcessInstance processInst,
																  params ActivityInstanceState[] states)
		{   
          // The state filter is not passed as a parameter. Instead, the enum values are appended
          // to the SQL text as integers.
          string sqlText = @"
					SELECT * 
						FROM Wf_ActivityInstances 
							WHERE ProcessInstId = ? and State in (
				";
			
			DbInfo db = new DbInfo();
			DataTable dt;

			// isFirst becomes true after the first value is written, and from then on a comma goes
			// before each value. For example, two states with values 1 and 3 give "State in (1,3".
			// At least one state must be passed for the list to hold anything.
			bool isFirst = false;
			foreach(ActivityInstanceState state in states)
			{
				if (isFirst)
					sqlText += ",";
				
				sqlText += ((int)state).ToString();
				isFirst = true;
			}

			// Closes the IN list and adds the ordering, so the example becomes "State in (1,3)
			// Order by CreationTime".
			sqlText += ") Order by CreationTime								";

            db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("ProcessInstId", processInst.Id));
			
			return new ActivityInstanceCollection(dt);
		}

		/// <summary>
		/// Covers all process instances that used this step definition, oldest first.
		/// </summary>
		public ActivityInstanceCollection GetActivityInstanceList(Activity activity)
		{   
          string sqlText = @"
					SELECT * 
						FROM Wf_ActivityInstances 
							WHERE  DefinitionId=?
							Order by CreationTime								
				";

			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("DefinitionId", activity.Id));			
			return new ActivityInstanceCollection(dt);
		}

		/// <summary>
		/// Refuses to add a step to a process instance that is already over. The service returns
		/// the new id, and the row is read back so the returned object reflects what was stored.
		/// </summary>
		public ActivityInstance CreateActivityInstance(Activity activity,
											ProcessInstance processInst,string instanceData)
		{
			if (processInst.IsOver)
			{
				throw new WorkflowException("If Activity instanceMode is Once ,you can not create more than one ActivityInstance!");
			}

			//prepare data and call the rule in the enactment system
			WorkflowExecuteRuleService ser = new WorkflowExecuteRuleService();
			Guid id = ser.CreateActivityInstance(
					activity.Id, 
					processInst.Id,
					instanceData,
					0);

			return GetActivityInstance(id);
		}

		/// <summary>
		/// Only the id and the string reach the service, so the passed ActivityInstance object
		/// keeps its old data until it is read again.
		/// </summary>
		public void SetInstanceData(ActivityInstance instance, string instanceData) 
		{
			WorkflowExecuteRuleService ser = new WorkflowExecuteRuleService();
			ser.SetActivityInstanceData(instance.Id, instanceData);
		}

		public void SetFormData(ActivityInstance instance, string formData) 
		{
			WorkflowExecuteRuleService ser = new WorkflowExecuteRuleService();
			ser.SetActivityInstanceFormData(instance.Id, formData);
		}

		/// <summary>
		/// Records the user as an actor. For a start step it also sets the process instance
		/// initiator, and the value stored there is the ID of user.Owner rather than of the user
		/// itself.
		/// </summary>
		public void AddActorToActivityInstance(ActivityInstance activityInst, 
												User user)
		{
			WorkflowExecuteRuleService ser = new WorkflowExecuteRuleService();
			ser.AddActorToActivityInstance(
				activityInst.Id, 
				user.ID); 

			// add the orginator to processInst, if it is starting activity
			if (activityInst.Definition.IsStartActivity) 
			{
				ser.SetProcessInstanceInitiator(
					activityInst.ProcessInstanceId,
					user.Owner.ID);
			}
		}

		/// <summary>
		/// Resolves actor ids to full user rows through a subquery. A user listed twice as an actor
		/// appears once, because IN matches each HRMS_Users row at most once.
		/// </summary>
		public UserCollection GetActivityInstanceActors(ActivityInstance activityInst)
		{
          string sqlText = @"
					SELECT * 
						FROM HRMS_Users 
							WHERE  ID IN (
											SELECT ActorId
												FROM Wf_ActivityInstanceActors
													WHERE ActivityInstId = ?
									 )
				";

			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
					                DbUtils.MakeGuidInParam("ActivityInstId", activityInst.Id));

			return new UserCollection(dt);			
		}

	}


	/// <summary>
	/// Follows the same lazy singleton pattern as ActivityInstanceFactory. Here the schema template
	/// is an instance field, but there is still only one copy because only one instance exists.
	/// </summary>
	public class TransitionFactory 
	{
		private static TransitionFactory _instance;

		public static TransitionFactory Instance 
		{
			get 
			{
				if(_instance == null) 
				{
					_instance = new TransitionFactory();
				}
				return _instance;
			}
		}

		private DataTable __dt;

		public DataTable SchemaTable 
		{
			get 
			{
			
				lock(this)
				{
				if (__dt == null) 
				{
					__dt = new DataTable();
					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("ProcessId", typeof(object));
					__dt.Columns.Add("Layout",typeof(object));
					__dt.Columns.Add("Name",typeof(object));
					__dt.Columns.Add("Description",typeof(object));
					__dt.Columns.Add("FromActivity", typeof(object));
					__dt.Columns.Add("ToActivity", typeof(object));

				}
				}
				return __dt.Clone();
			}
		}

		/// <summary>
		/// All transitions defined for a process, with no ordering applied.
		/// </summary>
		public TransitionCollection GetTransitionList(Process process)
		{
          string sqlText = @"
					SELECT * 
						FROM Wf_Transitions 
							WHERE ProcessId = ?
				";

			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("ProcessId", process.Id));

			return new TransitionCollection(dt);
		}

		private TransitionFactory()
		{

		}

		/// <summary>
		/// Returns null when no row has the given Id.
		/// </summary>
		public Transition GetTransition(Guid Id)
		{
          string sqlText = @"
					SELECT * 
						FROM Wf_Transitions 
							WHERE Id = ?
				";

			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
				                  DbUtils.MakeGuidInParam("Id", Id));

			if (dt.Rows.Count == 0)
				return null;

			return new Transition(dt.Rows[0]);			
		}

		/// <summary>
		/// The transitions that lead into the given step.
		/// </summary>
		public TransitionCollection GetPreTransitions(Activity activity)
		{
          string sqlText = @"
					SELECT * FROM Wf_Transitions 
							WHERE ToActivityId = ?
				";

			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
                                    DbUtils.MakeGuidInParam("ToActivityId", activity.Id));

			return new TransitionCollection(dt);
		}

		/// <summary>
		/// The transitions that leave the given step, matched on FromActivityId.
		/// </summary>
		public TransitionCollection GetPostTransitions(Activity activity)
		{
          string sqlText = @"
					SELECT * FROM Wf_Transitions 
							WHERE FromActivityId = ?
				";

			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("ToActivityId", activity.Id));

			return new TransitionCollection(dt);
		}

		/// <summary>
		/// The outgoing transitions flagged IsBackTransition = 1, such as those made by
		/// CreateBackTransition or by the overload called with true.
		/// </summary>
		public TransitionCollection GetBackTransitions(Activity activity)
		{
          string sqlText = @"
					SELECT * FROM Wf_Transitions 
							WHERE FromActivityId = ?
								AND IsBackTransition = 1
				";


			DbInfo db = new DbInfo();
			DataTable dt;
            db.RunSelectCommand(sqlText, out dt,
									DbUtils.MakeGuidInParam("ToActivityId", activity.Id));

			return new TransitionCollection(dt);
		}

		/// <summary>
		/// Loads the transition first because the release check needs its Process.
		/// </summary>
		public void RemoveTransition(Guid Id)
		{
			Transition transition = GetTransition(Id);
			if (transition == null)
			{
				throw new WorkflowException("transition not found: " + Id.ToString());
			}
			RemoveTransition(transition);
		}

		/// <summary>
		/// The released-process check comes first, so nothing is touched when the change is
		/// refused. DoPreUpdateProcess then runs before the transition is dropped.
		/// </summary>
		public void RemoveTransition(Transition transition)
		{
			Process process = transition.Process;
			
			if (!WorkflowUtils.IsAllowedUpdate(process))
				throw new WorkflowException("can not alter the released process.");	
			
			WorkflowUtils.DoPreUpdateProcess(process);

			WorkflowEnactmentRuleService ser = new WorkflowEnactmentRuleService();
			ser.DropTransition(transition.Id);
		}

		/// <summary>
		/// Takes comma-separated Guid strings and removes them one at a time, and each removal goes
		/// through the release check. For "a,b", two separate removals run. A piece that is not a
		/// valid Guid makes the Guid constructor throw a FormatException, and any transitions
		/// earlier in the list stay removed.
		/// </summary>
		public void RemoveTransition(string transitionids)
		{
			string[] ids;
			int i;
			ids=transitionids.Split(',');
			for(i=0;i<ids.Length;i++)
			{
				RemoveTransition(new System.Guid(ids[i]));
			}
		}

		/// <summary>
		/// Uses the same guard order as RemoveTransition: refuse released processes, run the
		/// pre-update step, create through the service, then read the row back by its new id.
		/// </summary>
		public Transition CreateTransition(Process process, Activity from, Activity to, 
											string name, string layout, string desc)
		{
			if (!WorkflowUtils.IsAllowedUpdate(process))
				throw new WorkflowException("can not alter the released process.");	
			
			WorkflowUtils.DoPreUpdateProcess(process);

			Guid Id;
			WorkflowEnactmentRuleService ser = new WorkflowEnactmentRuleService();
			// call the rule in the enactment system
			Id = ser.CreateTransition(from.Id, to.Id, 
									process.Id, name, layout, desc);

			return GetTransition(Id);
		}

		/// <summary>
		/// Identical to the plain overload, except that true is passed as the back-transition flag.
		/// </summary>
		public Transition CreateBackTransition(Process process, Activity from, Activity to, 
			string name, string layout, string desc)
		{
			if (!WorkflowUtils.IsAllowedUpdate(process))
				throw new WorkflowException("can not alter the released process.");	
			
			WorkflowUtils.DoPreUpdateProcess(process);

			Guid Id;
			WorkflowEnactmentRuleService ser = new WorkflowEnactmentRuleService();
			// call the rule in the enactment system
			Id = ser.CreateTransition(from.Id, to.Id, 
				process.Id, name, layout, desc,true);

			return GetTransition(Id);
		}

		/// <summary>
		/// Passes the caller's flag through, so one method can create both forward and back links.
		/// </summary>
		public Transition CreateTransition(Process process, Activity from, Activity to, 
			string name, string layout, string desc,bool isBackTransition)
		{
			if (!WorkflowUtils.IsAllowedUpdate(process))
				throw new WorkflowException("can not alter the released process.");	
			
			WorkflowUtils.DoPreUpdateProcess(process);

			Guid Id;
			WorkflowEnactmentRuleService ser = new WorkflowEnactmentRuleService();
			// call the rule in the enactment system
			Id = ser.CreateTransition(from.Id, to.Id, 
				process.Id, name, layout, desc,isBackTransition);

			return GetTransition(Id);
		}

		/// <summary>
		/// The service builds the transition from the XML node. This method only adds the release
		/// guard, the pre-update step and the read-back.
		/// </summary>
		public Transition CreateTransition(Process process,System.Xml.XmlNode node)
		{
			if (!WorkflowUtils.IsAllowedUpdate(process))
				throw new WorkflowException("can not alter the released process.");	
			
			WorkflowUtils.DoPreUpdateProcess(process);

			Guid Id;
			WorkflowEnactmentRuleService ser = new WorkflowEnactmentRuleService();
			// call the rule in the enactment system
			Id = ser.CreateTransition(process.Id,node);

			return GetTransition(Id);
		}
	}
}
