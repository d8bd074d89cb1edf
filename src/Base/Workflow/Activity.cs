/*
 * Models one workflow step that is built from a data row, written back through CopyTo, and lazily
 * resolves its process, form, message template and instance list through singleton factories,
 * caching each one after the first load. Its transitions, attributes and participants are queried
 * again on every access, so they always reflect stored state. Trans moves an activity instance
 * forward along the first forward transition that accepts it, and it completes the process
 * instance when no forward transition exists. TransBack does the same along back transitions.
 * ExportXml combines the fields, attributes, template and participants into one element. Two
 * collections wrap DataTables and build a fresh typed entry from a row on each index read.
 */
using System;
using System.Data;
using System.Xml;

using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Xml;
using Kingdee.ERP.HRMS.Workflow.WorkflowDAL;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	[Serializable()]
	public class Activity:IEntry,IAttributeAccessor{
		#region Attributes
		private Guid _id;
		private string _name;
		private int _priority;
		private string _desc;
		private AutomationMode _startMode;
		private AutomationMode _finishMode;
		private int _duration;
		private TimeUnit _durationUnit;
		private ActivityInstanceMode _instanceMode;
		private string _layout;
		private ActivityType m_type;
		#endregion
		#region Relations
		private Guid _processId;
		private Guid _formId;
		#endregion


		#region Ctors
        /// <summary>
        /// 空流程
        /// </summary>
		public Activity(){
		}
		/// <summary>
		/// Reads each column by name, and the five enum columns are cast from their stored
		/// integers, so the row must contain all of these columns. CopyTo writes the same names, so
		/// a row survives a round trip.
		/// </summary>
		public Activity(DataRow dataRow)
		{
			DbUtils.GetValue(dataRow,"Id",out _id);
			DbUtils.GetValue(dataRow,"Name",out _name);
			DbUtils.GetValue(dataRow,"ProcessId",out _processId);
			DbUtils.GetValue(dataRow,"FormId",out _formId);
			DbUtils.GetValue(dataRow,"Description",out _desc);
			DbUtils.GetValue(dataRow,"Duration",out _duration);
			DbUtils.GetValue(dataRow,"Layout",out _layout);
			DbUtils.GetValue(dataRow,"Priority",out _priority);
			_durationUnit = (TimeUnit)DbUtils.GetInt32Value(dataRow["DurationUnit"]);
			_instanceMode = (ActivityInstanceMode)DbUtils.GetInt32Value(dataRow["InstanceMode"]);
			_startMode = (AutomationMode)DbUtils.GetInt32Value(dataRow["StartMode"]);
			_finishMode=(AutomationMode)DbUtils.GetInt32Value(dataRow["FinishMode"]);
			// CopyTo stores this field, while ExportXml writes the virtual Type property, which
			// for the base class is always Normal whatever the row held.
			m_type=(ActivityType)DbUtils.GetInt32Value(dataRow["ActivityType"]);
		}
		#endregion

		#region Properties
		
		public Guid Id{
			get{return _id;}
		}
		public string Description{
			get{return _desc;}
		}
		public string Name{
			get{return _name;}
		}

		private Process _process;
		/// <summary>
		/// Loads by _processId on the first get and caches the result. The setter replaces only the
		/// cache and leaves _processId, which CopyTo persists, unchanged.
		/// </summary>
		public Process Process{
			get{
				if(_process == null){
					_process = ProcessFactory.Instance.GetProcess(_processId);
				}
				return _process;
			}
			set{_process = value;}
		}

		public ActivityInstanceMode InstanceMode{
			get{return _instanceMode;}
		}
		
		public string Layout{
			get{return _layout;}
		}

		private Kingdee.ERP.HRMS.Form.Form _form;
        //获取本环节所对应的自定义表单
		public Kingdee.ERP.HRMS.Form.Form Form{
			get{
				if(this._form == null){
					_form = Kingdee.ERP.HRMS.Form.FormFactory.Instance.GetForm(_formId);
				}
				return _form;
			}
			// The value must not be null because value.Id is read. The setter updates the cache
			// and the id, then persists the link through ActivityFactory right away, not at CopyTo
			// time.
			set{
				_form = value;
				_formId = value.Id;
                ActivityFactory.Instance.SetActivityForm(this,value);
			}

		}
		#endregion
		#region IEntry.Exchange(DataRow dataRow)

		Guid IEntry.ID{
			get{return _id;}
		}

		/// <summary>
		/// Enums are written as ints, matching the casts in the DataRow constructor.
		/// </summary>
		public void CopyTo(DataRow dataRow){
			dataRow["Id"] = _id;
			dataRow["Name"] = _name;
			dataRow["Description"] = _desc;
			dataRow["Duration"]= _duration;
			dataRow["DurationUnit"]= (int)_durationUnit;
			dataRow["InstanceMode"]= (int)this.InstanceMode;
			dataRow["StartMode"]= (int)_startMode;
			dataRow["FinishMode"]= (int)_finishMode;
			dataRow["ActivityType"]=(int)m_type;
			dataRow["Layout"]= this.Layout;
			dataRow["Priority"]= _priority;
			dataRow["ProcessId"] = _processId;
			dataRow["FormId"] = _formId;
		}

		#endregion

		#region 消息模板
		
     
		private WorkItemTemplate m_workItemTemplate;
		/// <summary>
		/// 返回环节对应的消息模板，用于短消息的格式控制。
		/// </summary>
		public WorkItemTemplate WorkItemTemplate{
			// Only a non-null result is cached, so a step with no template queries the factory
			// again on every read.
			get{
				if(m_workItemTemplate==null)
				{
					m_workItemTemplate = WorkItemTemplateFactory.Instance.GetWorkItemTemplate(this);
				}
				return m_workItemTemplate;
			}
		}
		#endregion



		#region Attributes
		/// <summary>
        /// 时间单位（天，小时，分钟）：控制是否超期的时间单位。
		/// </summary>
		public TimeUnit DurationUnit{
			get{return _durationUnit;}
		}
		/// <summary>
		/// 时间长度：环节超期的限定时间。
		/// </summary>
		public int Duration{
			get{return _duration;}
		}
		/// <summary>
		/// 下限环节的触发机制（自动、手动）
		/// </summary>
		public AutomationMode FinishMode{
			get{return _finishMode;}
		}
		/// <summary>
		/// 当前环节的触发机制（自动、手动）
		/// </summary>
		public AutomationMode StartMode{
			get{return _startMode;}
		}
		#endregion

		#region Transition Relation

        /// <summary>
        /// 是否有退回转移
        /// </summary>
		public bool HasBackTransition{
			get{
                // Runs a fresh factory query each time, like every transition property here.
                return this.BackTransitions.Count > 0;
			}
		}

        /// <summary>
        /// 返回转移
        /// </summary>
        public TransitionCollection BackTransitions
        {
			get{
                return TransitionFactory.Instance.GetBackTransitions(this);
			}
		}

		/// <summary>
		/// 后转移集合。
		/// </summary>
		public TransitionCollection PostTrans
        {
			get{
				return TransitionFactory.Instance.GetPostTransitions(this);
			}
		}
        /// <summary>
        /// 下一步可达环节的集合
        /// </summary>
        public ActivityCollection PostActivities
        {
            get
            {
                // Keeps targets of non-back transitions from PostTrans. BackActivities keeps the
                // rest, so together they split PostTrans. BackActivities does not use
                // BackTransitions.
                TransitionCollection postTrans = this.PostTrans;
                ActivityCollection activities = new ActivityCollection();
                foreach (Transition transition in postTrans)
                {
                    if (!transition.IsBackTransition)
                    {
                        activities.Add(transition.To);
                    }
                }
                return activities;
            }
        }
        /// <summary>
        /// 下一步可返回环节的集合
        /// </summary>
        public ActivityCollection BackActivities
        {
            get
            {
                TransitionCollection postTrans = this.PostTrans;
                ActivityCollection activities = new ActivityCollection();
                foreach (Transition transition in postTrans)
                {
                    if (transition.IsBackTransition)
                    {
                        activities.Add(transition.To);
                    }
                }
                return activities;
            }
        }

		/// <summary>
		/// 是否是开始流程的节点。
		/// </summary>
		public bool IsStartActivity{
			// Triggers the lazy Process load and compares ids, not references.
			get{return this.Process.StartActivity.Id == _id;}
		}

		/// <summary>
		/// 是否是流程结束的节点
		/// </summary>
		/// <remarks>
		/// 当一个节点后不可以再有转移到的时候，就是流程进入了结束阶段。
		/// </remarks>
		public bool IsEndActivity{
			// Returns true when there are no post transitions or all of them are back transitions.
			// For example, [back, back] gives true and [back, forward] gives false. This is the
			// same rule under which Trans completes the process.
			get{
				TransitionCollection trans = this.PostTrans;
				if(trans.Count == 0){
					return true;
				}
				for(int i=0;i<trans.Count;i++){
					if (!trans[i].IsBackTransition){
					   return false;
				    }
				}
				return true;
			}
		}
        /// <summary>
        /// 前转移集合
        /// </summary>
        public TransitionCollection PreTrans
        {
			get{
				return TransitionFactory.Instance.GetPreTransitions(this);
			}
		}

        /// <summary>
        /// 环节类别
        /// </summary>
        public virtual ActivityType Type
        {
			get{
				return ActivityType.Normal;
			}
		}
		

		#endregion

		#region Participants

		/// <summary>
		/// Runs a query on every access, joining this process's participants to its link rows for
		/// this activity's id (processes may share activity and participant ids). The returned
		/// collection is backed by the result table.
		/// </summary>
		public virtual ParticipantCollection Participants{
			get{
				DbInfo dbinfo = new DbInfo();
				string selectSql = @"
					SELECT A.*
						FROM Wf_Participants A,Wf_ActivityParticipants B
							WHERE A.Id = B.ParticipantId and ActivityId= ? and A.ProcessId = ? and B.ProcessId = A.ProcessId
				";
				DataTable data ;
				dbinfo.RunSelectCommand(selectSql,out data,DbUtils.MakeGuidInParam("ActivityId",_id),DbUtils.MakeGuidInParam("ProcessId",_processId));
				return new ParticipantCollection(data);
			}
		}

		#endregion

		/// <summary>
		/// This method is for external called, normally user the method without transition automatic.
		/// activeNext not affract the next activity.
		/// </summary>
		/// <param name="activityInst"></param>
		public virtual bool Trans(ActivityInstance activityInst)
		{
			// Passes activeNext as false.
			return Trans(activityInst,false);
		}
        /// <summary>
        /// 针对当前环节做一次转移
        /// </summary>
        /// <remarks>
        /// 此方法是给环节实例调用时使用，一般要求make by yourself.
        /// </remarks>
        /// <param name="activityInst">当前环节的活动实例，用来为下一步活动实例指定办理人员。</param>
        /// <param name="activeNext">是否激活下一步骤</param>
        /// <returns></returns>
        public virtual bool Trans(ActivityInstance activityInst, bool activeNext)
        {
            // Tries forward transitions in collection order and stops at the first whose Trans
            // returns true. Back transitions are skipped. For example, with [back, A fails, B
            // succeeds], transCount becomes 2 and the method returns true at B. If B also fails,
            // it returns false and does not complete the process.
            TransitionCollection trans = this.PostTrans;
            //如果后续Transition数量为0，那么流程运行结束，将流程的运行状态修改为结束
            if (trans.Count == 0)
            {
                activityInst.ProcessInstance.Complete();
                return true;
            }
            int transCount = 0;
            for (int i = 0; i < trans.Count; i++)
            {
                if (!trans[i].IsBackTransition)
                {
                    transCount++;
                    if (trans[i].Trans(activityInst, activeNext))
                    {
                        return true;
                    }
                }
            }
            // A zero count here means every post transition was a back transition, so the process
            // instance is completed just as when the list is empty.
            if (transCount == 0)
            {
                activityInst.ProcessInstance.Complete();
                return true;
            }
            return false;           
        }
		public ConditionCollection PreConditions{
			get{throw new Exception("TODO");}
		}
		public ConditionCollection PostConditions{
			get{throw new Exception("TODO");}
		}

		/// <summary>
		/// 退回到当前环节
		/// </summary>
		public virtual bool TransBack(ActivityInstance activityInst)
		{
			return TransBack(activityInst,false);
		}

        /// <summary>
        /// 退回到当前环节
        /// </summary>
        /// <param name="activityInst">当前环节的活动实例，用来为下一步活动实例指定办理人员</param>
        /// <param name="activeNext">是否激活确认下一步骤</param>
        /// <returns></returns>
        public virtual bool TransBack(ActivityInstance activityInst, bool activeNext)
        {
            // Completes the process only when PostTrans is empty. If only forward transitions
            // exist, no back transition is tried and the method returns false without completing.
            TransitionCollection trans = this.PostTrans;
            if (trans.Count == 0)
            {
                activityInst.ProcessInstance.Complete();
                return true;
            }
            for (int i = 0; i < trans.Count; i++)
            {
                if (trans[i].IsBackTransition)
                {
                    if (trans[i].Trans(activityInst, activeNext))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region IEntry.ExportXml(XmlDocument xmlDoc)
		/// <summary>
		/// Children are appended in a fixed order: scalar fields, then attributes, then the
		/// optional template, then one Participant element per assigned participant. ActivityType
		/// comes from the virtual Type, so subclasses export their own kind.
		/// </summary>
		public XmlElement ExportXml(XmlDocument xmlDoc){
			XmlElement node = xmlDoc.CreateElement("Activity");
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Id",_id));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Name",_name));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Description",_desc));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Duration",_duration));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"DurationUnit",(int)this._durationUnit));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"InstanceMode",(int)this.InstanceMode));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"StartMode",(int)this._startMode));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"FinishMode",(int)this._finishMode));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"ActivityType",(int)this.Type));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Layout",this.Layout));
			node.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Priority",this._priority));
			node.AppendChild(Attributes.ExportXml(xmlDoc));

			if(this.WorkItemTemplate != null){
				node.AppendChild(this.WorkItemTemplate.ExportXml(xmlDoc));
			}

			XmlElement participant;
			string description;

			foreach(Participant pc in this.Participants){
				participant = XmlUtils.CreateXmlElement(xmlDoc,"Participant");
				participant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Name",pc.Name));
				// The participant's description relative to this step is passed through
				// ParseParticipantRefDescriptionInfo, so ids are shown as names.
				description = pc.GetDescriptionInfo(this);
				participant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Description",this.ParseParticipantRefDescriptionInfo(description)));
				node.AppendChild(participant);
			}

			return node;
		}

		/// <summary>
		/// Expects a comma-separated reference whose first segment is a Guid and whose second is
		/// its kind. A null or empty value, or a first segment that does not parse as a Guid, is
		/// returned unchanged. A valid Guid with no comma after it makes the index [1] throw
		/// IndexOutOfRangeException.
		/// </summary>
		private string ParseParticipantRefDescriptionInfo(string refDesc){
			if(refDesc == null || refDesc.Length == 0){
				return refDesc;
			}
            Guid refId; 
			try{
				refId = new Guid(refDesc.Split(',')[0]);
			}
			catch{
				return refDesc;
			}
            // The kind is lowercased, so "Activity" and "ACTIVITY" both match. Unknown kinds fall
            // through to default and return the text unchanged.
            string valueType = refDesc.Split(',')[1].ToLower();
			switch(valueType){
                //判断要替换的id是变量还是环节，根据(refId， valueType) 确定要替换的id的Name
				case "activity":
                    Activity act = ActivityFactory.Instance.GetActivity(_processId, refId);
					if(act != null){
						// Replace substitutes every occurrence of the Guid text with the name. For
						// example, "<guid>,activity" becomes "Approve,activity" when the activity
						// is named Approve.
						return refDesc.Replace(refDesc.Split(',')[0],act.Name);
					}
					else
                        throw new WorkflowException(HRResource.GetResource("节点 \"", "009004025393") + Name + HRResource.GetResource("\" 的处理者描述信息不合法！ \n refId is '", "009004025394") + refId + "'");
                case "process.variant":
                    ProcessServiceVariant proVar = ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(refId);
                    if (proVar != null)
                        return refDesc.Replace(refDesc.Split(',')[0], proVar.Name);
                    else
                        throw new WorkflowException(HRResource.GetResource("节点 \"", "009004025393") + Name + HRResource.GetResource("\" 的处理者描述信息不合法！ \n refId is '", "009004025394") + refId + "'");
               default:
					return refDesc;
			}
		}
		#endregion
		#region Participant Management

		public void AddParticipant(Guid participantId){
			// Persists the link immediately. Participants shows it on its next read because that
			// property queries again each time.
			ActivityFactory.Instance.AddParticipantToActivity(this,participantId);
		}
		public void AddParticipant(Guid participantId,string desc){
			ActivityFactory.Instance.AddParticipantToActivity(this,participantId,desc);
		}

		#endregion


		#region ActivityInstance Management

        /// <summary>
        /// 本环节所对应的环节实例
        /// </summary>
		public ActivityInstanceCollection Instances{
			// Cached after the first load, so instances created later are not seen through this
			// object.
			get{
				if(_instances == null){
					_instances = ActivityInstanceFactory.Instance.GetActivityInstanceList(this);
				}
				return _instances;
			}
		}
		/// <summary>
		/// 检查在流程实例中，环节实例是否可以被创建。
		/// </summary>
		/// <param name="procInst"></param>
		/// <returns></returns>
		internal bool IsValidToMakeInstance(ProcessInstance procInst){
			//如果指定了不允许重复创建同一个环节
			if(this.InstanceMode == ActivityInstanceMode.Once && procInst.GetActivityInstanceList(this).Count >0){
				//不允许再次创建该环节的实例。
				return false;
			}
			return true;
		}

        //子节点用到
        public int Priority
        {
            get
            {
                return this._priority;
            }
        }
	    #endregion

        #region Rap
        public object GetAttribute(string key)
		{
			// Lowercasing makes keys case-insensitive. Only "id" is served from the field, and all
			// other keys go to the attribute factory.
			key = key.ToLower();
			switch(key)
			{
				case "id":
					return _id;
				default:
					return ActivityAttributeFactory.Instance.GetActivityAttribute(this,key);
			}
		}

		public void SetAttribute(string key, object value)
		{
			key = key.ToLower();
			switch(key)
			{
				case "id":
					throw new Exception("the attribute 'id' is readonly");
				default:
					// A null value deletes the stored attribute instead of storing null, so
					// setting null and removing a key are the same operation.
					if(value == null)
					{
						ActivityAttributeFactory.Instance.RemoveActivityAttribute(this,key);
					}else
					{
						ActivityAttributeFactory.Instance.SetActivityAttribute(this,key,value);
					}
					break;
			}
		}

		public AttributeCollection Attributes
		{
			get
			{
					// Fetched fresh on every access, so ExportXml includes changes made through
					// SetAttribute.
					return ActivityAttributeFactory.Instance.GetActivityAttributeList(this);
			}
		}

		#endregion

		private ActivityInstanceCollection _instances;
	}


    /// <summary>
    /// 路由活动
    /// </summary>
    public class RouteActivity : Activity
    {
		public RouteActivity(){
			throw new WorkflowException("To be supplied.");
		}
		
		/// <summary>
		/// Makes ExportXml write Route as this step's type.
		/// </summary>
		public override ActivityType Type{
			get{return ActivityType.Route;}
		}

		/// <summary>
		/// Overrides only the one-argument overload. It fires every post transition, back ones
		/// included, ignores their results and always returns true. Calling Trans(inst, activeNext)
		/// still runs the inherited forward-only logic.
		/// </summary>
		public override bool Trans(ActivityInstance activityInst){
			TransitionCollection trans = this.PostTrans;
            //接受、处理消息
            foreach(Transition t in trans){
				t.Trans(activityInst);
			}
			return true;
		}
	}


	#region ParticipantCollection
    /// <summary>
    /// 审批角色集合
    /// </summary>
	public class ParticipantCollection:EntryCollection
	{
		public ParticipantCollection()
		{
		}
		public ParticipantCollection(DataTable data):base(data)
		{
		}

		protected override void InitDataTable(){
			// Gives an empty collection the participant schema, so rows added later have the
			// columns the Participant constructor reads.
			m_data = ParticipantFactory.Instance.SchemaTable;
		}

		public void Add(Participant item)
		{
			this.BaseAdd(item);
		}
		public void AddAt(int pos, Participant item)
		{
			this.BaseInsert(pos, item);
		}
		public bool Contains(Participant value)
		{
			return this.BaseContains(value);
		}
		public void Remove(Participant value)
		{
			this.BaseRemove(value);
		}
		public int IndexOf(Participant value)
		{
			return this.BaseIndexOf(value);
		}
		public new Participant this[int index] 
		{
			get 
			{
                // Builds a new Participant from the row on each read, so changes to the returned
                // object reach the table only when it is assigned back through the setter, which
                // copies it into the row.
                return new Participant(m_data.Rows[index]);
			}
			set
			{
				if(value == null)
				{
					// A null value is rejected before CopyTo is called on it.
					throw new ArgumentException("value");
				}
				value.CopyTo(m_data.Rows[index]);
			}
		}
		protected override object GetItem(int index)
		{
			// Routes the base class's untyped access through the typed indexer, so both paths read
			// and write rows the same way.
			return this[index];
		}
        protected override void SetItem(int index, object value)
        {
            // The cast throws InvalidCastException for anything that is not a Participant.
            this[index] = (Participant)value;
        }
    }
	#endregion


	#region PackageCollection

	/// <summary>
	/// Mirrors ParticipantCollection for packages, using PackageFactory's schema and rows.
	/// </summary>
	public class PackageCollection:EntryCollection
	{
		public PackageCollection()
		{
		}
		public PackageCollection(DataTable data):base(data)
		{
		}

		protected override void InitDataTable(){
			m_data = PackageFactory.Instance.SchemaTable;
		}

		public void Add(Package item)
		{
			this.BaseAdd(item);
		}
		public void AddAt(int pos, Package item)
		{
			this.BaseInsert(pos, item);
		}
		public bool Contains(Package value)
		{
			return this.BaseContains(value);
		}
		public void Remove(Package value)
		{
			this.BaseRemove(value);
		}
		public int IndexOf(Package value)
		{
			return this.BaseIndexOf(value);
		}
		public new Package this[int index] 
		{
			get 
			{
				// Each read returns a new Package from the row, so edits need the setter to
				// persist.
				return new Package(m_data.Rows[index]);				
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentException("value");
				}
				value.CopyTo(m_data.Rows[index]);
			}
		}
		protected override object GetItem(int index)
		{
			return this[index];
		}
        protected override void SetItem(int index, object value)
        {
            // The cast throws InvalidCastException for anything that is not a Package.
            this[index] = (Package)value;
        }
    }
	#endregion


}
