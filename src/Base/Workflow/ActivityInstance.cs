/*
 * Models one runtime step of a workflow process and drives it through the Inactive, Active,
 * Suspended and Completed states, then a transition onward or back. Most of its state lives in the
 * store: State, IsTransited, work items, actors and transition instances are fetched through
 * factory singletons on each access, while the public fields mirror a loaded row. Each lifecycle
 * method first appends an Operation entry to the InstanceData XML log, then checks the current
 * state, lets a registered handler veto the step through its event, and finally writes the new
 * state through the rule service. Activation creates the work item and assigns its users.
 * Completion either ends the whole process or, when the definition finishes automatically, hands
 * off to the definition's transition logic.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Xml;
	using Kingdee.ERP.HRMS.Common;
	using Kingdee.ERP.HRMS.Data;
	using Kingdee.ERP.HRMS.Xml;	
	using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;		

	/// <summary>
	/// 流程活动实例
	/// </summary>
	public class ActivityInstance: IEntry, IAttributeAccessor
	{
		/// <summary>
		/// 初始化事件
		/// </summary>
		private static readonly object EventInit = new object();
		
		/// <summary>
		/// 挂起事件
		/// </summary>
		private static readonly object EventSuspend = new object();
		
		/// <summary>
		/// 恢复执行事件
		/// </summary>
		private static readonly object EventResume = new object();
		
		/// <summary>
		/// 完成事件
		/// </summary>
		private static readonly object EventComplete = new object();
		
		/// <summary>
		/// 激活事件
		/// </summary>
		private static readonly object EventActive = new object();
		
		/// <summary>
		/// 状态转化事件
		/// </summary>
		private static readonly object EventTrans = new object();

		/// <summary>
		/// Created by the Events property when the first handler is added; the On* methods read
		/// this field directly, so while it is null no event is raised and every step proceeds.
		/// </summary>
		private EventHandlerList _events;		

		/// <summary>
		/// Filled on first use by the ProcessInstance property and then reused; being internal,
		/// other workflow classes can set it in advance so the lookup by ProcessInstanceId is
		/// skipped.
		/// </summary>
		internal ProcessInstance _processInstance;
		
		/// <summary>
		/// 活动实例的GUID
		/// </summary>
		public Guid Id;		

		/// <summary>
		/// 活动的定义GUID
		/// </summary>
		public Guid DefinitionId;

		/// <summary>
		/// 流程实例的GUID
		/// </summary>
		public Guid ProcessInstanceId;

		/// <summary>
		/// 实例数据
		/// </summary>
		public string InstanceData;

		/// <summary>
		/// Backing field for FormData; the DataRow constructor fills it directly, so loading a row
		/// does not write back to the store.
		/// </summary>
		private string formData;

		/// <summary>
		/// 创建实例的时间
		/// </summary>
		public DateTime CreationTime;

		/// <summary>
		/// Loaded from the row only; SetOperationInfo writes a new operation type and time to the
		/// store but leaves this field and OperationType unchanged in the object.
		/// </summary>
		public DateTime OperationTime;

		/// <summary>
		/// Loaded with 0 passed as the default; TranslateOperationType maps only 1 to 4 to text.
		/// </summary>
		public int OperationType;

		public string FormData
		{
			get
			{
				return formData;
			}
			set
			{
				// The new value is persisted through the factory first, so if that call throws the
				// field keeps its old value.
				ActivityInstanceFactory.Instance.SetFormData(this, value);
				formData = value;
			}
		}

		/// <summary>
		/// 状态
		/// </summary>
		public ActivityInstanceState State
		{
			get
			{
				// Nothing is cached in the object: every read asks the factory by Id, so repeated
				// state checks within one method each go to the factory.
				return ActivityInstanceFactory.Instance.GetActivityInstanceState(Id);
			}
		}

		/// <summary>
		/// Subject and body defaults come from the same resource entry; they are used only when the
		/// definition has no work item template.
		/// </summary>
		public string WorkItemDefaultSubject = HRResource.GetResource("工作流任务", "009004025395");
		
		public string WorkItemDefaultBody = HRResource.GetResource("工作流任务", "009004025395");

		/// <summary>
		/// 流程活动实例构造函数
		/// </summary>
		public ActivityInstance()
		{

		}

		/// <summary>
		/// 流程活动实例构造函数
		/// </summary>
		/// <param name="dataRow"></param>
		public ActivityInstance(DataRow dataRow)
		{
			// State is not read from the row; it is always obtained through the State property.
			DbUtils.GetValue(dataRow, "Id", out Id);
			DbUtils.GetValue(dataRow, "DefinitionId", out DefinitionId);
			DbUtils.GetValue(dataRow, "InstanceData", out InstanceData);
			DbUtils.GetValue(dataRow, "FormData", out formData);
			DbUtils.GetValue(dataRow, "ProcessInstId", out ProcessInstanceId);
			DbUtils.GetValue(dataRow, "OperationType", out OperationType, 0);
			CreationTime = DbUtils.GetDateTimeValue(dataRow["CreationTime"]);
			OperationTime = DbUtils.GetDateTimeValue(dataRow["OperationTime"]);
		}
		

		/// <summary>
		/// 初始化
		/// </summary>
		public void Init()
		{
			// The log entry is persisted before the completed check, so an Init that then throws
			// or is vetoed still leaves an entry in InstanceData.
			AddInstanceData(HRResource.GetResource("初始化 : Init()", "009004025396"));			
			CheckComplated();
			// A handler returning false on InitEvent stops initialization with the state unchanged
			// and no error.
			if(!OnInit(ActivityInstanceEventArgs.Empty))
			{
				return;
			}
			SetState(ActivityInstanceState.Inactive);
			// With an automatic start mode the instance goes straight on to Active and gets its
			// work item; otherwise it waits as Inactive for an explicit Active call.
			if (Definition.StartMode == AutomationMode.Automatic)
			{
				Active();
			}
		}

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="autoActive"></param>
		public void Init(bool autoActive)
		{
			AddInstanceData(HRResource.GetResource("初始化 : Init()", "009004025396"));
			CheckComplated();
			if(!OnInit(ActivityInstanceEventArgs.Empty))
			{
				return;
			}
			SetState(ActivityInstanceState.Inactive);
			// Same as Init() except that the caller, not the definition's StartMode, decides
			// whether to activate at once.
			if (autoActive)
			{
				Active();
			}
		}
		
		/// <summary>
		/// 保险措施，当检查活动为Inactive,激活此活动
		/// </summary>
		public void InsuranceActive()
		{
			// Only an Inactive instance is activated; Active, Suspended and Completed ones are
			// left alone, so a second call does nothing.
			if(State == ActivityInstanceState.Inactive)
			{
				Active();
			}
		}

		/// <summary>
		/// 保险措施，当检查活动不为Completed,完成此活动
		/// </summary>
		public void InsuranceCompete()
		{
			// Complete throws unless the state is Active, so this succeeds only for an Active
			// instance; a Completed one is skipped.
			if(State != ActivityInstanceState.Completed)
			{
				Complete();
			}
		}

		/// <summary>
		/// 保险措施，确保活动已完成，未进行状态转移时进行状态转移
		/// </summary>
		public void InsuranceTrans()
		{
			// Completion comes first because Trans requires the Completed state; the transition is
			// then done only if the factory reports none yet.
			InsuranceCompete();
			if( !IsTransited )
			{
				Trans();
			}
		}

		/// <summary>
		/// 保险措施，未进行状态转移时进行状态转移
		/// </summary>
		/// <param name="activeNext"></param>
		public void InsuranceTrans(bool activeNext)
		{
			// Unlike the parameterless overload this does not complete the instance first, so
			// Trans still throws if the state is not Completed.
			if (!IsTransited)
			{
				Trans(activeNext);
			}
		}
		
		/// <summary>
		/// 保险措施，当检查活动为已经Completed,报错
		/// </summary>
		public void CheckComplated()
		{
			// Guard used by Init, Active and SetState; because SetState calls it, no state change
			// is possible once the instance is Completed.
			if(State == ActivityInstanceState.Completed)
			{
				throw new WorkflowException("This ActivityInstance is complated!");
			}
		}


		/// <summary>
		/// 激活
		/// </summary>
		public void Active()
		{
			AddInstanceData(HRResource.GetResource("激活 : Active()", "009004025397"));			
			CheckComplated();
			// A suspended instance must first be moved back to Inactive with Resume before it can
			// be activated.
			if(State == ActivityInstanceState.Suspended)
			{
				throw new WorkflowException(" ActivityInstance in state Suspended can not be actived !");
			}
			if(!OnActive(ActivityInstanceEventArgs.Empty))
			{
				return;
			}
			// The state must be set before CreateWorkItems, because CreateWorkItem throws unless
			// the instance is Active.
			SetState(ActivityInstanceState.Active);
			CreateWorkItems();
		}

		/// <summary>
		/// 恢复执行
		/// </summary>
		public void Resume()
		{
			AddInstanceData(HRResource.GetResource("恢复 : Resume()", "009004025398"));			
			if(!OnResume(ActivityInstanceEventArgs.Empty))
			{
				return;
			}
			// Resume returns the instance to Inactive rather than Active, so a later Active call
			// is needed to create work items again.
			SetState(ActivityInstanceState.Inactive);
		}

		/// <summary>
		/// 挂起
		/// </summary>
		public void Suspend()
		{
			AddInstanceData(HRResource.GetResource("挂起 : Suspend()", "009004025399"));			
			if(!OnSuspend(ActivityInstanceEventArgs.Empty))
			{
				return;
			}
			SetState(ActivityInstanceState.Suspended);
		}
		
 
		/// <summary>
		/// 完成
		/// </summary>
		public void Complete()
		{
			Complete(false);
		}

		/// <summary>
		/// Completes an Active instance; activeNext is passed on to Trans only when the definition
		/// finishes automatically.
		/// </summary>
		public void Complete(bool activeNext)
		{
			// The entry is logged even when the state check below throws.
			AddInstanceData(HRResource.GetResource("完成 : Complete()", "009004025400"));			
			if(this.State != ActivityInstanceState.Active)
			{
				throw new WorkflowException("ActivityInstance just at state Active to complate!");
			}
			if(!OnComplete(ActivityInstanceEventArgs.Empty))
			{
				return;
			}
			SetState(ActivityInstanceState.Completed);
			
            // Forward means not a back transition. Example: if PostTrans holds only a back
            // transition, or is empty, the loop finds none and the whole process instance is
            // completed instead of transiting.
            bool hasForwardTransition = false;
            foreach (Transition item in this.Definition.PostTrans)
            {
                if (!item.IsBackTransition)
                {
                    hasForwardTransition = true;
                    break;
                }
            }
            if (!hasForwardTransition)
            {
                this.ProcessInstance.Complete();
            }
            else
            {
                // With a manual finish mode the instance stays Completed and untransited until
                // Trans or an Insurance method is called.
                if (this.Definition.FinishMode == AutomationMode.Automatic)
                {
                    Trans(activeNext);
                }
            }
		}

		/// <summary>
		/// 设置活动状态及相应活动实例状态的日期
		/// </summary>
		internal void SetState(ActivityInstanceState state)
		{
			// Throws if already Completed, so a second SetState(Completed) fails; Trans, TransBack
			// and InsuranceTransBack therefore check State before calling.
			CheckComplated();
			// The log entry is written before the rule service updates the stored state.
			AddInstanceData(HRResource.GetResource("修改状态", "009004025401"),DateTime.Now,HRResource.GetResource("设置为", "009004025402") + state.ToString());
			WorkflowExecuteRuleService wfService = new WorkflowExecuteRuleService();
			wfService.SetActivityInstanceState(this.Id,(int)state);
		}

		/// <summary>
		/// 设置操作类型及相应活动实例操作时间
		/// </summary>
		public void SetOperationInfo(int operationType)
		{
			WorkflowExecuteRuleService wfService = new WorkflowExecuteRuleService();
			wfService.SetActivityInstanceOperationInfo(this.Id,operationType,DateTime.Now);
		}

		/// <summary>
		/// 转换操作类型
		/// </summary>
		/// <returns></returns>
		public string TranslateOperationType()
		{
			// Example: the default 0 from the row constructor, or a value such as 5, matches none
			// of these branches and yields null.
			if (OperationType == 1)
			{
				return HRResource.GetResource("同意", "009004025403");
			}
			else if (OperationType == 2)
			{
				return HRResource.GetResource("打回", "009004025404");
			}
			else if (OperationType == 3)
			{
				return HRResource.GetResource("终止", "009004025405");
			}
			else if (OperationType == 4)
			{
				return HRResource.GetResource("申请", "009004025406");
			}
			return null;
		}

		#region IEntry Members

		Guid IEntry.ID
		{
			get
			{
				return Id;
			}
		}

		/// <summary>
		/// State is written as read from the factory at call time; OperationType and OperationTime
		/// are not copied.
		/// </summary>
		public void CopyTo(DataRow dataRow)
		{
			dataRow["Id"] = Id;
			dataRow["DefinitionId"] = DefinitionId;
			dataRow["ProcessInstId"] = ProcessInstanceId;
			dataRow["InstanceData"] = InstanceData;
			dataRow["FormData"] = formData;
			dataRow["State"] = State;
			dataRow["CreationTime"] = CreationTime;
		}

		#endregion

		/// <summary>
		/// 活动的定义对象
		/// </summary>
		public Activity Definition
		{
			get
			{
				// Resolved on each access from the process definition id and DefinitionId, which
				// also loads ProcessInstance on first use.
				return ActivityFactory.Instance.GetActivity(this.ProcessInstance.ProcessId, this.DefinitionId);
			}
		}
		 
		/// <summary>
		/// 流程实例对象
		/// </summary>
		public ProcessInstance ProcessInstance
		{
			get
			{
				if(_processInstance == null)
				{
				  _processInstance	 = ProcessInstanceFactory.Instance.GetProcessInstance(this.ProcessInstanceId);
				}
				return _processInstance;
			}
		}

		/// <summary>
		/// 活动实例的工作任务
		/// </summary>
		public WorkItemCollection WorkItems
		{
			get
			{
				return WorkItemFactory.Instance.GetWorkItemList(this);
			}
		}

		/// <summary>
		/// 创建工作任务
		/// </summary>
		private void CreateWorkItems()
		{
			CreateWorkItems(false);
		}
		
		/// <summary>
		/// 创建工作任务并分配给参与者
		/// </summary>
		/// <param name="useTeamFramework"></param>
		private void CreateWorkItems(bool useTeamFramework)
		{
			// The users for the new work item are chosen from how this instance was reached, as
			// seen in its incoming transition instances.
			TransitionInstanceCollection tis = this.PreTransitionInstances;
			UserCollection users = new UserCollection();
			// Arrival over a back transition reuses the actors of an earlier instance of the same
			// activity instead of recomputing participants.
			if (tis.Count > 0 && tis[0].Definition.IsBackTransition)
			{
				if (tis.Count != 1)
				{
					throw new Exception("To be supplied");
				}
				ActivityInstanceCollection ais = 
				ProcessInstance.GetActivityInstanceList(this.Definition);
				// Takes the first instance in the list that is not this one and stops, so exactly
				// one earlier instance contributes its actors.
				for (int i = 0; i < ais.Count; i++)
				{
					if (ais[i].Id != this.Id)
					{
						users.AddRang(ais[i].Actors);
						break;
					}
				}
			}
			else if (!Definition.IsStartActivity || tis.Count != 0)
			{
				users = ParticipantUtils.GetUserList(Definition.Participants,this,useTeamFramework);
			}
			// One work item is created per call and all chosen users are assigned to it.
			WorkItem wItem = CreateWorkItem();
			wItem.Assign(users);
		}
		
		/// <summary>
		/// 计算候选人
		/// </summary>
		/// <param name="useTeamFramework"></param>
		public void ReComputePreActors(bool useTeamFramework)
		{			
			// Old work items are dropped before new ones are created; the instance must be Active,
			// or CreateWorkItem throws after the old items are already gone.
			ClearWorkItem();
			CreateWorkItems(useTeamFramework);			
		}
		
		/// <summary>
		/// 创建工作任务
		/// </summary>
		private WorkItem CreateWorkItem()
		{
			if(State != ActivityInstanceState.Active)
			{
				throw new WorkflowException("ActivityInstance just at state Active to Create WorkItem!");
			}
			AddInstanceData(HRResource.GetResource("创建工作任务", "009004025407"));			
			string subject = GetWorkItemSubject();
			string content = GetWorkItemBody();
			// Subject and body come from the definition's template when there is one, otherwise
			// from the default fields.
			return WorkItemFactory.Instance.CreateWorkItem(Id, subject, content,DateTime.Now);
		}

		

		/// <summary>
		/// 是否状态转移过了，The state transition must only do in once instance.
		/// </summary>
		public bool IsTransited
		{
			get
			{
				// Answered by the factory on each read; Trans, TransBack and the Insurance methods
				// rely on it so a transition runs only once per instance.
				return ActivityInstanceFactory.Instance.IsTransited(this);
			}
		}

		/// <summary>
		/// 是否已经Complated
		/// </summary>
		public bool IsComplated
		{
			get
			{
				if(State != ActivityInstanceState.Completed)
				{
					return false;
				}
				return true;
			}
		}


		/// <summary>
		/// 获取工作任务主题
		/// </summary>
		/// <returns>工作任务主题</returns>
		private string GetWorkItemSubject()
		{
			WorkItemTemplate wit = Definition.WorkItemTemplate;
			if( wit == null)
			{
				return WorkItemDefaultSubject;
			}
			return wit.Subject;
		}

		/// <summary>
		/// 获取工作任务内容
		/// </summary>
		/// <returns>工作任务内容</returns>
		private string GetWorkItemBody()
		{
			WorkItemTemplate wit = Definition.WorkItemTemplate;
			if( wit == null)
			{
				return WorkItemDefaultBody;
			}
			return wit.Content;
		}

		/// <summary>
		/// 保险打回
		/// </summary>
		/// <returns>打回是否成功</returns>
		public bool InsuranceTransBack()
		{
			return InsuranceTransBack(false);
		}

		/// <summary>
		/// 保险打回
		/// </summary>
		/// <param name="activeNext">是否激活下一活动节点</param>
		/// <returns>打回是否成功</returns>
		public bool InsuranceTransBack(bool activeNext)
		{
			// Sets Completed directly, without the Active check or CompleteEvent that Complete
			// applies, so a back transition can start from any state that is not yet Completed.
			if (State != ActivityInstanceState.Completed)
			{
				SetState(ActivityInstanceState.Completed);
			}
			return TransBack(activeNext);
		}

		/// <summary>
		/// 打回
		/// </summary>
		/// <returns>打回是否成功</returns>
		public bool TransBack()
		{
			return TransBack(false);
		}


		/// <summary>
		/// 打回
		/// </summary>
		/// <param name="activeNex">是否激活下一活动节点</param>
		/// <returns></returns>
		public bool TransBack(bool activeNex)
		{
			// Needs the Completed state and no earlier transition; unlike Trans it throws on an
			// existing transition without logging it first.
			if(State != ActivityInstanceState.Completed)
			{
				throw new WorkflowException("ActivityInstance just at state Complete to Trans!");
			}
			if (IsTransited)
			{
				throw new WorkflowException("ActivityInstance already transited.");
			}
			// The handler's return value is not consulted here or in Trans, so TransEvent observes
			// the transition but cannot cancel it.
			OnTrans(ActivityInstanceEventArgs.Empty);
			Activity ad = this.Definition;
			// On success the state is re-checked and set to Completed if needed; on failure the
			// whole process instance is suspended, an entry is logged and false is returned.
			if(ad.TransBack(this, activeNex))
			{
				if (State != ActivityInstanceState.Completed)
				{
					SetState(ActivityInstanceState.Completed);
				}
				return true;
			}
			ProcessInstance.Suspend();
			AddInstanceData(HRResource.GetResource("状态转移 : Trans()", "009004025408"));			
			return false;
		}

		/// <summary>
		/// 状态转移
		/// </summary>
		/// <returns>委托是否成功</returns>
		public bool Trans()
		{
			return Trans(false);
		}

		/// <summary>
		/// 状态转移
		/// </summary>
		public bool Trans(bool activeNext)
		{
			if(State != ActivityInstanceState.Completed)
			{
				throw new WorkflowException("ActivityInstance just at state Complete to Trans!");
			}
	
			// An already transited instance gets an error entry in its log before the exception is
			// thrown.
			if( IsTransited )
			{
				AddInstanceData(HRResource.GetResource("状态转移", "009004025409"),DateTime.Now,HRResource.GetResource("状态转移出错 : 试图对已经进行状态转移的活动实例进行状态转移", "009004025410"));			
				throw new WorkflowException("ActivityInstance already transited.");
			}

			AddInstanceData(HRResource.GetResource("状态转移", "009004025409"),DateTime.Now, HRResource.GetResource("进行状态转移", "009004025411"));
			
			OnTrans(ActivityInstanceEventArgs.Empty);
			Activity ad = this.Definition;
			// The choice and activation of the next activities are left to the definition;
			// activeNext is passed through unchanged.
			if(ad.Trans(this, activeNext))
			{
				if (State != ActivityInstanceState.Completed)
				{
					SetState(ActivityInstanceState.Completed);
				}
				return true;
			}
            // A failed transition suspends the whole process instance, not only this activity, and
            // the caller receives false.
            ProcessInstance.Suspend();
			AddInstanceData(HRResource.GetResource("状态转移 : Trans()", "009004025408"));
			return false;
		}

		/// <summary>
		/// 清除工作任务，再次初始化
		/// </summary>
		public void Restart()
		{
			// Work items are cleared first; Init then throws if the instance is Completed, leaving
			// it with no work items.
			ClearWorkItem();
			Init();
		}

		/// <summary>
		/// 清除工作任务
		/// </summary>
		public void ClearWorkItem()
		{
			AddInstanceData(HRResource.GetResource("清除工作任务", "009004025412"));			
			WorkItemFactory.Instance.DropWorkItem(this);			
		}

		#region 内部使用
		/// <summary>
		/// 事件集合
		/// </summary>
		private EventHandlerList Events
		{
			// Instances that never get a handler never allocate the list.
			get
			{
				if(_events == null)
				{
					_events = new EventHandlerList();
				}
				return _events;
			}
		}
		#endregion		

		#region Xml操作
		/// <summary>
		/// 导出Xml
		/// </summary>
		/// <param name="xmlDoc">Xml文档对象</param>
		/// <returns>ActivityInstance的XMLELEMENT</returns>
		public XmlElement ExportXml(XmlDocument xmlDoc)
		{
			XmlElement xmlElem = xmlDoc.CreateElement("ActivityInstance");
			xmlElem.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", Id));
			// Reading Definition.Name looks up the process and activity definitions, so export
			// needs both to be resolvable.
			xmlElem.AppendChild(ExportDefinitionInfo(xmlDoc));
			xmlElem.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "InstanceData", InstanceData));
			// State is read from the factory at export time.
			xmlElem.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "State", State));
			xmlElem.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "CreationTime", CreationTime));
			return xmlElem;
		}

		/// <summary>
		/// 添加实例数据
		/// </summary>
		/// <param name="operationName">实例操作名称</param>
		public void AddInstanceData(string operationName)
		{
			// Both shorter overloads log with an empty description; this one also uses the current
			// time.
			AddInstanceData(operationName, DateTime.Now, string.Empty);
		}

		/// <summary>
		/// 添加实例数据
		/// </summary>
		/// <param name="operationName">操作名</param>
		/// <param name="operateTime">操作时间</param>
		public void AddInstanceData(string operationName, DateTime operateTime)
		{
			AddInstanceData(operationName, operateTime, string.Empty);
		}

		/// <summary>
		/// 添加实例数据
		/// </summary>
		/// <param name="operationName">操作名</param>
		/// <param name="operateTime">操作时间</param>
		/// <param name="desc">描述</param>
		public void AddInstanceData(string operationName, DateTime operateTime, string desc)
		{
			// Each call parses the whole log, appends one Operation element under the document's
			// first child and reserializes it, so the cost grows with the number of entries.
			XmlDocument xmlDoc = GetDataDoc();
			XmlElement xmle = xmlDoc.CreateElement("Operation");
			xmle.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "OperationTime", operateTime.ToString()));
			xmle.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name", operationName));
			xmle.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Description", desc));
			xmlDoc.FirstChild.AppendChild(xmle);
			string strInstanceData = xmlDoc.InnerXml;
			// The field is updated only after the factory call returns, so a failing save leaves
			// the in-memory log as it was.
			ActivityInstanceFactory.Instance.SetInstanceData(this, strInstanceData);
			InstanceData = strInstanceData;
		}

		/// <summary>
		/// 获取数据源
		/// </summary>
		/// <returns>数据源对象</returns>
		protected XmlDocument GetDataDoc()
		{
			XmlDocument xmldoc;
			// A null, empty or whitespace-only log starts from a fresh document made by
			// WorkflowUtils.
			if(InstanceData == null || InstanceData.Trim() == string.Empty)
				xmldoc = WorkflowUtils.CreateActivityInstanceData();
			else
			{
				xmldoc = new XmlDocument();
				// Clearing the resolver keeps LoadXml from fetching external DTDs or entities
				// referenced by the stored text.
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml(InstanceData);				
			}
			return xmldoc;
		}

		/// <summary>
		/// 导出定义信息
		/// </summary>
		/// <param name="xmlDoc">xml文档对象</param>
		/// <returns>定义信息元素</returns>
		private XmlElement ExportDefinitionInfo(XmlDocument xmlDoc)
		{
			XmlElement xmlElem = xmlDoc.CreateElement("Definition");
			xmlElem.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", DefinitionId));
			xmlElem.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name", Definition.Name));
			return xmlElem;
		}
		#endregion

		/// <summary>
		/// 活动节点前端的状态转移s
		/// </summary>
		public TransitionInstanceCollection PreTransitionInstances
		{
			get
			{
				// Fetched on each access; CreateWorkItems and PreActivityActors read it to find
				// how this instance was reached.
				return TransitionInstanceFactory.Instance.GetPreTransitionInstanceList(this);
			}
		}

		/// <summary>
		/// 活动节点后端的状态转移s
		/// </summary>
		public TransitionInstanceCollection PostTransitionInstances
		{
			get
			{
				return TransitionInstanceFactory.Instance.GetPostTransitionInstanceList(this);
			}
		}

		/// <summary>
		/// 将用户与活动实例关联
		/// </summary>
		/// <param name="users">用户</param>
		public void AddActors(UserCollection users)
		{
			// One factory call per user, in collection order; a null collection throws on Count.
			for(int i=0;i<users.Count;i++)
			{
				ActivityInstanceFactory.Instance.AddActorToActivityInstance(this, users[i]);
			}
		}

		/// <summary>
		/// 将用户与活动实例创建关联
		/// </summary>
		/// <param name="user">用户</param>
		public void AddActor(User user)
		{
			ActivityInstanceFactory.Instance.AddActorToActivityInstance(this, user);
		}

		/// <summary>
		/// 与当前活动实例关联的用户
		/// </summary>
		public UserCollection Actors
		{
			get
			{
				return ActivityInstanceFactory.Instance.GetActivityInstanceActors(this);
			}
		}

		/// <summary>
		/// 当前执行人，他执行完上一活动，转移到此活动，\当前执行活动工作任务的执行人
		/// </summary>
		public UserCollection PreActors
		{
			get
			{
				UserCollection users = new UserCollection();
				// Gathers the participants of every current work item of this instance, appending
				// each item's users in turn.
				foreach(WorkItem wi in WorkItems)
				{
					users.AddRang(wi.Participants);
				}
				return users;
			}
		}

		/// <summary>
		/// 上一活动执行人列表
		/// </summary>
		internal UserCollection PreActivityActors
		{
			get
			{
				UserCollection users = new UserCollection();
				// For each incoming transition instance, the actors of the activity instance it
				// came from are appended.
				foreach(TransitionInstance ti in PreTransitionInstances)
				{
					users.AddRang(ti.From.Actors);
				}
				return users;
			}
		}


		#region IAttributeAccessor Members

		/// <summary>
		/// 查找属性值
		/// </summary>
		/// <param name="key">查询Key值</param>
		/// <returns>对象</returns>
		public object GetAttribute(string key)
		{
			throw new Exception("TODO");
		}

		/// <summary>
		/// 设置key对应的属性值
		/// </summary>
		/// <param name="key">key</param>
		/// <param name="value">value</param>
		public void SetAttribute(string key, object value)
		{
			throw new Exception("TODO");
		}
		
		/// <summary>
		/// 属性值集合
		/// </summary>
		public AttributeCollection Attributes
		{
			get
			{
				throw new Exception("TODO");
			}
		}
		#endregion		

		private bool OnInit(ActivityInstanceEventArgs e)
		{
			// Returns false only when a handler is registered and returns false; with several
			// handlers chained, the value of the last one decides.
			if(_events != null)
			{
				ActivityInstanceEventHandler handler = _events[EventInit] as ActivityInstanceEventHandler;
				if (handler != null && !handler(this, e))
				{
					return false;
				}
			}
			return true;
		}

		private bool OnActive(ActivityInstanceEventArgs e)
		{
			if(_events != null)
			{
				ActivityInstanceEventHandler handler = _events[EventActive] as ActivityInstanceEventHandler;
				if (handler != null && !handler(this, e))
				{
					return false;
				}
			}
			return true;
		}

		private bool OnSuspend(ActivityInstanceEventArgs e)
		{
			if(_events != null)
			{
				ActivityInstanceEventHandler handler = _events[EventSuspend] as ActivityInstanceEventHandler;
				if (handler != null && !handler(this, e))
				{
					return false;
				}
			}
			return true;
		}

		private bool OnResume(ActivityInstanceEventArgs e)
		{
			if(_events != null)
			{
				ActivityInstanceEventHandler handler = _events[EventResume] as ActivityInstanceEventHandler;
				if (handler != null && !handler(this, e))
				{
					return false;
				}
			}
			return true;
		}

		private bool OnComplete(ActivityInstanceEventArgs e)
		{
			if(_events != null)
			{
				ActivityInstanceEventHandler handler = _events[EventComplete] as ActivityInstanceEventHandler;
				if (handler != null && !handler(this, e))
				{
					return false;
				}
			}
			return true;
		}

		private bool OnTrans(ActivityInstanceEventArgs e)
		{
			if(_events != null)
			{
				ActivityInstanceEventHandler handler = _events[EventTrans] as ActivityInstanceEventHandler;
				if (handler != null && !handler(this, e))
				{
					return false;
				}
			}
			return true;
		}

		public event ActivityInstanceEventHandler InitEvent
		{
			add
			{
				// Handlers are stored under the static key objects, so each event keeps its own
				// chain in the shared list.
				Events.AddHandler(EventInit, value);
			}
			remove
			{
				Events.RemoveHandler(EventInit, value);
			}
		}

		public event ActivityInstanceEventHandler ActiveEvent
		{
			add
			{
				Events.AddHandler(EventActive, value);
			}
			remove
			{
				Events.RemoveHandler(EventActive, value);
			}
		}

		public event ActivityInstanceEventHandler CompleteEvent
		{
			add
			{
				Events.AddHandler(EventComplete, value);
			}
			remove
			{
				Events.RemoveHandler(EventComplete, value);
			}
		}

		public event ActivityInstanceEventHandler ResumeEvent
		{
			add
			{
				Events.AddHandler(EventResume, value);
			}
			remove
			{
				Events.RemoveHandler(EventResume, value);
			}
		}

		public event ActivityInstanceEventHandler SuspendEvent
		{
			add
			{
				Events.AddHandler(EventSuspend, value);
			}
			remove
			{
				Events.RemoveHandler(EventSuspend, value);
			}
		}

		public event ActivityInstanceEventHandler TransEvent
		{
			add
			{
				Events.AddHandler(EventTrans, value);
			}
			remove
			{
				Events.RemoveHandler(EventTrans, value);
			}
		}
	}
}
