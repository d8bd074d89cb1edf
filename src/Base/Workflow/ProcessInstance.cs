/*
 * Represents one workflow process instance backed by a Wf_ProcessInstances row and drives its
 * lifecycle. Initiate moves it to Initiated, Start moves it to Running, Suspend and Resume switch
 * between Suspended and Running, and Complete or Terminate end it. Each lifecycle call appends an
 * Operation entry to the instance's XML operation log and raises an event through a lazily created
 * EventHandlerList, which some of the calls let a handler veto. Most calls also update related
 * activity instances through ActivityInstanceFactory, then persist the new state through SetState,
 * which also refreshes the cached state. Some properties load a column once and cache it, while
 * others query the database on every access; the remaining methods run direct SQL for lookups,
 * inserts and updates, and ToXml exports header and body.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.ERP.HRMS.Xml;
using Kingdee.ERP.HRMS.Data.DataAccess;
using Kingdee.ERP.HRMS.Base.Workflow.Model;
using Kingdee.ERP.HRMS.BusinessFacade.DataAccess;
using Kingdee.ERP.HRMS.BusinessFacade.BusinessEntity;
using Kingdee.ERP.HRMS.Workflow.Enactment;
using Kingdee.Erp.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.Business.BizService;
using Kingdee.ERP.HRMS.BusinessFacade.Business;

namespace Kingdee.ERP.HRMS.Base.Workflow 
{
	/// <summary>
	/// Summary description for ProcessInstance.
	/// </summary>
	[Serializable]
	public class ProcessInstance : IEntry
	{
		#region Event Handler...
		/// <summary>
		/// Keys into the EventHandlerList; each event is stored under the identity of its own
		/// static object, so the keys must stay distinct.
		/// </summary>
		private static readonly object EventInit = new object();
		private static readonly object EventStart = new object();
		private static readonly object EventSuspend = new object();
		private static readonly object EventResume = new object();
		private static readonly object EventComplete = new object();
		private static readonly object EventTerminate = new object();
		private static readonly object EventActive = new object();

		/// <summary>
		/// All the events in the <see cref="ProcessInstance"/> class.
		/// </summary>
		private EventHandlerList _events;

		/// <summary>
		/// Adds a StartEvent event handler to the <see cref="ProcessInstance"/> class.
		/// </summary>
		public event ProcessInstanceEventHandler StartEvent
		{
			// Subscribing creates the handler list on first use through the Events property.
			add { Events.AddHandler(EventStart, value); }
			remove { Events.RemoveHandler(EventStart, value); }
		}

		/// <summary>
		/// Adds a ActiveEvent event handler to the <see cref="ProcessInstance"/> class.
		/// </summary>
		public event ProcessInstanceEventHandler ActiveEvent
		{
			add { Events.AddHandler(EventActive, value); }
			remove { Events.RemoveHandler(EventActive, value); }
		}

		/// <summary>
		/// Adds a SuspendEvent event handler to the <see cref="ProcessInstance"/> class.
		/// </summary>
		public event ProcessInstanceEventHandler SuspendEvent
		{
			add { Events.AddHandler(EventSuspend, value); }
			remove { Events.RemoveHandler(EventSuspend, value); }
		}

		/// <summary>
		/// Adds a ResumeEvent event handler to the <see cref="ProcessInstance"/> class.
		/// </summary>
		public event ProcessInstanceEventHandler ResumeEvent
		{
			add { Events.AddHandler(EventResume, value); }
			remove { Events.RemoveHandler(EventResume, value); }
		}

		/// <summary>
		/// Gets the list of event handler delegates for this instance.
		/// </summary>
		private EventHandlerList Events
		{
			get
			{
				// Created only when a handler is added; the On* methods read _events directly, so
				// raising an event never allocates the list.
				if (_events == null)
					_events = new EventHandlerList();
				return _events;
			}
		}

		/// <summary>
		/// Returns false only when a handler is registered and returns false. With several
		/// subscribers, the multicast delegate returns only the last handler's result, so an
		/// earlier handler's false is lost. With no list or no handler it returns true.
		/// </summary>
		private bool OnInit(ProcessInstanceEventArgs e)
		{
			if (_events != null)
			{
				ProcessInstanceEventHandler handler = _events[EventInit] as ProcessInstanceEventHandler;
				if (handler != null && !handler(this, e))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Same veto rule as OnInit. Start stops before creating any activity instance or changing
		/// state when this returns false.
		/// </summary>
		private bool OnStart(ProcessInstanceEventArgs e)
		{
			if (_events != null)
			{
				ProcessInstanceEventHandler handler = _events[EventStart] as ProcessInstanceEventHandler;
				if (handler != null && !handler(this, e))
					return false;
			}
			return true;
		}

		private bool OnActive(ProcessInstanceEventArgs e)
		{
			if (_events != null)
			{
				ProcessInstanceEventHandler handler = _events[EventActive] as ProcessInstanceEventHandler;
				if (handler != null && !handler(this, e))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Complete calls this but does not check the result, so a false from a handler does not
		/// stop completion.
		/// </summary>
		private bool OnComplete(ProcessInstanceEventArgs e)
		{
			if (_events != null)
			{
				ProcessInstanceEventHandler handler = _events[EventComplete] as ProcessInstanceEventHandler;
				if (handler != null && !handler(this, e))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Suspend consults this before any activity instance is suspended.
		/// </summary>
		private bool OnSuspend(ProcessInstanceEventArgs e)
		{
			if (_events != null)
			{
				ProcessInstanceEventHandler handler = _events[EventSuspend] as ProcessInstanceEventHandler;
				if (handler != null && !handler(this, e))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Resume consults this before any suspended activity instance is resumed.
		/// </summary>
		private bool OnResume(ProcessInstanceEventArgs e)
		{
			if (_events != null)
			{
				ProcessInstanceEventHandler handler = _events[EventResume] as ProcessInstanceEventHandler;
				if (handler != null && !handler(this, e))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Terminate calls this after activity instances are already closed and does not check the
		/// result.
		/// </summary>
		private bool OnTerminate(ProcessInstanceEventArgs e)
		{
			if (_events != null)
			{
				ProcessInstanceEventHandler handler = _events[EventTerminate] as ProcessInstanceEventHandler;
				if (handler != null && !handler(this, e))
					return false;
			}
			return true;
		}

		#endregion

		#region Private Members
		/// <summary>
		/// The ID the <see cref="ProcessInstance"/>.
		/// </summary>
		private Guid _id;
		/// <summary>
		/// The ID of the <see cref="ProcessDefinition"/>.
		/// </summary>
		private Guid _definitionId;
		/// <summary>
		/// The process of the <see cref="ProcessInstance"/>.
		/// </summary>
		private Kingdee.Erp.Base.Workflow.Process _process;
		/// <summary>
		/// The creation time of the <see cref="ProcessInstance"/>.
		/// </summary>
		private DateTime _creationTime;
		/// <summary>
		/// The instance variables for this <see cref="ProcessInstance"/>.
		/// </summary>
		private string _instanceData;
		/// <summary>
		/// -1 marks the state as not yet loaded. The State getter reads the database only while it
		/// is -1, and SetState overwrites it.
		/// </summary>
		private int _state = -1;
		/// <summary>
		/// Filled on the first read of VariantInstances and kept from then on.
		/// </summary>
		private VariantInstanceCollection variantInstanceCollection;
		/// <summary>
		/// Null means not loaded. The DataRow constructor fills it when the column is present;
		/// otherwise FormDataString fetches it on first read.
		/// </summary>
		private string formDataString;
		/// <summary>
		/// Built on first read of ProcessData by ProcessDataFactory, or assigned through the
		/// ProcessData setter.
		/// </summary>
		IProcessData processData;

		#endregion

		#region Public Properties
		/// <summary>
		/// Constructor
		/// </summary>
		public ProcessInstance()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ProcessInstance(System.Data.DataRow dataRow)
		{
			// Id, DefinitionId and CreationTime must be present in the row. FormData and
			// InstanceData are optional; leaving them null here lets the lazy getters fetch them
			// later.
			DbUtils.GetValue(dataRow, "Id", out _id);
			DbUtils.GetValue(dataRow, "DefinitionId", out _definitionId);
			if (dataRow.Table.Columns.Contains("FormData"))
			{
				DbUtils.GetValue(dataRow, "FormData", out formDataString);
			}

			_creationTime = DbUtils.GetDateTimeValue(dataRow["CreationTime"]);
			if (dataRow.Table.Columns.Contains("InstanceData"))
			{
				DbUtils.GetValue(dataRow, "InstanceData", out _instanceData);
			}
		}


		#region IEntry 成员

		/// <summary>
		/// Explicit interface implementation, reachable only through an IEntry reference; returns
		/// the same value as Id.
		/// </summary>
		Guid IEntry.ID
		{
			get { return _id; }
		}

		#endregion

		/// <summary>
		/// Returns the definition id this instance was created from, not an id of the instance
		/// itself.
		/// </summary>
		public Guid ProcessId
		{
			get
			{
				return _definitionId;
			}
		}

		/// <summary>
		/// Gets the ID.
		/// </summary>
		/// <value>The ID.</value>
		public Guid Id
		{
			get
			{
				return _id;
			}
		}

		public Guid ApplicantID
		{
			get
			{
				// Queried on every access with no caching. Unboxing to Guid needs the row to exist
				// with a non-null value.
				string strSql = "select InitiatorEmId from Wf_ProcessInstances where id= ? ";
				return (Guid)DbUtils.RunScalarCommand(strSql, DbUtils.MakeGuidInParam("", this.Id));
			}
		}

        /// <summary>
        /// 经办人
        /// </summary>
        public Guid ProcessEmpID
        {
            get
            {
                // Also read fresh on every access; the setter below writes straight to the row,
                // with no local field to keep in step.
                string strSql = "select FProcessEmpID from Wf_ProcessInstances where id= ? ";
                return (Guid)DbUtils.RunScalarCommand(strSql, DbUtils.MakeGuidInParam("", this.Id));
            }
            set
            {
                string strSql =
                    "UPDATE Wf_ProcessInstances SET FProcessEmpID = ? " +
                    "WHERE ID= ? ";
                DbUtils.RunCommand(strSql,
                    DbUtils.MakeGuidInParam("", value),
                    DbUtils.MakeGuidInParam("", this.Id));
            }
        }


		/// <summary>
		/// Gets the instance data.
		/// </summary>
		/// <value>The instance data.</value>
		public string InstanceData
		{
			get
			{
				// Null is the only not-loaded marker, so an empty string is kept and not fetched
				// again.
				if (_instanceData == null)
				{
					_instanceData = ProcessInstanceFactory.Instance.GetProcessInstanceInstanceData(_id);
				}

				return _instanceData;
			}
		}


		public string FormDataString
		{
			get
			{
				if (formDataString == null)
				{
					formDataString = ProcessInstanceFactory.Instance.GetProcessInstanceFormData(_id);
				}

				return formDataString;
			}
			set
			{
				// Persisted first, so if the factory throws, the cached string keeps its old
				// value.
				ProcessInstanceFactory.Instance.SetFormData(this, value);
				formDataString = value;
			}
		}

		public IProcessData ProcessData
		{
			get
			{
				if (processData == null)
				{
					// The factory receives this instance and may return null; IsUseForm checks for
					// that.
					processData = ProcessDataFactory.GetProcessData(this);
				}
				return processData;
			}
			set
			{
				// The cache is set before persisting, the opposite order from FormDataString.
				// formDataString is left as it was, so FormDataString returns whatever it had
				// already cached.
				processData = value;
				ProcessInstanceFactory.Instance.SetFormData(this, processData.CopyToXmlString());
			}
		}

		public bool IsUseForm
		{
			get
			{
				// Reading ProcessData here triggers its lazy load on first use.
				if (this.ProcessData == null)
					return false;
				if (this.ProcessData is ProcessFormData)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Gets the creation time.
		/// </summary>
		/// <value>The creation time.</value>
		public DateTime CreationTime
		{
			get
			{
				return _creationTime;
			}
		}

		/// <summary>
		/// Gets the state.
		/// </summary>
		/// <value>The state.</value>
		public ProcessInstanceState State
		{
			get
			{
				// The first read runs a SELECT. Later reads use the cached value, so changes to
				// the row by other code are not seen until SetState runs on this object.
				if (_state == -1)
				{
					string strSql = @"
					SELECT State
						FROM Wf_ProcessInstances
							WHERE (Id = ?)
					";
					object stateValue = DbUtils.RunScalarCommand(strSql, DbUtils.MakeGuidInParam("", this.Id));
					_state = (int)stateValue;
				}

				return (ProcessInstanceState)_state;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ProcessInstance"/> is completed.
		/// </summary>
		/// <value><c>true</c> if completed; otherwise, <c>false</c>.</value>
		public bool IsCompleted
		{
			get
			{
				return this.State == ProcessInstanceState.Completed;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ProcessInstance"/> is active.
		/// </summary>
		/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
		public bool IsActive
		{
			get
			{
				return this.State == ProcessInstanceState.Active;
			}
		}

		internal bool IsOver
		{
			get
			{
				// Completed and Terminated are the end states. Initiate, Start, Suspend, Resume
				// and Terminate throw when this is true, and Complete returns without doing
				// anything.
				if (this.State == ProcessInstanceState.Completed ||
					this.State == ProcessInstanceState.Terminated)
					return true;
				return false;
			}
		}

		public ActivityInstanceCollection ActivityInstances
		{
			get
			{
				// Runs a new factory query on every access; nothing is cached.
				return ActivityInstanceFactory.Instance.GetActivityInstanceList(this);
			}
		}

		public ActivityInstanceCollection GetActivityInstanceList()
		{
			// Asks only for Active activity instances, unlike GetActiveActivityInstances, which
			// also includes Inactive ones.
			return ActivityInstanceFactory.Instance.GetActivityInstanceList(this, ActivityInstanceState.Active);
		}

		public TransitionInstanceCollection TransitionInstances
		{
			get
			{
				return TransitionInstanceFactory.Instance.GetTransitionInstanceList(this);
			}
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="dataRow">The data row.</param>
		public void CopyTo(DataRow dataRow)
		{
			// Filling a row reads several lazy properties, so this can query the database for form
			// data, instance data and state.
			dataRow["Id"] = _id;
			dataRow["DefinitionId"] = this._definitionId;
			// FormData is written only when ProcessData resolves to an object, which itself may
			// load form data first.
			if (ProcessData != null)
			{
				dataRow["FormData"] = FormDataString;
			}
			else
			{
				dataRow["FormData"] = DBNull.Value;
			}
			dataRow["InstanceData"] = this.InstanceData;
			dataRow["State"] = this.State;
			dataRow["CreationTime"] = this._creationTime;
		}

		#endregion

		#region Methods
		/// <summary>
		/// Gets the definition.
		/// </summary>
		/// <value>The process.</value>
		public Process Definition
		{
			get
			{
				// Fetched from ProcessFactory on every access; ExportDefinitionInfo reads it
				// twice.
				return ProcessFactory.Instance.GetProcess(_definitionId);
			}
		}

        public Kingdee.Erp.Base.Workflow.Process Process
        {
            get 
            {
                if (this._process == null)
                {
                    // Built from the "ConnectionInfo" entry of the current web session. This needs
                    // HttpContext.Current and its session, unless the setter has supplied a
                    // Process first.
                    this._process = new Kingdee.Erp.Base.Workflow.Process(((KDConnectionInfo)HttpContext.Current.Session["ConnectionInfo"]), _definitionId.ToString());
                }
                return _process; 
            }
            set { _process = value; }
        }

		/// <summary>
		/// Gets the process variant instance list from data source.
		/// </summary>
		/// <param name="procVariant">The proc variant.</param>
		/// <returns>The <see cref="ProcessVariantInstance"/> collection</returns>
		public ProcessVariantInstance GetProcessVariantInstance(ProcessVariant procVariant)
		{
			return ProcessVariantInstanceFactory.Instance.GetProcessVariantInstance(this, procVariant);
		}

		/// <summary>
		/// Creates the activity instance.
		/// </summary>
		/// <param name="activity">The activity.</param>
		public ActivityInstance CreateActivityInstance(Activity activity)
		{
			if (activity == null)
				throw new ArgumentNullException("activity");

			// The factory creates and stores the activity instance for this process instance.
			ActivityInstance activityInstance = ActivityInstanceFactory.Instance.CreateActivityInstance(activity, this, null);

			// Sets the activity instance's internal back-reference to this object.
			activityInstance._processInstance = this;

			return activityInstance;
		}
		
		/// <summary>
		/// Initiates this instance.
		/// </summary>
		public void Initiate()
		{
			if (IsOver)
			{
				throw new WorkflowException("ProcessInstance is completed or terminated!");
			}

			// Order is: event, log entry, variant instances, then state. The OnInit result is not
			// checked, so an init handler cannot stop initiation.
			this.OnInit(ProcessInstanceEventArgs.Empty);

			this.AddInstanceData(HRResource.GetResource("初始化流程 : Initiate()", "009004025504"));
			this.CreateProcessInstanceVaraints();

			this.SetState(ProcessInstanceState.Initiated);
		}

		/// <summary>
		/// 根据流程的变量创建流程实例流程
		/// </summary>
		private void CreateProcessInstanceVaraints()
		{
			ProcessInstanceFactory.Instance.CreateProcessInstanceVaraints(this);
		}

		public VariantInstanceCollection VariantInstances
		{
			get
			{
				if (this.variantInstanceCollection == null)
				{
					// Once loaded, the collection is kept. CreateProcessInstanceVaraints does not
					// clear it, so a collection read before Initiate keeps its earlier contents.
					this.variantInstanceCollection = ProcessInstanceFactory.Instance.GatVariantInstances(this);
				}
				return this.variantInstanceCollection;
			}
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public bool Start(bool bCreateStartActivityInstance)
		{
			if (IsOver)
			{
				throw new WorkflowException("ProcessInstance is completed or terminated!");
			}

			// Start is allowed only from Initiated, so Initiate must run first.
			if (this.State != ProcessInstanceState.Initiated)
			{
				throw new WorkflowException("ActivityInstance just at state Initiated to Start!");
			}

			// The log entry is written before the veto. A vetoed start keeps this entry, stays in
			// Initiated and returns false.
			this.AddInstanceData(HRResource.GetResource("启动流程 : Start()", "009004025505"));

			if (!this.OnStart(ProcessInstanceEventArgs.Empty))
				return false;

			// When the flag is false, no start activity instance is created here, yet the state
			// still moves to Running.
			if (bCreateStartActivityInstance)
			{
				ActivityInstance activityInstance = this.CreateStartActivityInstance();
				activityInstance.Init();
			}

			this.SetState(ProcessInstanceState.Running);

			return true;
		}

		/// <summary>
		/// Restarts this instance.
		/// </summary>
		public void Restart()
		{
			// Only a Running process can restart; no process state change or event follows.
			if (this.State != ProcessInstanceState.Running)
			{
				throw new WorkflowException("ActivityInstance just at state Running to ReStart!");
			}

			// Every activity instance in Active or Inactive state that is not Completed is forced
			// to Completed directly through SetState, not through its own lifecycle methods.
			ActivityInstanceCollection beenActivityInstances = this.GetActiveActivityInstances();
			for (int i = 0; i < beenActivityInstances.Count; i++)
			{
				if (beenActivityInstances[i].State != ActivityInstanceState.Completed)
				{
					beenActivityInstances[i].SetState(ActivityInstanceState.Completed);
				}
			}

			// Captured before the new start activity instance exists. StartActivityInstance picks
			// the earliest one, so actors are copied from the first start activity instance this
			// process had.
			ActivityInstance oldStartActivityInstance = this.StartActivityInstance;

			ActivityInstance activityInstance = this.CreateStartActivityInstance();

			activityInstance.Init();
			activityInstance.AddActors(oldStartActivityInstance.Actors);
			// The new start activity instance is initialised, given the old actors, then
			// activated; the log entry is written last.
			activityInstance.Active();

			this.AddInstanceData(HRResource.GetResource("重新启动 : Restart()", "009004025506"));
		}

		/// <summary>
		/// Creates the start activity instance.
		/// </summary>
		public ActivityInstance CreateStartActivityInstance()
		{
			// Uses the start activity of the definition loaded from ProcessFactory.
			return CreateActivityInstance(this.Definition.StartActivity);
		}

		/// <summary>
		/// Suspends this instance.
		/// </summary>
		public bool Suspend()
		{
			if (IsOver)
			{
				throw new WorkflowException("ProcessInstance is completed or terminated!");
			}

			// Only Active or Running instances can be suspended.
			if (State != ProcessInstanceState.Active && State != ProcessInstanceState.Running)
			{
				throw new WorkflowException("ActivityInstance just at state Active or Running to Suspend!");
			}

			// Logged before the veto, so a vetoed suspend still leaves a log entry and returns
			// false with the state unchanged.
			this.AddInstanceData(HRResource.GetResource("挂起流程 : Suspend()", "009004025507"));

			if (!this.OnSuspend(ProcessInstanceEventArgs.Empty))
				return false;

			// Each activity instance in Active or Inactive state is suspended before the process
			// state becomes Suspended.
			foreach (ActivityInstance activityInstance in this.GetActiveActivityInstances())
			{
				activityInstance.Suspend();
			}

			SetState(ProcessInstanceState.Suspended);

			return true;
		}

		/// <summary>
		/// Resumes this instance.
		/// </summary>
		public bool Resume()
		{
			if (IsOver)
			{
				throw new WorkflowException("ProcessInstance is completed or terminated!");
			}

			if (State != ProcessInstanceState.Suspended)
			{
				throw new WorkflowException("ActivityInstance just at state Suspend to Resume!");
			}

			this.AddInstanceData(HRResource.GetResource("恢复被挂起的流程 : Resume()", "009004025508"));

			if (!this.OnResume(ProcessInstanceEventArgs.Empty))
				return false;

			// Only activity instances in Suspended state are resumed. The process always returns
			// to Running: an instance suspended while Active is Running after Resume.
			foreach (ActivityInstance activityInstance in this.GetSuspendedActivityInstances())
			{
				activityInstance.Resume();
			}

			SetState(ProcessInstanceState.Running);

			return true;
		}

		/// <summary>
		/// Completes this process instance.
		/// </summary>
		public void InsuranceComplete()
		{
			// Calls Complete only while not over. Together with Complete's own check, calling this
			// on a finished instance does nothing.
			if (!IsOver)
			{
				this.Complete();
			}
		}

		/// <summary>
		/// Completes this process instance.
		/// </summary>
		public void Complete()
		{
			// Returns silently on an ended instance, where Start, Suspend, Resume and Terminate
			// throw instead.
			if( IsOver )
				return;
			
			// Active is explicitly rejected; Initiated, Running and Suspended all pass through to
			// completion.
			if (State == ProcessInstanceState.Active)
			{
				throw new WorkflowException("ProcessInstance just at state Active to Complete !");
			}

			this.AddInstanceData(HRResource.GetResource("完成流程 : Complete()", "009004025509"));

			// Activity instances are left as they are here, unlike in Terminate.
			this.OnComplete(ProcessInstanceEventArgs.Empty);
			SetState(ProcessInstanceState.Completed);
		}

		///<summary>实例化流程消息<returns>消息节点个数</returns></summary>
		public int InstancedActivityCount
		{
			get
			{
				// DISTINCT counts activity definitions, not instance rows. Activity A instantiated
				// twice plus activity B once gives 2.
				string strSql = @"
					SELECT DISTINCT DefinitionId
						FROM Wf_ActivityInstances
							WHERE (ProcessInstId = ?)
				";

				DataTable dtInstance;
				new DbInfo().RunSelectCommand(strSql, out dtInstance, DbUtils.MakeGuidInParam("ProcessInstId", _id));

				return dtInstance.Rows.Count;
			}
		}

		/// <summary>
		/// Terminates this instance.
		/// </summary>
		public void Terminate()
		{
			if (this.IsOver)
			{
				throw new WorkflowException("ProcessInstance is already completed or terminated!");
			}

			this.AddInstanceData(HRResource.GetResource("终止流程 : Terminate()", "009004025510"));

			// Same forced completion as in Restart: activity instances in Active or Inactive state
			// are set to Completed directly.
			ActivityInstanceCollection activityInstanceCollection = this.GetActiveActivityInstances();
			for (int i = 0; i < activityInstanceCollection.Count; i++)
			{
				if (activityInstanceCollection[i].State != ActivityInstanceState.Completed)
				{
					activityInstanceCollection[i].SetState(ActivityInstanceState.Completed);
				}
			}

			// Raised after the activity instances are closed; the state is set even if a handler
			// returns false.
			this.OnTerminate(ProcessInstanceEventArgs.Empty);

			SetState(ProcessInstanceState.Terminated);
		}

		private void SetState(ProcessInstanceState state)
		{
			// Persisted through the service first, so if it throws, the cached _state keeps its
			// old value.
			WorkflowExecuteRuleService service = new WorkflowExecuteRuleService();
			service.SetProcessInstanceState(this.Id,(int)state);
			_state = (int)state;
		}

		/// <summary>
		/// Gets the start activity instance.
		/// </summary>
		/// <value>The start activity instance.</value>
		public ActivityInstance StartActivityInstance
		{
			get
			{
				// Picks the earliest by CreationTime; because the test is strict <, the first of
				// equal times in collection order wins. Times 10:05, 10:00, 10:00 give the second
				// item.
				ActivityInstanceCollection coll = ActivityInstanceFactory.Instance.GetActivityInstanceList(this, this.Definition.StartActivity);
				if (coll.Count > 0)
				{
					ActivityInstance earliestActivityInstance = coll[0];
					for (int i = 1; i < coll.Count; i++)
					{
						if (coll[i].CreationTime < earliestActivityInstance.CreationTime)
						{
							earliestActivityInstance = coll[i];
						}
					}

					return earliestActivityInstance;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets the active activity instances.
		/// </summary>
		public ActivityInstanceCollection GetActiveActivityInstances()
		{
			// Asks the factory for this instance's activity instances in Active or Inactive state.
			return ActivityInstanceFactory.Instance.GetActivityInstanceList(this, ActivityInstanceState.Active, ActivityInstanceState.Inactive, ActivityInstanceState.Active);
		}

		/// <summary>
		/// Gets the activity instance.
		/// </summary>
		/// <param name="activity">The activity.</param>
		public ActivityInstance GetActivityInstance(Activity activity)
		{
			ActivityInstanceCollection coll = ActivityInstanceFactory.Instance.GetActivityInstanceList(this, activity);
			if (coll.Count > 0)
			{
				ActivityInstance latestActivityInstance = coll[0];
				// Picks the latest by CreationTime; strict > keeps the first of equal times.
				// Returns null when the activity has no instance.
				for (int i = 0; i < coll.Count; i++)
				{
					if (coll[i].CreationTime > latestActivityInstance.CreationTime)
					{
						latestActivityInstance = coll[i];
					}
				}

				return latestActivityInstance;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the activity instance list.
		/// </summary>
		/// <param name="activity">The activity.</param>
		public ActivityInstanceCollection GetActivityInstanceList(Activity activity)
		{
			return ActivityInstanceFactory.Instance.GetActivityInstanceList(this, activity);
		}

		/// <summary>
		/// Gets the single activity instance.
		/// </summary>
		public ActivityInstance GetActiveActivityInstance()
		{
			ActivityInstanceCollection list = GetActiveActivityInstances();
			// Exactly one match returns it, more than one throws, and none returns null.
			if (list.Count == 1)
			{
				return list[0];
			}
			else if (list.Count > 1)
			{
				throw new Exception("Has more than 1 Active ActivityInstance.");
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the suspended activity instances.
		/// </summary>
		public ActivityInstanceCollection GetSuspendedActivityInstances()
		{
			return ActivityInstanceFactory.Instance.GetActivityInstanceList(this, ActivityInstanceState.Suspended);
		}

		/// <summary>
		/// Removes this instance and all the related instances (recursively).
		/// </summary>
		public void Drop()
		{
			// Deletion of this instance and its related rows is delegated to the factory.
			ProcessInstanceFactory.Instance.DropProcessInstance(this);
		}

		#endregion

		#region Equals and Hash

		/// <summary>
		/// 比较两个<see cref="ProcessInstance"/>是否指向同一个对象。
		/// </summary>
		/// <param name="obj"><see cref="ProcessInstance"/>的实例</param>
		public override bool Equals(object obj)
		{
			// Equality rests on _id alone, matching GetHashCode, so two objects loaded separately
			// for the same row are equal.
			if (obj is ProcessInstance)
			{
				ProcessInstance pi = (ProcessInstance)obj;
				if (pi._id != _id)
					return false;

				return true;
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			return _id.GetHashCode();
		}

		#endregion

		#region Xml
		/// <summary>
		/// Transforms to XML.
		/// </summary>
		public XmlDocument ToXml()
		{
			// The result looks like <ProcessInstance><Header/><Body/></ProcessInstance>, and
			// building it can query the database several times.
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlEle = xmlDoc.CreateElement("ProcessInstance");

			xmlEle.AppendChild(this.ExportHeader(xmlDoc));
			xmlEle.AppendChild(this.ExportBody(xmlDoc));

			xmlDoc.AppendChild(xmlEle);

			return xmlDoc;
		}

		private XmlElement ExportHeader(XmlDocument xmlDoc)
		{
			XmlElement xmlHeader = xmlDoc.CreateElement("Header");
			xmlHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", _id));
			xmlHeader.AppendChild(this.ExportDefinitionInfo(xmlDoc));
			// State and InstanceData may each load from the database here on first read.
			xmlHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "State", this.State));
			xmlHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "InstanceData", this.InstanceData));
			xmlHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "CreationTime", _creationTime));

			return xmlHeader;
		}

		private XmlElement ExportDefinitionInfo(XmlDocument xmlDoc)
		{
			XmlElement xmlDefinition = xmlDoc.CreateElement("Definition");
			xmlDefinition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", _definitionId));
			xmlDefinition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Package", Definition.Package.Name));
			xmlDefinition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name", Definition.Name));

			return xmlDefinition;
		}

		protected XmlDocument GetDataDoc()
		{
			XmlDocument instanceDataDoc;
			// InstanceData loads lazily. A null, empty or whitespace-only value gives a new
			// document from WorkflowUtils instead of a parse.
			if (InstanceData == null || InstanceData.Trim() == string.Empty)
			{
				instanceDataDoc = WorkflowUtils.CreateProcessInstanceData();
			}
			else
			{
				instanceDataDoc = new XmlDocument();
				instanceDataDoc.LoadXml(InstanceData);
			}

			return instanceDataDoc;
		}

		/// <summary>
		/// 添加操作记录
		/// </summary>
		/// <param name="operationName">操作名称</param>
		public void AddInstanceData(string operationName)
		{
			// Stamps the entry with local DateTime.Now and an empty description.
			AddInstanceData(operationName, DateTime.Now, string.Empty);
		}

		/// <summary>
		/// 添加操作记录
		/// </summary>
		/// <param name="operationName">操作名称</param>
		/// <param name="operateTime">操作时间</param>
		public void AddInstanceData(string operationName, DateTime operateTime)
		{
            AddInstanceData(operationName, operateTime, string.Empty);
		}

		/// <summary>
		/// 添加操作记录
		/// </summary>
		/// <param name="operationName">操作名称</param>
		/// <param name="operateTime">操作时间</param>
		/// <param name="desc">描述</param>
		public void AddInstanceData(string operationName, DateTime operateTime, string desc)
		{
			// Read-modify-write: the whole log is rebuilt from the cached or loaded XML, one
			// Operation is appended, and the full XML is written back.
			XmlDocument InstanceDataDoc = this.GetDataDoc();

			XmlElement operationEle = InstanceDataDoc.CreateElement("Operation");

			// DateTime.ToString() uses the current culture's format, so the stored text depends on
			// the thread culture.
			operationEle.AppendChild(XmlUtils.CreateXmlElement(InstanceDataDoc, "OperationTime", operateTime.ToString()));
			operationEle.AppendChild(XmlUtils.CreateXmlElement(InstanceDataDoc, "Name", operationName));
			operationEle.AppendChild(XmlUtils.CreateXmlElement(InstanceDataDoc, "Description", desc));

			// Operations are appended under the document's first child node, so that node must be
			// the log's container element.
			InstanceDataDoc.FirstChild.AppendChild(operationEle);

			string instanceData = InstanceDataDoc.InnerXml;

			// Persisted before the cache is updated, so a failed write leaves _instanceData
			// unchanged.
			ProcessInstanceFactory.Instance.SetInstanceData(this, instanceData);
			_instanceData = instanceData;
		}

		/// <summary>
		/// 判断是否存在正在运行的工作流
		/// </summary>
		/// <param name="definitionID">流程定义</param>
		/// <param name="processEmpID">经办人</param>
		public bool IsExistedRunningWF(Guid definitionID, Guid processEmpID)
		{
			// Counts instances with this definition and handling employee whose joined
			// t_wf_runobject row has FState 'open.running' or 'open.not_running.suspended'. It
			// does not use this object's own fields.
			DataTable dtResult = null;
			string strSql = @"SELECT COUNT(*) 
				FROM Wf_ProcessInstances A
				LEFT JOIN t_wf_runobject B ON A.ID = B.fkey
				WHERE A.DefinitionID = ? AND A.FProcessEmpID = ?
				AND (B.FState = 'open.running' OR B.FState = 'open.not_running.suspended')";
			DbUtils.RunSelectCommand(strSql, out dtResult,
				DbUtils.MakeGuidInParam("", definitionID),
				DbUtils.MakeGuidInParam("", processEmpID));
			// The count is compared as text; "0" gives false and any other count gives true.
			if (dtResult.Rows[0][0].ToString() == "0")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// 判断是否存在正在运行的工作流
		/// </summary>
		/// <param name="definitionID">流程定义</param>
		/// <param name="processEmpID">经办人</param>
		/// <param name="processInstID">当前经办单号</param>
		public bool IsExistedRunningWF(Guid definitionID, Guid processEmpID, Guid processInstID)
		{
			DataTable dtResult = null;
			// Same check, but it skips the instance with processInstID, so a record does not count
			// against itself.
			string strSql = @"SELECT COUNT(*) 
				FROM Wf_ProcessInstances A
				LEFT JOIN t_wf_runobject B ON A.ID = B.fkey
				WHERE A.ID <> ? 
				AND A.DefinitionID = ? AND A.FProcessEmpID = ?
				AND (B.FState = 'open.running' OR B.FState = 'open.not_running.suspended')";
			// The ? placeholders are filled by position, so processInstID must come first, then
			// definitionID and processEmpID.
			DbUtils.RunSelectCommand(strSql, out dtResult,
				DbUtils.MakeGuidInParam("", processInstID),
				DbUtils.MakeGuidInParam("", definitionID),
				DbUtils.MakeGuidInParam("", processEmpID));
			if (dtResult.Rows[0][0].ToString() == "0")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// 插入流程实例
		/// </summary>
		public void InsertProcessInstance(Guid id, Guid definitionID, int state, string formData, Guid processEmpID)
		{
			// Writes a new row from the arguments, with InstanceData null, CreationTime now and
			// the initiator taken from the current employee. This object's cached fields are not
			// touched.
			string strSql = @"INSERT INTO Wf_ProcessInstances(Id,DefinitionId,InstanceData,State,CreationTime,
					InitiatorEmId,FormData,FProcessEmpID)
				VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			DbUtils.RunCommand(strSql,
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("DefinitionId", definitionID),
				DbUtils.MakeLongVarWCharInParam("InstanceData", null),
				DbUtils.MakeInt32InParam("State", state),
				DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now),
				DbUtils.MakeGuidInParam("InitiatorEmId", WebUtils.CurrentEmployee.ID),
				DbUtils.MakeLongVarWCharInParam("FormData", formData),
				DbUtils.MakeGuidInParam("FProcessEmpID", processEmpID));
		}


		public void UpdateProcessInsBizInfoID(Guid id, Guid bizInfoID)
		{
			// Stores bizInfoID on the row whose ID is the given id, which may differ from this
			// instance's Id.
			string strSql =
				"UPDATE Wf_ProcessInstances SET FBizInfoID = ?\r\n" +
				"						   WHERE ID = ?";
			DbUtils.RunCommand(strSql,
				DbUtils.MakeGuidInParam("Guid", bizInfoID),
				DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>
		/// 更新流程实例
		/// </summary>
		public void UpdateProcessInstance(Guid id, int state, string formData, Guid processEmpID)
		{
			// Updates the row by the given id only. The cached _state and formDataString are not
			// refreshed, even when id equals this instance's Id.
			string strSql =
				"UPDATE Wf_ProcessInstances SET State = ?, FormData = ?, FProcessEmpID = ? WHERE ID = ?";
			DbUtils.RunCommand(strSql,
				DbUtils.MakeInt32InParam("State", state),
				DbUtils.MakeLongVarWCharInParam("FormData", formData),
				DbUtils.MakeGuidInParam("FProcessEmpID", processEmpID),
				DbUtils.MakeGuidInParam("ID", id));
		}

		/// <summary>
		/// 获取工作流业务表单
		/// </summary>
		/// <param name="permissionID">业务表单ID</param>
		public DataTable GetExistedWfForm(Guid definitionID, Guid permissionID)
		{
			StringBuilder condition = new StringBuilder();
			// Builds an OR filter over the unit-code prefixes for the permission, with single
			// quotes doubled. Codes "01" and "0102" give " AND ( ( H.CODE Like '01%')  OR  (
			// H.CODE Like '0102%') )".
			string[] code = WebUtils.GetPermissionCode(permissionID);

			for (int i = 0; i < code.Length; i++)
			{
				if (condition.ToString().Length == 0)
				{
					condition.Append(" AND (");
				}
				else
				{
					condition.Append(" OR ");
				}
				condition.Append(" ( H.CODE Like '" + (code[i] == null ? null : code[i].Replace("'", "''")) + "%') ");
			}

			if (condition.Length != 0)
			{
				condition.Append(")");
			}
			else
			{
				// With no codes, the unit filter collapses to an always-true clause.
				condition.Append(" AND (1=1)");
			}

			DataTable dtResult = null;
			// Selects the current employee's instances of this definition with State 0, newest
			// first. Without DISTINCT, an ID appears once per matching position row of the
			// handling employee.
			string strSql = @"SELECT A.ID FROM Wf_ProcessInstances A
					LEFT JOIN HM_EMPLOYEES C ON A.FProcessEmpID = C.EM_ID
					LEFT JOIN Org_Position_Employee F ON C.EM_ID = F.EmID 
					LEFT JOIN Org_Position G ON F.PositionID = G.ID 
					LEFT JOIN ORG_Unit H ON G.UnitID = H.ID	
					WHERE A.DefinitionID = ? 
					AND A.InitiatorEmID = ? 
					AND A.State = 0 ";
			strSql += condition;
			strSql += " ORDER BY A.CreationTime DESC";
			DbUtils.RunSelectCommand(strSql, out dtResult,
				DbUtils.MakeGuidInParam("DefinitionID", definitionID),
				DbUtils.MakeGuidInParam("InitiatorEmID", WebUtils.CurrentEmployee.ID));
			return dtResult;
		}

		/// <summary>
		/// 获取工作流业务表单
		/// </summary>
		/// <param name="permissionID">业务表单ID</param>
		public DataTable GetExistedWfForm(Guid definitionID, Guid permissionID, Guid bizInfoID)
		{
			// Same query as the overload above, with an extra FBizInfoID filter. The parameters
			// bind by position, so the third one carries bizInfoID.
			StringBuilder condition = new StringBuilder();
			string[] code = WebUtils.GetPermissionCode(permissionID);

			for (int i = 0; i < code.Length; i++)
			{
				if (condition.ToString().Length == 0)
				{
					condition.Append(" AND (");
				}
				else
				{
					condition.Append(" OR ");
				}
				condition.Append(" ( H.CODE Like '" + (code[i] == null ? null : code[i].Replace("'", "''")) + "%') ");
			}

			if (condition.Length != 0)
			{
				condition.Append(")");
			}
			else
			{
				condition.Append(" AND (1=1)");
			}

			DataTable dtResult = null;
			string strSql = @"SELECT A.ID FROM Wf_ProcessInstances A
					LEFT JOIN HM_EMPLOYEES C ON A.FProcessEmpID = C.EM_ID
					LEFT JOIN Org_Position_Employee F ON C.EM_ID = F.EmID 
					LEFT JOIN Org_Position G ON F.PositionID = G.ID 
					LEFT JOIN ORG_Unit H ON G.UnitID = H.ID	
					WHERE A.DefinitionID = ? 
					AND A.InitiatorEmID = ? 
					AND A.FBizInfoID = ? 
					AND A.State = 0 ";
			strSql += condition;
			strSql += " ORDER BY A.CreationTime DESC";
			DbUtils.RunSelectCommand(strSql, out dtResult,
				DbUtils.MakeGuidInParam("DefinitionID", definitionID),
				DbUtils.MakeGuidInParam("InitiatorEmID", WebUtils.CurrentEmployee.ID),
				DbUtils.MakeGuidInParam("InitiatorEmID", bizInfoID));
			return dtResult;
		}

		/// <summary>
		/// 获取工作流业务表单
		/// </summary>
		/// <param name="definitionID">流程定义</param>
		/// <param name="processEmpID">经办人</param>
		public DataTable GetExistedWfFormCount(Guid definitionID, Guid processEmpID)
		{
			DataTable dtResult = null;
			// Unlike GetExistedWfForm, there is no unit-code filter; it matches the handling
			// employee directly.
			string strSql = @"SELECT ID FROM Wf_ProcessInstances WHERE DefinitionID = ? 
					AND InitiatorEmID = ? AND State = 0 AND FProcessEmpID = ?
			        ORDER BY CreationTime DESC";
			DbUtils.RunSelectCommand(strSql, out dtResult,
				DbUtils.MakeGuidInParam("DefinitionID", definitionID),
				DbUtils.MakeGuidInParam("InitiatorEmID", WebUtils.CurrentEmployee.ID),
				DbUtils.MakeGuidInParam("FProcessEmpID", processEmpID));
			return dtResult;
		}

		/// <summary>
		/// 根据单据id,获取工作流ID
		/// </summary>
		/// <param name="processInstanceID"></param>
		public DataTable GetbizInfoID(Guid processInstanceID)
		{
			DataTable dtResult = null;
			// Returns a table holding the FBizInfoID column for that instance id, with no rows
			// when none matches.
			string strSql = @"SELECT FBizInfoID FROM Wf_ProcessInstances WHERE ID = ? 
			        ORDER BY CreationTime DESC";
			DbUtils.RunSelectCommand(strSql, out dtResult,
				DbUtils.MakeGuidInParam("ID", processInstanceID));
			return dtResult;
		}

		private XmlElement ExportBody(XmlDocument xmlDoc)
		{
			XmlElement xmlBody = xmlDoc.CreateElement("Body");

			// Activity instances are exported before transition instances, and each collection is
			// queried fresh from its factory.
			foreach (ActivityInstance ai in this.ActivityInstances)
			{
				xmlBody.AppendChild(ai.ExportXml(xmlDoc));
			}

			foreach (TransitionInstance ti in this.TransitionInstances)
			{
				xmlBody.AppendChild(ti.ExportXml(xmlDoc));
			}

			return xmlBody;
		}

		#endregion
	}
}
