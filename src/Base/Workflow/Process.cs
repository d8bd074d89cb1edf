using System;
using System.Data;
using System.Collections;
using System.Xml;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Human;
using Kingdee.ERP.HRMS.Xml;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// Process 的摘要说明。
	/// </summary>
	[Serializable]
	public class Process : IEntry, IAttributeAccessor
	{
		private Guid _id;// 流程定义Id

		private Guid _packageId;//流程包Id

		private Guid _authorId;//流程创建者Id

		private Guid _responsibleId;//流程管家Id

		private Guid _startActivityId;//开始活动的Id

		private PublicationStatus _publicationStatus;//流程发布状态

		private int _version;//流程版本

		private string _desc;//流程定义描述

		private bool _isCrossCompany;//是否跨公司

		/// <summary>
		/// Not read by LoadData, so it keeps the enum's default value for processes built from a
		/// data row.
		/// </summary>
		private ActivityInstanceMode _instanceMode;//活动实例运行模式

		/// <summary>
		/// Hour is only the initial value; LoadData does not read a duration unit and no code in
		/// this class assigns the field afterwards.
		/// </summary>
		private TimeUnit _durationUnit = TimeUnit.Hour;//活动实例运行的时间单位

		private string _name;//流程名字

		private DateTime _creationTime;//流程的创建时间

		private string _dataSchema; //文档结构

		private string _layout; //布局信息

		private Guid _formId; //表单Id

		/// <summary>
		/// Cache for the Form getter, filled on first access by looking up _formId; the Form setter
		/// replaces it.
		/// </summary>
		private Form.Form _form; // 表单

		/// <summary>
		/// Cache for Responsible; the lookup uses both this process id and _responsibleId.
		/// </summary>
		private Participant m_responsible; // 流程管家

		/// <summary>
		/// Resolved on first access of StartActivity by matching _startActivityId against
		/// Activities.
		/// </summary>
		private Activity _startActivity;

		/// <summary>
		/// Cache for Transitions, loaded once per instance.
		/// </summary>
		private TransitionCollection m_transitions;

		/// <summary>
		/// Cache for Activities, loaded once per instance; StartActivity and the exporters iterate
		/// it.
		/// </summary>
		private ActivityCollection m_activitys;

		/// <summary>
		/// Cache for Participants, loaded once per instance and used by ExportHeader.
		/// </summary>
		private ParticipantCollection m_participants;

		/// <summary>
		/// Cache for Package, loaded from _packageId on first access.
		/// </summary>
		private Package _package;

		#region 以下变量作版本升级用
		private int processType=0;//导出格式选项(0、 1.0.1.2  1、 1.1)
		/// <summary>
		/// Index 0 is the Id of the service-operation Application and the Tool used by the start
		/// activity; index 1 is the Id of the multi-approve Application and the Tool used by every
		/// other activity. The Tool ids in activities therefore match Application ids in the same
		/// export.
		/// </summary>
		private string[] applicationIds = new string[] { "94b471c1-fcb3-4abc-9b2d-fed0a6dbc6ba", 
														   "cd87bc3b-bfcb-4fe4-a173-45ba37d2ef3f" };//操作绑定WorkApplication的应用程序标示
		/// <summary>
		/// Separate document that holds the graphical layout. CreateStart recreates it for each
		/// export, and CreateExtendedAttributes writes its inner markup into the Layout extended
		/// attribute.
		/// </summary>
		private XmlDocument layoutXml;
		/// <summary>
		/// Root element of layoutXml; every node and transition group is appended here in creation
		/// order.
		/// </summary>
		private XmlElement layoutRoot;
		/// <summary>
		/// Horizontal step between consecutive activities. The start activity advances the cursor
		/// by half of it, and routers are placed half a step to either side.
		/// </summary>
		private double activityXoffset = 300;//活动之间的X方向距离量
		/// <summary>
		/// Vertical distance subtracted from the cursor Y for routers, end nodes and transition
		/// endpoints that sit above the main row.
		/// </summary>
		private double rootActivityYoffset = 120;//根活动和分支节点路径之间Y方向偏移量
        /// <summary>
        /// Random id of the synthetic start node made in CreateActivitiesAndTransitions. It is
        /// written again as the StartActivity extended attribute, so both places carry the same
        /// value.
        /// </summary>
        private string startId;
        /// <summary>
        /// Pipe-separated list of DataField ids that CreateParticipants adds for variant
        /// participants, such as "EM_ID|PositionId_3". It stays null while none has been added,
        /// which CreateApplications and AddActualParameters test before splitting it.
        /// </summary>
        private string _newDataField=null;//新的参与人字段

		/// <summary>
		/// Running layout cursor. CreateStart sets it to (20,260), each CreateActivity moves X to
		/// the right, and routers, end nodes and transition lines are placed relative to its
		/// current value.
		/// </summary>
		private previousActivityPoint previousActivityXY;

		/// <summary>
		/// Mutable X/Y pair used only as the layout cursor.
		/// </summary>
		public class previousActivityPoint
		{
			private double x;
			private double y;
			public double X
			{
				get{return x;}
				set{x=value;}
			}
			public double Y
			{
				get{return y;}
				set{y=value;}
			}
			public previousActivityPoint(double x,double y)
			{
				this.x=x;
				this.y=y;
			}
		}
		#endregion //版本升级变量

		/// <summary>
		/// Leaves every field at its default; the data-row constructor chains to it.
		/// </summary>
		public Process()
		{
		}

		/// <summary>
		/// Builds a process whose header fields come from a Wf_Processes row.
		/// </summary>
		public Process(DataRow dataRow)	:this()
		{
			LoadData(dataRow);
		}

		/// <summary>
		/// Copies the persisted columns into backing fields through DbUtils.GetValue. Lazily cached
		/// objects such as the form, package or activities are not touched, so anything already
		/// cached keeps its earlier value.
		/// </summary>
		public void LoadData(DataRow dataRow)
		{
			DbUtils.GetValue(dataRow, "Id", out _id);
			DbUtils.GetValue(dataRow, "PackageId", out _packageId);
			DbUtils.GetValue(dataRow, "FormId", out _formId);
			DbUtils.GetValue(dataRow, "AuthorId", out _authorId);
			DbUtils.GetValue(dataRow, "Name", out _name);
			DbUtils.GetValue(dataRow, "StartActivityId", out _startActivityId);
			DbUtils.GetValue(dataRow, "ResponsibleId", out _responsibleId);
			// The status column is read as an integer and cast to the enum, so it holds the enum's
			// numeric value.
			this._publicationStatus = (PublicationStatus) DbUtils.GetInt32Value(dataRow["PublicationStatus"]);
			DbUtils.GetValue(dataRow, "IsCrossCompany", out _isCrossCompany);
			DbUtils.GetValue(dataRow, "Version", out _version);
			DbUtils.GetValue(dataRow, "DataSchema", out _dataSchema);
			DbUtils.GetValue(dataRow, "Layout", out _layout);
			DbUtils.GetValue(dataRow, "Description", out _desc);
			DbUtils.GetValue(dataRow, "CreationTime", out _creationTime);
		}

		#region IObject 成员

		public Participant Responsible
		{
			get
			{
				// A null result is not cached, so a missing participant is queried again on each
				// access.
				if(m_responsible == null)
				{
					m_responsible = ParticipantFactory.Instance.GetParticipant(this.Id, _responsibleId);
				}
				return m_responsible;
			}
		}

		public TimeUnit DurationUnit
		{
			get
			{
				return this._durationUnit;
			}
		}

		public ActivityInstanceMode InstanceMode
		{
			get
			{
				return this._instanceMode;
			}
		}

		public System.DateTime CreationTime
		{
			get
			{
				return this._creationTime;
			}
		}

		public string DataSchema
		{
			get
			{
				return this._dataSchema;
			}
		}

		public Kingdee.ERP.HRMS.Form.Form Form
		{
			get
			{
				if(this._form == null)
				{
					this._form = FormFactory.Instance.GetForm(this._formId);
				}
				return this._form;
			}
			set
			{
				// Reads the property rather than the field, so an old form that was never cached
				// is first loaded from the previous _formId; this must happen before _form and
				// _formId are overwritten.
				Kingdee.ERP.HRMS.Form.Form oldForm = this.Form;
				this._form = value;
				// The new value is dereferenced, so assigning null throws here after _form has
				// already been changed.
				this._formId = value.Id;
				// Propagates the new form to the activities before the old form is dropped.
				ProcessFactory.Instance.SetActivityForm(this, value);

				// A process with no earlier form has nothing to drop.
				if(oldForm != null)
				{
					FormFactory.Instance.DropForm(oldForm);
				}
			}
		}

		public Guid Id
		{
			get
			{
				return this._id;
			}
		}

		public bool IsCrossCompany
		{
			get
			{
				return this._isCrossCompany;
			}
		}

		public string Layout
		{
			get
			{
				return this._layout;
			}
		}

		public string Name
		{
			get
			{
				return this._name;
			}
		}

		public PublicationStatus PublicationStatus
		{
			get
			{
				return this._publicationStatus;
			}
		}

		public int Version
		{
			get
			{
				return _version;
			}
		}

		public string Description
		{
			get
			{
				return this._desc;
			}
		}

		public Activity StartActivity
		{
			get
			{
				if(_startActivity == null)
				{
					// this process's own row: processes may share activity ids (Wf_Activities is keyed by ProcessId, Id)
					foreach (Activity activity in this.Activities)
					{
						if (activity.Id == this._startActivityId)
						{
							_startActivity = activity;
						}
					}
					// Stays null when no activity matches, for example when _startActivityId is
					// empty. Because null is not cached, each access repeats the scan.
					if (_startActivity != null) _startActivity.Process = this;
				}
				return _startActivity;
			}
		}

		#endregion

		#region ICommonProperty 成员

		public Package Package
		{
			get
			{
				if(this._package == null)
				{
					// Loaded once; later changes to _packageId do not refresh the cached package.
					this._package = PackageFactory.Instance.GetPackage(this._packageId);
				}
				return this._package;
			}
		}
		#endregion

		#region IEntry 成员

		/// <summary>
		/// Explicit interface member; it returns the same value as Id.
		/// </summary>
		Guid IEntry.ID
		{
			get
			{
				return this.Id;
			}
		}

		public void CopyTo(DataRow dataRow)
		{
			// Writes the header fields back to the row from the backing fields and properties;
			// PublicationStatus is stored as the enum value.
			dataRow["Id"] = Id;
			dataRow["AuthorId"] = this._authorId;
			dataRow["PackageId"] = this._packageId;
			dataRow["StartActivityId"] = this._startActivityId;
			dataRow["ResponsibleId"] = this._responsibleId;
			dataRow["Name"] = this.Name;
			dataRow["Description"] = this.Description;
			dataRow["PublicationStatus"] = this.PublicationStatus;
			dataRow["IsCrossCompany"] = this.IsCrossCompany;
			dataRow["Version"] = this.Version;
			dataRow["DataSchema"] = this.DataSchema;
			dataRow["Layout"] = this.Layout;
			dataRow["Description"] = this.Description;
		}
		#endregion

		/// <summary>
		/// 流程中的所有活动
		/// </summary>
		public ActivityCollection Activities
		{
			get
			{
				// Loaded once by asking the factory for this process's activity list;
				// StartActivity, the participant export and AddNewActivityAttribute all iterate
				// this cached collection.
				if(this.m_activitys == null)
				{
					this.m_activitys = ActivityFactory.Instance.GetActivityList(this);
				}
				return this.m_activitys;
			}
		}

        public string ActivitiesNameString
        {
            get
            {
				// Produces a chain such as "Start(50%)-->Review(30%)". The Weight attribute is
				// multiplied by 10, so a Weight of "5" becomes 50.
				decimal rate=0;
				

				// A missing attribute or an unparseable value throws inside ToString or Parse, and
				// the catch turns that into 0%.
				try
				{
					rate=decimal.Parse(this.StartActivity.GetAttribute("Weight").ToString())*10;
				}
				catch
				{
					rate= 0;
				}

                string strActivities = string.Empty;
                strActivities = StartActivity.Name+"("+rate+"%)";
                Activity curActivity = StartActivity;
                // The loop runs at most Count-1 times, so the walk cannot go past the number of
                // activities even if transitions lead back. Once an activity has no successor, the
                // remaining iterations add nothing.
                for (int i = 1; i < Activities.Count; i++)
                {
                    // Only the first post activity is followed at each step, so branches other
                    // than the first are not listed.
                    ActivityCollection posAn = curActivity.PostActivities;
                    if (posAn.Count > 0)
                    {
						decimal rate1=0;
						
						try
						{
							rate1=decimal.Parse(posAn[0].GetAttribute("Weight").ToString())*10;
						}
						catch
						{
							rate1= 0;
						}

						// The compound assignment and the plain assignment both store the same
						// concatenated string.
						strActivities = strActivities += "-->" + posAn[0].Name+"("+rate1+"%)";
                        curActivity = posAn[0];
                    }
                }
                return strActivities;
            }
        }

		/// <summary>
		/// 流程中连线的定义
		/// </summary>
		public TransitionCollection Transitions
		{
			get
			{
				if(this.m_transitions == null)
				{
					this.m_transitions = TransitionFactory.Instance.GetTransitionList(this);
				}
				return this.m_transitions;
			}
		}

		/// <summary>
		/// 按Id获得流程定义
		/// </summary>
		/// <param name="processId">流程定义Id</param>
		/// <returns>流程定义</returns>
		public static Process GetProcess(Guid processId)
		{
			DataTable dataTable;
			string sql = 
				@"
				Select *
					From Wf_Processes 
					Where Id = ?
				";
			// Uses a positional parameter for the id instead of concatenating it into the SQL
			// text.
			DbUtils.RunSelectCommand(sql, out dataTable, DbUtils.MakeGuidInParam("", processId));

			// Returns null when no row matches; when rows exist only the first is used.
			if (dataTable.Rows.Count <= 0)
			{
				return null;
			}
			else
			{
				return new Process(dataTable.Rows[0]);
			}
		}

		public bool CheckForm(out string message)
		{
			// With no form bound the method returns false and leaves the message null, so callers
			// cannot rely on a message being set on failure.
			message = null;

			if(this.Form == null)
			{
				return false;
			}

			bool ret = true;

			// 取流程的关键字段
			ArrayList keyData = ProcessFormKeyData.List(this);

			// 取表单上用到的关键字段
			Hashtable mapping = this.GetKeyDataUsed(keyData);

			// 检查表单上的各个表单项，看是否
			FormItemCollection dlgItems = this.Form.Items;

			// 看关键字是否绑定，如果已绑定，则在上表中找到相应项，并设置标志为true
			Service service = ServiceFactory.Instance.GetService(this);

			// Every top-level item is walked, and HasKeyData recurses into its children, so nested
			// items can also satisfy key data.
			for(int i = 0; i < dlgItems.Count; i++)
			{
				HasKeyData(dlgItems[i], mapping, keyData, service);
			}


			foreach(ProcessFormKeyData data in keyData)
			{
				// The key data named "备注" is exempt and never makes the check fail.
				if(data.Name != "备注")
				{
					// Once ret is false it stays false, and the following test returns at once.
					// The message therefore names the first unmapped key data in list order; for
					// example, with A mapped and B unmapped it names B.
					ret = ret && (bool)mapping[data];
				}
				if(!ret)
				{
					message = HRResource.GetResource("流程关键字段", "009004025482") + "\"" + data.Name + "\"" + HRResource.GetResource("必须与输入元素映射或者必须填写!", "009004025484");
					return false;
				}
			}

			// 还要检查输入元素是否全部绑定/已初始化
			ret = false;

			// Runs only after all key data passed. The first item in depth-first order that is an
			// uninitialized input control fails the check.
			for(int i = 0; i < dlgItems.Count; i++)
			{
				if(IsNotInited(dlgItems[i]))
				{
					message = HRResource.GetResource("输入元素必须全部初始化！", "009004025483");
					return false;
				}
			}

			return true;
		}



		/// <summary>
		/// Marks a key data as satisfied when an item is bound to it by KeyDataID and at least one
		/// condition holds: the service does not need that key, the item's value source is not an
		/// activity participant, or the item does not allow null. An entry already set to true is
		/// never reset.
		/// </summary>
		private void HasKeyData(FormItem item, Hashtable mapping, ArrayList keyData, Service service)
		{
			foreach(ProcessFormKeyData data in keyData)
			{
				if(item.KeyDataID == data.ID)
				{
					if(!service.BizInfoHandler.IsNeededKeyData(this, data) || !item.ValueSource.IsActivityParticipant() || !item.AllowNull)
					{
						mapping[data] = true;
					}
				}
			}

			// Recurses into child items so bindings anywhere in the form tree count.
			FormItemCollection childItems = item.Items;
			for(int i = 0; i < childItems.Count; i++)
			{
				HasKeyData(childItems[i], mapping, keyData, service);
			}
		}

		/// <summary>
		/// Depth-first search. It returns true at the first input control whose value source is not
		/// initialized, checking the item before its children.
		/// </summary>
		private bool IsNotInited(FormItem item)
		{
			if(item.IsInputControl())
			{
				if(item.ValueSource.IsNotInit())
				{
					return true;
				}
			}

			FormItemCollection subItems = item.Items;
			for(int i = 0; i < subItems.Count; i++)
			{
				if(IsNotInited(subItems[i]))
				{
					return true;
				}
			}

			return false;
		}

		private Hashtable GetKeyDataUsed(ArrayList keyData)
		{
			// Starts every key data at false so the cast in CheckForm always finds a bool.
			// Hashtable.Add throws if the same key data appears twice in the list.
			Hashtable ret = new Hashtable();
			for(int i = 0; i < keyData.Count; i++)
			{
				ret.Add(keyData[i], false);
			}
			return ret;
		}

		/// <summary>
		/// Has no body; calling it reloads nothing and clears no cache.
		/// </summary>
		public void Refresh()
		{
		}

		/// <summary>
		/// 流程添加活动
		/// 创建一个新的活动，新创建的活动实现保存到持久层
		/// </summary>
		/// <param name="name">活动名</param>
		/// <param name="description">活动描述</param>
		/// <returns>新创建的活动</returns>
		internal Activity AddActivity(string name, string description)
		{
			// Defaults: automatic start and finish, normal type, multiple instances, duration -1
			// in hours, priority 3, and no layout.
			return AddActivity(name, description, AutomationMode.Automatic, AutomationMode.Automatic, ActivityType.Normal, ActivityInstanceMode.Multiple, -1, TimeUnit.Hour, 3, null);
		}

		internal Activity AddActivity(string name, string description, AutomationMode startMode, AutomationMode finishMode, ActivityType type, ActivityInstanceMode instanceMode, int duration, TimeUnit durationUnit, int priority, string layout)
		{
			ActivityFactory factory = ActivityFactory.Instance;

			// The factory takes priority before durationUnit, while this method's parameters have
			// them the other way round, so the call swaps their positions.
			return factory.CreateActivity(this, name, description, startMode, finishMode, type, instanceMode, duration, priority, durationUnit, layout); 
		}

		internal Transition AddTransition(string name, string description, Activity from, Activity to)
		{
			WorkflowEnactmentRuleService enactementService = new WorkflowEnactmentRuleService();

			// The rule service persists the transition and returns its id, which is then used to
			// reload it through the factory.
			Guid transId =  enactementService.CreateTransition(from.Id, to.Id, this.Id, name, null, description);

			return TransitionFactory.Instance.GetTransition(transId);
		}

		#region 导出XPDL文件格式  processType(0-1.0.1.2  1-1.1)
        /// <summary>
        /// 生成工作流XML文件
        /// </summary>
        /// <returns>生成工作流XML文件</returns>
		public XmlDocument ToXml()
		{
			// Produces a Process root holding Header and then Body, both built from the entities'
			// own ExportXml methods.
			XmlDocument xmlDoc=new XmlDocument();
			XmlElement xmlProcess = xmlDoc.CreateElement("Process");
			xmlProcess.AppendChild(this.ExportHeader(xmlDoc));
			xmlProcess.AppendChild(this.ExportBody(xmlDoc));
			xmlDoc.AppendChild(xmlProcess);			
			return xmlDoc;
		}

		/// <summary>
		/// 生成XPDL1.0.1.2版本格式的XML
		/// </summary>
		/// <param name="flag">XPDL版本方式标识</param>
		/// <returns></returns>
		public XmlDocument UpgradeToV102Xml(int flag)
		{
			// processType is stored on the instance because the helpers read it instead of taking
			// it as a parameter.
			this.processType=flag;
			XmlDocument xmlDoc=new XmlDocument();			
			// The Package element is attached to the document at once, which lets
			// CreateParticipants run XPath queries from the document root.
			XmlElement xmlPackage=this.CreateXmlElement(xmlDoc,"Package","Id","Global",null);
			xmlDoc.AppendChild(xmlPackage);

			XmlElement xmlProcesses=this.CreateXmlElement(xmlDoc,"WorkflowProcesses",null,null,null);
			xmlPackage.AppendChild(xmlProcesses);

            string attrs = @"Id|Name";
			string processValues=this.Id.ToString()+"|"+this.Name;
			// CreateXmlElement splits both strings on '|', so the Id and Name become two
			// attributes.
			XmlElement xmlProcess=this.CreateXmlElement(xmlDoc,"WorkflowProcess",attrs,processValues,null);
			xmlProcesses.AppendChild(xmlProcess);

			XmlElement xmlProcessHeader=this.CreateProcessHeader(xmlDoc);
			xmlProcess.AppendChild(xmlProcessHeader);

			XmlElement xmlRedefinableHeader=this.CreateRedefinableHeader(xmlDoc);
			xmlProcess.AppendChild(xmlRedefinableHeader);

            xmlProcess.AppendChild(this.CreateXmlElement(xmlDoc, "FormalParameters", null, null, null));

			// DataFields must be appended before CreateParticipants runs, because that step finds
			// and extends this element by XPath on xmlDoc.
			XmlElement xmlDataFields=this.CreateDataFields(xmlDoc);
			xmlProcess.AppendChild(xmlDataFields);

			// CreateParticipants fills _newDataField, which CreateApplications and the activity
			// builders read next, so these steps cannot be reordered.
			XmlElement xmlParticipants=this.CreateParticipants(xmlDoc);
			xmlProcess.AppendChild(xmlParticipants);

			XmlElement xmlApplications=this.CreateApplications(xmlDoc);
			xmlProcess.AppendChild(xmlApplications);

            xmlProcess.AppendChild(this.CreateXmlElement(xmlDoc, "ActivitySets", null, null, null));
			
			// Creates the layout document and cursor through CreateStart; CreateExtendedAttributes
			// below serializes that layout and must come after.
			this.CreateActivitiesAndTransitions(xmlDoc,xmlProcess);

			XmlElement xmlExtendedAttributes=this.CreateExtendedAttributes(xmlDoc);
			xmlProcess.AppendChild(xmlExtendedAttributes);

			//输出P1.1格式，需添加新属性
			if(1== this.processType)
			{
				// Writes activity attributes to persistence as a side effect of producing the P1.1
				// document.
				this.AddNewActivityAttribute();
			}

			return xmlDoc;
		}

		/// <summary>
		/// 临时XML创建工具
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="name"></param>
		/// <param name="attributes"></param>
		/// <param name="values"></param>
		/// <param name="innerText"></param>
		/// <returns></returns>
		private XmlElement CreateXmlElement(XmlDocument xmlDoc,string name,string attributes,string values, string innerText)
		{
			// attributes and values are parallel lists separated by '|'. For example, "Id|Name"
			// with "abc|Flow" sets Id="abc" and Name="Flow". Values must not contain '|', and
			// values must split into at least as many parts as attributes or the index throws;
			// extra values are ignored.
			XmlElement xmlElement=xmlDoc.CreateElement(name);
			if(attributes!=null)
			{
                string[] attrs = attributes.Split('|');
                string[] vals = values.Split('|');
                for (int i = 0; i < attrs.Length; i++)
                {
                    xmlElement.SetAttribute(attrs[i], vals[i]);
                }
			}
			// A null innerText leaves the element without text, which differs from an empty string
			// only in the serialized form.
			if(innerText!=null)
			{
				xmlElement.InnerText=innerText;
			}
			return xmlElement;
		}

		/// <summary>
		/// 创建P1.0文件流程头
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement CreateProcessHeader(XmlDocument xmlDoc)
		{
			// All header values are literals except Created, which is the creation time as a short
			// date string in the current culture.
			XmlElement xmlProcessHeader=this.CreateXmlElement(xmlDoc,"ProcessHeader","DurationUnit","year",null);
			xmlProcessHeader.AppendChild(this.CreateXmlElement(xmlDoc,"Description",null,null,null));
			xmlProcessHeader.AppendChild(this.CreateXmlElement(xmlDoc,"ValidFrom",null,null,"2000-1-1"));
			xmlProcessHeader.AppendChild(this.CreateXmlElement(xmlDoc,"ValidTo",null,null,"2010-1-1"));
			xmlProcessHeader.AppendChild(this.CreateXmlElement(xmlDoc,"Priority",null,null,"1"));
			XmlElement xmlTimeEstimation=this.CreateXmlElement(xmlDoc,"TimeEstimation",null,null,null);
			xmlTimeEstimation.AppendChild(this.CreateXmlElement(xmlDoc,"WorkingTime",null,null,"0"));
			xmlTimeEstimation.AppendChild(this.CreateXmlElement(xmlDoc,"WaitingTime",null,null,"0"));
			xmlTimeEstimation.AppendChild(this.CreateXmlElement(xmlDoc,"Duration",null,null,"0"));
			xmlProcessHeader.AppendChild(xmlTimeEstimation);
			xmlProcessHeader.AppendChild(this.CreateXmlElement(xmlDoc,"Cost",null,null,null));
			string strDate=this.CreationTime.ToShortDateString();
			xmlProcessHeader.AppendChild(this.CreateXmlElement(xmlDoc,"Created",null,null,strDate));
			return xmlProcessHeader;
		}
		
		/// <summary>
		/// 创建P1.0文件流程版本
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement CreateRedefinableHeader(XmlDocument xmlDoc)
		{
			// Responsible gets empty Id and Name attributes because the value "|" splits into two
			// empty strings.
			XmlElement xmlRedefinableHeader=this.CreateXmlElement(xmlDoc,"RedefinableHeader","PublishStatus","NO",null);
			xmlRedefinableHeader.AppendChild(this.CreateXmlElement(xmlDoc,"Version",null,null,null));

			XmlElement xmlResponsible=this.CreateXmlElement(xmlDoc,"Responsibles",null,null,null);
			string attrs="Id|Name";
			string vals="|";
			xmlResponsible.AppendChild(this.CreateXmlElement(xmlDoc,"Responsible",attrs,vals,null));

			xmlRedefinableHeader.AppendChild(xmlResponsible);
			// Any processType other than 1 writes the literal author "Administrator"; type 1
			// writes the author id, or an empty string when no author is set.
			if(1!= this.processType)
			{
				xmlRedefinableHeader.AppendChild(this.CreateXmlElement(xmlDoc,"Author",null,null,"Administrator"));
			}
			else
			{
				string val;
				if(this._authorId==Guid.Empty)
				{
                    val = "";
				}
				else
				{
					val=this._authorId.ToString();
				}
				xmlRedefinableHeader.AppendChild(this.CreateXmlElement(xmlDoc,"Author",null,null,val));
			}
			return xmlRedefinableHeader;
		}

		/// <summary>
		/// 创建P1.0文件数据元素，包括流程级的ID、Name及ConnInfo，不能遗漏
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement CreateDataFields(XmlDocument xmlDoc)
		{
			// Writes a fixed set of data fields that activities refer to by Id: ID, ApproveResult,
			// the two "@Process." system fields and one URL field for the start activity.
			XmlElement xmlDataFields=this.CreateXmlElement(xmlDoc,"DataFields",null,null,null);
			XmlElement xmlDataField;
			string attrs="Id|Name|IsArray|ParameterType";
			string vals="ID|ID|false|User";
			string basicType="string";
			xmlDataField=this.CreateDataField(xmlDoc,attrs,vals,basicType);
			xmlDataFields.AppendChild(xmlDataField);

			vals="ApproveResult|"+HRResource.GetResource("审批结果", "009004025485")+"|false|User";
			basicType="approve";
			xmlDataField=this.CreateDataField(xmlDoc,attrs,vals,basicType);
			xmlDataFields.AppendChild(xmlDataField);

			vals="@Process.ConnInfo|"+HRResource.GetResource("连接属性", "009004025486")+"|False|Sys";
			basicType="string";
			xmlDataField=this.CreateDataField(xmlDoc,attrs,vals,basicType);
			xmlDataFields.AppendChild(xmlDataField);

			vals="@Process.InitiatorId|"+HRResource.GetResource("流程发起人Id", "009004025487")+"|False|Sys";
			basicType="string";
			xmlDataField=this.CreateDataField(xmlDoc,attrs,vals,basicType);
			xmlDataFields.AppendChild(xmlDataField);

			attrs="Id|Name|IsArray|ActId|ParameterType";
			// The Id "<StartName>_url" is the same string AddActualParameters passes as Index 1
			// for every non-start activity. StartActivity is dereferenced here, so the export
			// requires a resolvable start activity.
			vals=this.StartActivity.Name+"_url|"+this.StartActivity.Name+"_url|False|"+this.StartActivity.Id+"|Sys";
			basicType="string";
			xmlDataField=this.CreateDataField(xmlDoc,attrs,vals,basicType);
			xmlDataFields.AppendChild(xmlDataField);

			return xmlDataFields;
		}

		/// <summary>
		/// 创建单一泛型表示池1.0文件数据元素
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="attributes"></param>
		/// <param name="values"></param>
		/// <param name="basicType"></param>
		/// <returns></returns>
		private XmlElement CreateDataField(XmlDocument xmlDoc, string attributes, string values, string basicType)
		{
			// Each field gets a DataType/BasicType child carrying basicType and an empty
			// InitialValue.
			XmlElement xmlDataField=this.CreateXmlElement(xmlDoc,"DataField",attributes,values,null);
			XmlElement xmlDataType=this.CreateXmlElement(xmlDoc,"DataType",null,null,null);
			xmlDataType.AppendChild(this.CreateXmlElement(xmlDoc,"BasicType","Type",basicType,null));
			xmlDataField.AppendChild(xmlDataType);
			xmlDataField.AppendChild(this.CreateXmlElement(xmlDoc,"InitialValue",null,null,null));
			return xmlDataField;
		}

		/// <summary>
		/// 创建参与者定义：活动表示池下的多个参与者
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement CreateParticipants(XmlDocument xmlDoc)
		{
			XmlElement xmlParticipants=this.CreateXmlElement(xmlDoc,"Participants",null,null,null);

			XmlElement xmlParticipant;
			XmlElement xmlExtendedAttributes;
			string attributes;
			string values;
			string description;
			Guid participantGuid;
			string relationValue;
			string participantValues;
			string relationType;
			//支持全局职位
			int n=0;
			XmlNode xmlNode;
			string variantId;
			DataTable tableVariant;
			string strSQL;
			XmlElement xmlDataField;

			foreach(Activity actTemp in this.Activities)
			{
				int i=0;
				foreach(Participant participantTemp in actTemp.Participants)
				{
					i++;	n++;
                    // Drops the last character of the 36-character Guid string and appends the
                    // 1-based participant index, so participant 2 replaces the final digit with
                    // "2". CreateActivity builds Performer ids with the same formula, which links
                    // performers to these participants.
                    string id = actTemp.Id.ToString().Remove(35, 1) + i;//截短的Guid类型
					attributes="Name|OrgTypeID|OrgType|ParterId|Id";

					// The name is trimmed with '+' removed; OrgTypeID and OrgType are left empty.
					values=participantTemp.Name.Trim().Replace("+","")+"|||"+participantTemp.ParticipantId.ToString()+"|"+id;
					xmlParticipant=this.CreateXmlElement(xmlDoc,"Participant",attributes,values,null);

					participantGuid=participantTemp.ParticipantId;
					#region Relation类型参与者
					if(ParticipantType.Relation==participantTemp.Type)
					{
						xmlParticipant.AppendChild(this.CreateXmlElement(xmlDoc,"ParticipantType","Type","RELATION",null));
						xmlExtendedAttributes=this.CreateXmlElement(xmlDoc,"ExtendedAttributes",null,null,null);
						relationValue=this.GetRelationValue(participantGuid.ToString());

						string startActId=this.StartActivity.Id.ToString();
						string actId=actTemp.Id.ToString();//
						// Relation participants of the start activity always refer to the process
						// initiator, so no description lookup is done for them.
						if(actId==startActId)//第一个活动
						{
							xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","referenceObjId","ProcessInitator"));
							xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","name","referenceType","ProcessInitator"));
							xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","relationType",relationValue));
						}
						else
						{
							// The description is a comma-separated string whose first part
							// identifies what the relation refers to; relationType starts as
							// "ActivityPerformer" and changes only when a matching variant row is
							// found.
							description=participantTemp.GetDescriptionInfo(actTemp);
							string[] infos=description.Split(new char[]{','});
							participantValues=infos[0];	//参与者信息
							//如果不是流程变量类型的话，则参考活动
							relationType="ActivityPerformer";							
							try	
							{								
								// Throws FormatException when the value is not a Guid, which sends
								// control to the catch block and the activity-name lookup.
								Guid variantGuid=new Guid(participantValues);
								strSQL="select * from Wf_serviceVariants where id=?";
								DbUtils.RunSelectCommand(strSQL,out tableVariant,DbUtils.MakeGuidInParam("id",variantGuid));
								if(tableVariant.Rows.Count>0)
								{
									xmlNode=null;
									strSQL="";
									variantId="";

                                    string variantName = DBNull.Value == tableVariant.Rows[0]["Name"] ? "Employee" : tableVariant.Rows[0]["Name"].ToString();

									// DataType "13" maps to the single shared DataField EM_ID with
									// BasicType "employee"; a second such participant finds EM_ID
									// by XPath and does not add it again.
									if(tableVariant.Rows[0]["DataType"].ToString()=="13")
									{
                                        xmlNode = xmlDoc.SelectSingleNode("/Package/WorkflowProcesses/WorkflowProcess/DataFields/DataField[@Id='EM_ID']");
                                        variantId = "EM_ID";
										strSQL="employee";																			
										participantValues=variantId;
										relationType="Variant";
									}
                                    else if (tableVariant.Rows[0]["DataType"].ToString() == "14")
                                    {
                                        // DataType "14" reuses a DataField whose Name equals the
                                        // variant name if one exists; otherwise it generates
                                        // "PositionId_" plus the running counter n.
                                        xmlNode = xmlDoc.SelectSingleNode("/Package/WorkflowProcesses/WorkflowProcess/DataFields/DataField[@Name='" + variantName + "']");
                                        if (xmlNode != null)
                                        {
                                            variantId = xmlNode.Attributes["Id"].Value;
                                        }
                                        else
                                        {
                                            variantId="PositionId_"+n.ToString();
                                        }
                                        strSQL="position";
										participantValues=variantId;
										relationType="Position";
									}

                                    // Adds a DataField only when the lookup found none. Its id is
                                    // appended to _newDataField, so "EM_ID" followed by a new
                                    // position field yields "EM_ID|PositionId_3".
                                    if (xmlNode == null)
                                    {
                                        //此时需要添加DataField数据域
                                        attributes = "Id|Name|IsArray|ParameterType";
										values=variantId+"|"+variantName+"|false|User";
										xmlDataField=this.CreateDataField(xmlDoc,attributes,values,strSQL);
										xmlNode=xmlDoc.SelectSingleNode("/Package/WorkflowProcesses/WorkflowProcess/DataFields");
										xmlNode.AppendChild(xmlDataField);
										if(_newDataField!=null)
										{
											this._newDataField=this._newDataField+"|";
										}
										else
										{
											this._newDataField="";
										}
										this._newDataField=this._newDataField+variantId;
									}
								}									
							}
							catch
							{
								//不是流程变量，则参考是活动
								Activity refOrgActivity=actTemp.Process.GetActivity(participantValues);//易抛出异常
								if(null==refOrgActivity)
								{
									//XML文件中已经过期
									participantValues=startActId;
								}
								else
								{
									participantValues=refOrgActivity.Id.ToString();
								}								
								relationType="ActivityPerformer";
							}
							// A Guid that parses but has no variant row reaches this point with
							// relationType "ActivityPerformer" and the Guid string as the
							// reference.
							xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","referenceObjId",participantValues));
							xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","name","referenceType",relationType));
							xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","relationType",relationValue));
						}
						xmlParticipant.AppendChild(xmlExtendedAttributes);
					}
					#endregion
					#region Employee类型参与者
					else if(ParticipantType.Employee==participantTemp.Type)
					{
						xmlParticipant.AppendChild(this.CreateXmlElement(xmlDoc,"ParticipantType","Type","HUMAN",null));
						xmlExtendedAttributes=this.CreateXmlElement(xmlDoc,"ExtendedAttributes",null,null,null);
						Employee employee=Employee.GetEmployee(participantGuid);
						if(null==employee)
						{
							// An Employee participant whose employee record cannot be found aborts
							// the whole export with this exception.
							throw new Exception(HRResource.GetResource("找不到节点的参与人，可能该处理人被删除掉了", "009004025495"));
						}
						string strOrgUnitName=employee.OrgUnitName;
						string strPositionName="";
						if(null != employee.PrimaryPosition)
						{
                            strPositionName=employee.PrimaryPosition.Name;
						}
						attributes="Name|OrgUnit|OrgUnitID|Position|PositionID";
						// Only names are written; OrgUnitID and PositionID are empty, and Position
						// is empty when the employee has no primary position.
						values="EmployeeInfo|"+strOrgUnitName+"||"+strPositionName+"|";
						xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute",attributes,values,null));
						xmlParticipant.AppendChild(xmlExtendedAttributes);

					}
					#endregion
					#region 职位类型参与者
					else if((int)ParticipantType.Position==(int)participantTemp.Type)
					{
						xmlParticipant.AppendChild(this.CreateXmlElement(xmlDoc,"ParticipantType","Type","Position",null));
					}
					#endregion
					#region 单位负责人
					else if(ParticipantType.OrganizationalUnit==participantTemp.Type)
					{
						xmlParticipant.AppendChild(this.CreateXmlElement(xmlDoc,"ParticipantType","Type","OrganizationalUnitPrincipal",null));
					}
					#endregion
					xmlParticipants.AppendChild(xmlParticipant);
				}
			}
			return xmlParticipants;
		}

		/// <summary>
		/// 根据参与者描述创建解释描述
		/// </summary>
		/// <param name="relationId"></param>
		/// <returns></returns>
		private string GetRelationValue(string relationId)
		{
            // Compares upper-cased ids, so matching ignores case. Any id not listed returns an
            // empty string, which is written as the relationType value.
            if (relationId.ToUpper() == "2AEC7433-2597-4394-8DF5-417F739F1013") {	//审批流程中的子节点
				return "5";//TaskActivity
			}
            else if (relationId.ToUpper() == "5DB0E580-29A2-443C-BBBC-0AAE3EA11FA3")//部门实际负责人
            {
                return "4";//PrincipalActivity
            }
            else if (relationId.ToUpper() == "14B611E3-F589-4302-8DEB-7A381E9E3A47")//审批操作的执行人
            {
                return "3";//AccomplishActivity
            }
            else if (relationId.ToUpper() == "C9A07D08-CB67-4B46-889F-A87584746B80")//当前职位或者经理
            {
                return "2";//CPAndManager
            }
            else if (relationId.ToUpper() == "25E3E848-464F-4C11-9803-0028C87CD8B7")
            {
                return "1";//Manager
            }
            else
            {
                return "";
            }
		}
		/// <summary>
		/// 创建应用程序及其定义1.0xml文件元素
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement CreateApplications(XmlDocument xmlDoc)
		{		
			// The first Application always describes multi-approve and uses applicationIds[1], the
			// Tool of every non-start activity.
			XmlElement xmlApplications=this.CreateXmlElement(xmlDoc,"Applications",null,null,null);
			XmlElement xmlApplication;
			XmlElement xmlExtendedAttributes;//应用程序的扩展属性子节点
			XmlElement xmlFormalParameters;//应用程序的形参数列

			string attrs="Id|Name";//应用程序页面技术属性名
			string vals=applicationIds[1]+"|Approve";//多级代办
			xmlApplication=this.CreateXmlElement(xmlDoc,"Application",attrs,vals,null);
			xmlApplications.AppendChild(xmlApplication);
			xmlExtendedAttributes=this.CreateXmlElement(xmlDoc,"ExtendedAttributes",null,null,null);				
			xmlApplication.AppendChild(xmlExtendedAttributes);

            if (1 != this.processType)
			{
				string url="workflow/multiapprove/multiapprove.aspx?BOT=MultiApprove&ShowBill=true";
				xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","Url",url));
			}
			attrs="Name|IsStatic";
			vals="Operate|False";
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute",attrs,vals,"Approve"));
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","BusinessObjectName","MultiApprove"));
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","BusinessObjectAlias",HRResource.GetResource("多级审批功能", "009004025488")));
			xmlFormalParameters=this.CreateXmlElement(xmlDoc,"FormalParameters",null,null,null);

			if(1 != this.processType)
			{
				// Indexes 0, 1 and 2 line up with the ActualParameters ID, "<StartName>_url" and
				// ApproveResult that AddActualParameters gives non-start activities.
				attrs="Id|Name|Alias|Mode|Index|IsComplicated|SourceURL";
				vals=System.Guid.NewGuid()+"|BillId|"+HRResource.GetResource("单据Id(BillId)", "009004025489")+"|In|0|0|";
				XmlElement xmlFormalParameter=this.CreateXmlElement(xmlDoc,"FormalParameter",attrs,vals,null);
				XmlElement xmlDataType=this.CreateXmlElement(xmlDoc,"DataType",null,null,null);
				xmlDataType.AppendChild(this.CreateXmlElement(xmlDoc,"BasicType","Type","STRING",null));
				xmlFormalParameter.AppendChild(xmlDataType);
				xmlFormalParameters.AppendChild(xmlFormalParameter);
				attrs="Id|Name|Alias|Mode|Index|IsComplicated|SourceURL";
				vals=System.Guid.NewGuid()+"|BillUrl|"+HRResource.GetResource("单据Id(BillId)", "009004025489")+"|In|1|0|";
				xmlFormalParameter=this.CreateXmlElement(xmlDoc,"FormalParameter",attrs,vals,null);
				xmlDataType=this.CreateXmlElement(xmlDoc,"DataType",null,null,null);
				xmlDataType.AppendChild(this.CreateXmlElement(xmlDoc,"BasicType","Type","STRING",null));
				xmlFormalParameter.AppendChild(xmlDataType);
				xmlFormalParameters.AppendChild(xmlFormalParameter);
				attrs="Id|Mode|Index|RefObj|RefObjProperty|RefObjName|RefObjPropertyName";
				vals="MultiApprove_fApproveOpinion|Out|2|MultiApprove|fApproveOpinion|"+HRResource.GetResource("多级审批功能", "009004025488")+"|"+HRResource.GetResource("审批结果", "009004025485");
				xmlFormalParameter=this.CreateXmlElement(xmlDoc,"FormalParameter",attrs,vals,null);
				xmlDataType=this.CreateXmlElement(xmlDoc,"DataType",null,null,null);
				xmlDataType.AppendChild(this.CreateXmlElement(xmlDoc,"BasicType","Type","approve",null));
				xmlFormalParameter.AppendChild(xmlDataType);
				xmlFormalParameters.AppendChild(xmlFormalParameter);
			}
			xmlApplication.AppendChild(xmlFormalParameters);
			DataTable dt;	
			Guid serviceVariantID;
			Guid bakServiceVariantID=new Guid("CC23E83E-4E41-42B1-82BA-4C113949D92E");

			if(1 != this.processType)
			{
				dt = ProcessOwnerFactory.Instance.GetProcessOwner(this.Id);
                if (dt == null)     
                {
                    return xmlApplications;
                }
				serviceVariantID= (Guid)dt.Rows[0]["ServiceID"];
				DataTable tableService=Kingdee.Erp.Base.Workflow.ServiceDB.GetBasicServiceInfo(serviceVariantID);
				if(tableService.Rows.Count>0)
				{
					serviceVariantID=(Guid)tableService.Rows[0]["id"];
				}
				dt.Dispose();dt=null;
				tableService.Dispose();tableService=null;
			}
			else
			{
				// The P1.1 format always reads operations from one fixed service id instead of the
				// process owner.
				serviceVariantID=bakServiceVariantID;
			}
			dt=Kingdee.Erp.Base.Workflow.ServiceDB.GetServiceOperate(serviceVariantID);
            if (dt == null)
            {
                return xmlApplications;
            }

			// With no operations the second Application gets an empty Guid id and an empty name,
			// and no extended attributes or parameters.
			if(dt.Rows.Count==0)
			{
				attrs="Id|Name";
				vals=Guid.Empty+"|";
				xmlApplication=this.CreateXmlElement(xmlDoc,"Application",attrs,vals,null);
				xmlApplications.AppendChild(xmlApplication);
				return xmlApplications;
			}

			attrs="Id|Name";

			// Only the first operation row is used; its Application id is applicationIds[0], the
			// Tool of the start activity.
			vals=this.applicationIds[0]+"|"+dt.Rows[0]["OperateAlias"].ToString();
			xmlApplication=this.CreateXmlElement(xmlDoc,"Application",attrs,vals,null);
			xmlApplications.AppendChild(xmlApplication);
			xmlExtendedAttributes=this.CreateXmlElement(xmlDoc,"ExtendedAttributes",null,null,null);
			xmlApplication.AppendChild(xmlExtendedAttributes);

			string strTemp;

            // A DBNull or empty target URL is written as the literal "emptyUrl", so the Url
            // attribute is never empty.
            if (DBNull.Value == dt.Rows[0]["FTargetUrl"])
            {
                strTemp = "emptyUrl";
            }
            else if (dt.Rows[0]["FTargetUrl"].ToString().Length == 0)
            {
                strTemp = "emptyUrl";
            }
            else
            {
                strTemp = dt.Rows[0]["FTargetUrl"].ToString();
            }
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","Url",strTemp));

			attrs="Name|IsStatic";
			vals="Operate|False";
			strTemp=dt.Rows[0]["OperateName"].ToString();
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute",attrs,vals,strTemp));

			//此处与旧版本Assemble中BusinessObjectName这个Key不同，有所冲突，仍旧修改多级代办中的主键	
			strTemp=dt.Rows[0]["BusinessName"].ToString();
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","BusinessObjectName",strTemp));
			strTemp=dt.Rows[0]["BusinessAlias"].ToString();
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","BusinessObjectAlias",strTemp));
			xmlFormalParameters=this.CreateXmlElement(xmlDoc,"FormalParameters",null,null,null);

			if(1!= this.processType)
			{
				#region 主键Bill ID
				attrs="Id|Mode|Index|RefObj|RefObjProperty|RefObjName|RefObjPropertyName";
				// The parameter id joins the business name and key field, so "Leave" and "FID"
				// give "Leave_FID".
				string keyBillID=dt.Rows[0]["BusinessName"].ToString()+"_"+dt.Rows[0]["sys_field_name_"].ToString();
				string strBusinessName=dt.Rows[0]["BusinessName"].ToString();
				string strFieldName=dt.Rows[0]["sys_field_name_"].ToString();
				string strBusinessAlias=dt.Rows[0]["BusinessAlias"].ToString();
				string strFieldAlias="";

                // Only the culture names zh-chs, zh-cht and en select a localized alias column;
                // any other culture leaves the alias empty.
                switch (HRResource.GetCultureInfo().Name.ToLower())
                {
                    case "zh-chs":
                        strFieldAlias = dt.Rows[0]["field_name_Desc"].ToString();
                        break;
                    case "zh-cht":
                        strFieldAlias = dt.Rows[0]["field_name_CHT_Desc"].ToString();
                        break;
                    case "en":
                        strFieldAlias = dt.Rows[0]["field_name_En_Desc"].ToString();
                        break;
                }

				vals=keyBillID+"|Out|0|"+strBusinessName+"|"+strFieldName+"|"+strBusinessAlias+"|"+strFieldAlias;
				XmlElement xmlFormalParameter=this.CreateXmlElement(xmlDoc,"FormalParameter",attrs,vals,null);
				XmlElement xmlDataType=this.CreateXmlElement(xmlDoc,"DataType",null,null,null);
				xmlDataType.AppendChild(this.CreateXmlElement(xmlDoc,"BasicType","Type","string",null));
				xmlFormalParameter.AppendChild(xmlDataType);
				xmlFormalParameters.AppendChild(xmlFormalParameter);
				#endregion
				
				#region CC23E83E-4E41-42B1-82BA-4C113949D92E 7000000009RN
				//老业务规则兼容，可忽略
				if(this._newDataField!=null)
				{
					// Each id collected by CreateParticipants becomes an Out parameter at indexes
					// 1, 2 and so on. These line up with the start activity's ActualParameters,
					// which AddActualParameters numbers from 1 in the same order.
					string [] strTemps=this._newDataField.Split(new char[]{'|'});
					for(int i=0;i<strTemps.Length;i++)
					{
						keyBillID=dt.Rows[0]["BusinessName"].ToString()+"_"+strTemps[i];
						vals=keyBillID+"|Out|"+(i+1).ToString()+"|"+strBusinessName+"|"+strTemps[i]+"|"+strBusinessAlias+"|"+strTemps[i];
						xmlFormalParameter=this.CreateXmlElement(xmlDoc,"FormalParameter",attrs,vals,null);
						xmlDataType=this.CreateXmlElement(xmlDoc,"DataType",null,null,null);
						// The BasicType is chosen from the id itself: "EM_ID" gives employee, and
						// any id containing "positionid" gives position. A reused DataField id
						// matching neither gets a DataType with no BasicType.
						if("EM_ID"==strTemps[i])
						{
							xmlDataType.AppendChild(this.CreateXmlElement(xmlDoc,"BasicType","Type","employee",null));
						}
						else if(-1!=strTemps[i].ToLower().IndexOf("positionid"))
						{
							xmlDataType.AppendChild(this.CreateXmlElement(xmlDoc,"BasicType","Type","position",null));
						}
						xmlFormalParameter.AppendChild(xmlDataType);
						xmlFormalParameters.AppendChild(xmlFormalParameter);
					}
				}
				#endregion
			}			
			xmlApplication.AppendChild(xmlFormalParameters);
			return xmlApplications;
		}
		
		/// <summary>
		/// 创建活动和连线定义，包括两者的各个xml子文件元素均联系在一起
		/// 连线定义与活动定义之间是兼容的，没有必然的次序
		/// 按工作流的引擎要求的顺序，是先创建活动定义，然后创建连线定义
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="workflowProcesses"></param>
		private void CreateActivitiesAndTransitions(XmlDocument xmlDoc, XmlElement workflowProcesses)
		{
			// Activities and Transitions are appended to the process element before they are
			// filled, so their position in the output is fixed here.
			XmlElement activities=this.CreateXmlElement(xmlDoc,"Activities",null,null,null);
			workflowProcesses.AppendChild(activities);

			XmlElement transitions=this.CreateXmlElement(xmlDoc,"Transitions",null,null,null);
			workflowProcesses.AppendChild(transitions);
			this.startId=Guid.NewGuid().ToString();	//小开始
			activities.AppendChild(this.CreateStart(xmlDoc,this.startId));	//添加开始节点
            //Tran0开始-->StartActivity
			transitions.AppendChild(this.AddNoCondition(xmlDoc,Guid.NewGuid().ToString(),this.startId,this.StartActivity.Id.ToString(),5));
            //递归创建所有的活动和连线
			this.CreateActivitieAndTransition(xmlDoc,activities,transitions,this.StartActivity);
		}

		/// <summary>
		/// 添加活动，从引擎中出来的流程都是Xor的ooooOO控制结构
		/// /活动-->分支-->(活动(-->分支)...-->分支-->活动)或者(活动(-->分支)...-->分支)-->分支-->结束活动
		/// 如果是Xor：0、 Tran1  tran3
		/// 如果是分支：
		///  Xor y==1?  y==0? 
		/// 	T1	T3	(tran1、tran2)
		///  	|	|
		/// Route	+
		/// 	T2	(tran3、tran5)
		///	 	|
		///		T4	(tran3、tran6)
		///	 	|
		///    Next
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="activitiesNode">Activity父节点</param>
		/// <param name="transitionsNode">连线父节点</param>
		/// <param name="fromActivity">当前活动，递归活动起点</param>
		private void CreateActivitieAndTransition(XmlDocument xmlDoc, XmlElement activitiesNode, XmlElement transitionsNode, Activity fromActivity)
		{
			// toActivityMax ends up as the target of the last forward transition in PostTrans
			// order, and only that activity is recursed into. Backward targets are linked but
			// never emitted again, so each activity on the forward chain is created once.
			Activity toActivity=null;
			Activity toActivityMax=null;
			activitiesNode.AppendChild(this.CreateActivity(xmlDoc,fromActivity));	//创建当前活动节点
			string routeActId;//分支部分

			string stateFalseId;
			int transitionFlag,transLayoutFalseType;
			int routeType;
			string conditionDisplay;
			bool isEqualStart=(fromActivity.Id.ToString()==this.StartActivity.Id.ToString());

			// Each outgoing transition gets its own Xor router. For example, for a chain
			// A(start)→B→C where C also points back to A: A→R1 has no condition, R1→B; B→R2 needs
			// ApproveResult==1, R2→C, and B→End needs ApproveResult==-1; C→R3 needs
			// ApproveResult==0, R3→A, and C→End needs ApproveResult!=0.
			foreach(Transition tran in fromActivity.PostTrans)
			{
				toActivity=tran.To;

				// A forward transition gets condition value 1 and a router placed to the right
				// (type 3); a back transition gets 0 and a router placed above and to the left
				// (type 1).
				if(false==tran.IsBackTransition)
				{
					toActivityMax=tran.To;
					transitionFlag=1;
					routeType=3;
				}//回退转移
				else
				{
					transitionFlag=0;
					routeType=1;
				}
				routeActId=Guid.NewGuid().ToString();
				//添加yes响应，对于No需接收判定：如果总共是A--B--C三个活动，则Xor中cond分别为1，0，-1
				activitiesNode.AppendChild(this.CreateRoute(xmlDoc,routeActId,"Xor","Xor",routeType));
				// The start activity's edge to its router carries no condition, since no approval
				// result exists yet at that point.
				if(isEqualStart)	//第二个活动之前不需条件
				{
					transitionsNode.AppendChild(this.AddNoCondition(xmlDoc,tran.Id.ToString(),fromActivity.Id.ToString(),routeActId,5));
				}
				else
				{
					//添加条件响应
					conditionDisplay=this.GetTransitionDisplay(fromActivity.Name,transitionFlag);
					if(1==transitionFlag)
					{
						transLayoutFalseType=5;
					}
					else//新添加不能更正
					{
						transLayoutFalseType=1;
					}
					transitionsNode.AppendChild(this.AddHasCondition(xmlDoc,tran.Id.ToString(),fromActivity.Id.ToString(),routeActId,
						conditionDisplay,transitionFlag,"==",transLayoutFalseType));
				}

				//添加分支之后的活动
                //活动--->分支--->(Y:活动 or N:分支)
                if (1 == transitionFlag)
                {
                    transLayoutFalseType = 6;
                }
				else
				{
					transLayoutFalseType=2;
				}
				// The router-to-target edge reuses the transition's direction: type 6 draws toward
				// the next activity slot, and type 2 draws back toward the left.
				transitionsNode.AppendChild(this.AddNoCondition(xmlDoc,Guid.NewGuid().ToString(),routeActId,toActivity.Id.ToString(),transLayoutFalseType));
			}

			//非首活动递归添加中结束分支控制器
			if(!isEqualStart)
			{
				stateFalseId=Guid.NewGuid().ToString();
				activitiesNode.AppendChild(this.CreateEnd(xmlDoc,stateFalseId));

				transLayoutFalseType=3;
				// With no forward successor the activity is last, so any result other than a
				// return (ApproveResult!=0) ends the process.
				if(null==toActivityMax)
				{
					conditionDisplay=this.GetTransitionDisplay(fromActivity.Name,-2);
					//与非末活动活动的转移--打回
					transitionsNode.AppendChild(this.AddHasCondition(xmlDoc,Guid.NewGuid().ToString(),fromActivity.Id.ToString(),stateFalseId,
						conditionDisplay,0,"!=",transLayoutFalseType));
				}
				else
				{
					// With a successor, only disagreement (ApproveResult==-1) ends the process.
					conditionDisplay=this.GetTransitionDisplay(fromActivity.Name,-1);
					//与非末活动活动的转移--不同意
					transitionsNode.AppendChild(this.AddHasCondition(xmlDoc,Guid.NewGuid().ToString(),fromActivity.Id.ToString(),stateFalseId,
						conditionDisplay,-1,"==",transLayoutFalseType));
				}
			}

			//递归添加下一个活动
			if(null!=toActivityMax)
			{
				this.CreateActivitieAndTransition(xmlDoc,activitiesNode,transitionsNode,toActivityMax);
			}
			//是最后活动，且是第一个活动 则添加一个与结束节点的转移
			if(null==toActivityMax)
			{
				// A start activity without forward transitions still needs a way to finish, so it
				// gets an unconditional edge to a new end node.
				if(isEqualStart)
				{
					transLayoutFalseType=3;
					stateFalseId=Guid.NewGuid().ToString();
					activitiesNode.AppendChild(this.CreateEnd(xmlDoc,stateFalseId));
					transitionsNode.AppendChild(this.AddNoCondition(xmlDoc,Guid.NewGuid().ToString(),fromActivity.Id.ToString(),stateFalseId,transLayoutFalseType));
				}
			}
		}

		/// <summary>
		/// 创建一个单一普通节点
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="activity"></param>
        /// <returns></returns>
		private XmlElement CreateActivity(XmlDocument xmlDoc,Activity activity)
		{
			XmlElement ele;//活动
			string attrs="Id|Name|Type";
			string vals;

			// Type manpower marks a human activity, unlike the router and start/end nodes built
			// elsewhere.
			vals=activity.Id+"|"+activity.Name+"|manpower";
			ele=this.CreateXmlElement(xmlDoc,"Activity",attrs,vals,null);
			
			//创建实现参数
			XmlElement impEle=this.CreateXmlElement(xmlDoc,"Implementation",null,null,null);

			attrs="Id|Type";
            // The start activity uses the service-operation tool with its own parameters; all
            // others use the multi-approve tool.
            bool isStartActivity = (activity.Id.ToString() == this.StartActivity.Id.ToString());//this为受体不能修改
			string applicationId;
            string toolType = "APPLICATION";
			if(isStartActivity)
			{
				applicationId=this.applicationIds[0];
			}
			else
			{
				applicationId=this.applicationIds[1];
			}
            vals = applicationId + "|" + toolType;
			XmlElement toolElement=this.CreateXmlElement(xmlDoc,"Tool",attrs,vals,null);
			XmlElement xmlActualParameters=this.AddActualParameters(xmlDoc,isStartActivity);
			toolElement.AppendChild(xmlActualParameters);

			impEle.AppendChild(toolElement);
			ele.AppendChild(impEle);

			//创建文档头
			ele.AppendChild(xmlDoc.CreateElement("Description"));
			ele.AppendChild(xmlDoc.CreateElement("Documentation"));

			//文档优先级
			ele.AppendChild(this.CreateXmlElement(xmlDoc,"Priority",null,null,"1"));
			//文档最迟完成时间
			ele.AppendChild(this.CreateXmlElement(xmlDoc,"Limit",null,null,"0"));
			//文档最长保留时间
			ele.AppendChild(this.CreateXmlElement(xmlDoc,"Deadline",null,null,"0"));


			//创建文档执行者
			XmlElement simulationInformation=xmlDoc.CreateElement("SimulationInformation");
			simulationInformation.AppendChild(this.CreateXmlElement(xmlDoc,"Cost",null,null,"0"));
			//创建文档执行持续时间
			XmlElement timeEstimation=xmlDoc.CreateElement("TimeEstimation");;
			timeEstimation.AppendChild(this.CreateXmlElement(xmlDoc,"WorkingTime",null,null,"0"));
			timeEstimation.AppendChild(this.CreateXmlElement(xmlDoc,"WaitingTime",null,null,"0"));
			simulationInformation.AppendChild(timeEstimation);
			ele.AppendChild(simulationInformation);

			// One Performer per participant, using the same id formula as CreateParticipants; both
			// loops count the same Participants collection.
			for(int i=1;i<=activity.Participants.Count;i++)
			{
				string id=activity.Id.ToString().Remove(35,1)+i;//截短的Guid类型
				ele.AppendChild(this.CreateXmlElement(xmlDoc,"Performer",null,null,id));
			}
			//创建扩展属性
			XmlElement xmlExtendedAts=xmlDoc.CreateElement("ExtendedAttributes");
			xmlExtendedAts.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","QueryNextElseOption","GoToFirst"));
			XmlElement refCondt=this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","ReturnBackCondition",null);
			refCondt.AppendChild(xmlDoc.CreateElement("ConditionVariables"));
			xmlExtendedAts.AppendChild(refCondt);

            //短信提示和消息
            refCondt = this.CreateXmlElement(xmlDoc, "ExtendedAttribute", "Name", "MessageOutputs", null);
			refCondt.AppendChild(this.CreateXmlElement(xmlDoc,"MobileMessageOption",null,null,"All"));
			xmlExtendedAts.AppendChild(refCondt);

			refCondt=this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","Event",null);
			xmlExtendedAts.AppendChild(refCondt);

			xmlExtendedAts.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","AcceptAllAssignments","true"));
			ele.AppendChild(xmlExtendedAts);

			//转移限制
			XmlElement xmlTransiRSTs=xmlDoc.CreateElement("TransitionRestrictions");
			XmlElement xmlTransiRST=xmlDoc.CreateElement("TransitionRestriction");

			xmlTransiRST.AppendChild(this.CreateXmlElement(xmlDoc,"Join","Type","Xor",null));
			xmlTransiRST.AppendChild(this.CreateXmlElement(xmlDoc,"Split","Type","Xor",null));
			
			xmlTransiRSTs.AppendChild(xmlTransiRST);
			ele.AppendChild(xmlTransiRSTs);

			//活动启动方式
			XmlElement xmlStartMode=xmlDoc.CreateElement("StartMode");
			xmlStartMode.AppendChild(this.CreateXmlElement(xmlDoc,"Manual",null,null,"Manual"));
			ele.AppendChild(xmlStartMode);

			//活动结束方式
			XmlElement xmlFinishMode=xmlDoc.CreateElement("FinishMode");
			xmlFinishMode.AppendChild(this.CreateXmlElement(xmlDoc,"Automatic",null,null,"Automatic"));
			ele.AppendChild(xmlFinishMode);

			//创建活动在流程图上的布局情况
			if(isStartActivity)
			{
				this.previousActivityXY.X+=activityXoffset/2;
			}
			else
			{		
				this.previousActivityXY.X+=activityXoffset;
			}		
			string transform="("+this.previousActivityXY.X+","+this.previousActivityXY.Y+")";
            XmlElement xmlLayoutG = this.CreatePublicLayout(activity.Id.ToString(),
				"NodeManpower",transform,activity.Name);
			layoutRoot.AppendChild(xmlLayoutG);

			// The ellipses and paths below are a fixed glyph drawn inside the node group; only the
			// group's translate position varies between activities.
			XmlElement layoutCircleG=layoutXml.CreateElement("g");
			xmlLayoutG.AppendChild(layoutCircleG);


			attrs="cx|cy|rx|ry|style";
			vals="13|13.5|11|11|stroke:none;stroke-width:1;fill:rgb(41,115,189)";
			layoutCircleG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));

			attrs="cx|cy|rx|ry|style";
			vals="13|13.5|9.5|9.5|fill:rgb(41,115,189);stroke:rgb(255,255,255);stroke-width:1";
			layoutCircleG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));

			attrs="d|style";
			vals="M6.91838 17.972 C6.91838 7.55313 19.0816 7.5646 19.0816 17.972|fill:rgb(255,255,255);stroke:rgb(41,115,189);stroke-width:1";
			layoutCircleG.AppendChild(this.CreateXmlElement(layoutXml,"path",attrs,vals,null));

			attrs="cx|cy|rx|ry|style";
			vals="13|9.5|4|4|fill:rgb(255,255,255);stroke:rgb(41,115,189);stroke-width:2";
			layoutCircleG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));

			attrs="d|style";
			vals="|fill:rgb(255,255,255);stroke:rgb(41,115,189);stroke-width:1";
			layoutCircleG.AppendChild(this.CreateXmlElement(layoutXml,"path",attrs,vals,null));

			return ele;
		}

		/// <summary>
		/// 创建活动实际参数子节树
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="startActivity"></param>
		/// <returns></returns>
		private XmlElement AddActualParameters(XmlDocument xmlDoc,bool startActivity)
		{
			XmlElement xmlActualParameters=this.CreateXmlElement(xmlDoc,"ActualParameters",null,null,null);
			XmlElement xmlActualParameter = xmlDoc.CreateElement("ActualParameter");
            
            // Index 0 is always the ID field, for start and non-start activities alike.
            xmlActualParameter.SetAttribute("Index","0");
            xmlActualParameter.InnerText="ID";
            xmlActualParameters.AppendChild(xmlActualParameter);

			// Non-start activities pass the start activity's URL field and ApproveResult at
			// indexes 1 and 2, matching the multi-approve formal parameters.
			if(!startActivity)
			{
                xmlActualParameter = xmlDoc.CreateElement("ActualParameter");
                xmlActualParameter.SetAttribute("Index", "1");
				xmlActualParameter.InnerText=this.StartActivity.Name+"_url"; 
				xmlActualParameters.AppendChild(xmlActualParameter);

                xmlActualParameter = xmlDoc.CreateElement("ActualParameter");
                xmlActualParameter.SetAttribute("Index", "2");
				xmlActualParameter.InnerText="ApproveResult"; 
				xmlActualParameters.AppendChild(xmlActualParameter);
			}
			else if(this._newDataField!=null)
			{
				string [] strTemps=this._newDataField.Split(new char[]{'|'});
				for(int i=0;i<strTemps.Length;i++)
				{
					xmlActualParameter=this.CreateXmlElement(xmlDoc,"ActualParameter","Index",(i+1).ToString(),strTemps[i]);
					xmlActualParameters.AppendChild(xmlActualParameter);
				}
			}
			return xmlActualParameters;
		}

		/// <summary>
		///  创建路由
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="routeId"></param>
		/// <param name="inMode">Xor</param>
		/// <param name="outMode">OR+</param>
		/// <param name="type">途径类型</param>
		/// <returns></returns>
		private XmlElement CreateRoute(XmlDocument xmlDoc,string routeId,string inMode,string outMode,int type)
		{
			XmlElement xmlActivity;

			string attrs;
			string vals;

			// Routers share one localized display name; the random routeId is what distinguishes
			// them.
			string name = HRResource.GetResource("空节点", "009004025490");
			attrs="Id|Name|Type";
			vals=routeId+"|"+name+"|router";
			xmlActivity=this.CreateXmlElement(xmlDoc,"Activity",attrs,vals,null);

			xmlActivity.AppendChild(xmlDoc.CreateElement("Route"));

			xmlActivity.AppendChild(xmlDoc.CreateElement("Description"));
			xmlActivity.AppendChild(xmlDoc.CreateElement("Documentation"));
			
			XmlElement xmlTransitionRSTs=xmlDoc.CreateElement("TransitionRestrictions");
			XmlElement xmlTransitionRST=xmlDoc.CreateElement("TransitionRestriction");

			xmlTransitionRST.AppendChild(this.CreateXmlElement(xmlDoc,"Join","Type",inMode,null));
			xmlTransitionRST.AppendChild(this.CreateXmlElement(xmlDoc,"Split","Type",outMode,null));

			xmlTransitionRSTs.AppendChild(xmlTransitionRST);
			xmlActivity.AppendChild(xmlTransitionRSTs);

			//活动启动方式
			XmlElement xmlStartMode=xmlDoc.CreateElement("StartMode");
			xmlStartMode.AppendChild(this.CreateXmlElement(xmlDoc,"Automatic",null,null,"Automatic"));
			xmlActivity.AppendChild(xmlStartMode);

			//活动结束方式
			XmlElement xmlFinishMode=xmlDoc.CreateElement("FinishMode");
			xmlFinishMode.AppendChild(this.CreateXmlElement(xmlDoc,"Automatic",null,null,"Automatic"));
			xmlActivity.AppendChild(xmlFinishMode);

			double transformX;
			double transformY;

			// Positions are relative to the cursor of the activity that owns the router. With the
			// cursor at (470,260), type 3 lands at (620,260), type 2 at (470,110) and type 1 at
			// (320,140). Only types 3 and 1 are passed in this class.
			if(type==3)//第一层右侧布局坐标
			{
				transformX=this.previousActivityXY.X+this.activityXoffset/2;
				transformY=this.previousActivityXY.Y;
			}
			else if(type==2)//NO布局坐标
			{
				transformX=this.previousActivityXY.X;
				transformY=this.previousActivityXY.Y-rootActivityYoffset-30;
			}
			else//yes布局坐标
			{
				transformX=this.previousActivityXY.X-this.activityXoffset/2;
				transformY=this.previousActivityXY.Y-rootActivityYoffset;
			}		
			string transform="("+transformX+","+transformY+")";
            XmlElement xmlLayoutG = this.CreatePublicLayout(routeId, "NodeRouter", transform, name);
			layoutRoot.AppendChild(xmlLayoutG);

			// Fixed router glyph; its shapes do not depend on the router's position or type.
			attrs="cx|cy|rx|ry|transform|style";
			vals="15|12.5|4|4|matrix(1.7706 0 0 1.74512 -14.9508 -9.95387)|stroke:rgb(90,148,183);fill:url(#black-white_5)";
			xmlLayoutG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));

			attrs="d|style|transform";
			vals="|fill:none;stroke:rgb(0,0,0);stroke-width:1|matrix(0.928653 0 0 0.948945 0 0)";
			xmlLayoutG.AppendChild(this.CreateXmlElement(layoutXml,"path",attrs,vals,null));

			attrs="transform|d|style";
			vals="matrix(0.827153 0.799651 -0.887189 0.958246 8.89181 -4.40975)|M19.8667 4.08472 L24 8 L19.9629 11.2754 L19.9629 8.84401 L1 9.56863 L1 6.35294 L19.8667 6.43766 z|fill:url(#black-white_9);stroke:rgb(108,166,202);stroke-width:1";
			xmlLayoutG.AppendChild(this.CreateXmlElement(layoutXml,"path",attrs,vals,null));


			attrs="transform|d|style";
			vals="matrix(0.827694 -0.800178 -0.887191 -0.958244 9.1964 28.8519)|M19.8563 4.08447 L24 8 L19.5853 11.7032 L19.8681 9.27877 L1 9.56863 L1 6.35294 L19.7071 6.68352 z|fill:url(#black-white_8);stroke:rgb(107,166,203);stroke-width:1";
			xmlLayoutG.AppendChild(this.CreateXmlElement(layoutXml,"path",attrs,vals,null));

			attrs="cx|cy|rx|ry|transform|style";
			vals="15|12.5|4|4|matrix(1.77059 0 0 1.74512 -14.9507 -9.95385)|fill:url(#black-white_13)";
			xmlLayoutG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));

			attrs="cx|cy|rx|ry|transform|style";
			vals="15|12.5|4|4|matrix(0.917707 0 0 0.971312 -2.15744 -0.255913)|fill:url(#Copy_Of_black-white_5);stroke:rgb(4,112,160);stroke-width:1";
			xmlLayoutG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));

			attrs="cx|cy|rx|ry|transform|style";
			vals="13|11|2|2|matrix(1.12831 0 0 0.847746 -2.91873 1.16109)|fill:url(#Copy_Of_Copy_Of_black-white_1)";
			xmlLayoutG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));
			return xmlActivity;
		}

		/// <summary>
		/// 获取连线的显示文本
		/// </summary>
		/// <param name="sdisplay">活动名</param>
		/// <param name="flag">审批结果标识</param>
		/// <returns></returns>
		private string GetTransitionDisplay(string sdisplay,int flag)
		{
            // Only the culture name exactly "en" inserts a space between the activity name and the
            // word.
            string strLanguage = HRResource.GetCultureInfo().Name.ToLower(); //en or zh-cn

			string strBlank="";
			if(strLanguage == "en")
			{
				strBlank=" ";//空格
			}
			// Flags other than 0, 1, -1 and -2 return the activity name unchanged.
			switch(flag)
			{
				case 0:
					sdisplay =sdisplay +strBlank+ HRResource.GetResource("打回", "009004025404");
					break;
				case 1:
					sdisplay =sdisplay +strBlank+ HRResource.GetResource("同意", "009004025403");
					break;
				case -1:
					sdisplay =sdisplay +strBlank+ HRResource.GetResource("不同意", "009004025491");
					break;
				case -2:
					sdisplay =sdisplay +strBlank+ HRResource.GetResource("不打回", "009004025492");
					break;
			}
			return sdisplay;
		}
		/// <summary>
		/// Adds an unconditional Transition to the document and draws its line into the layout. The
		/// line's endpoints are computed from the cursor at call time according to layoutType.
		/// </summary>
		private XmlElement AddNoCondition(XmlDocument xmlDoc,string transId,string sFrom,string sTo,int layoutType)
		{
			XmlElement ele;
			string attrs="Id|From|To";
			string vals;

			vals=transId+"|"+sFrom+"|"+sTo;
			ele=this.CreateXmlElement(xmlDoc,"Transition",attrs,vals,null);
			ele.AppendChild(this.CreateXmlElement(xmlDoc,"Type",null,null,"automatic"));

			attrs="id|style";
			vals=transId+"|visibility:visible;";

			// The group id equals the transition id, which ties the drawing to the Transition
			// element.
			XmlElement xmlG=this.CreateXmlElement(layoutXml,"g",attrs,vals,null);
			layoutRoot.AppendChild(xmlG);

			double offsetReduceAmount=10;
			string lpoint1;
			string lpoint2;
			// The cursor changes only in CreateActivity, so a router→target line drawn before the
			// target exists still uses the source activity's position; type 6 therefore reaches
			// ahead to near the next slot. For example, from (20,260), type 5 draws M50,270
			// L155,270.
			switch(layoutType)
			{
				case 1:
					lpoint1=(this.previousActivityXY.X-offsetReduceAmount*0.4)
						+","+(this.previousActivityXY.Y-offsetReduceAmount*0.4);
					lpoint2=(this.previousActivityXY.X-this.activityXoffset/2+offsetReduceAmount*4)
						+","+(this.previousActivityXY.Y-rootActivityYoffset+offsetReduceAmount*3);
					break;
				case 2:
					lpoint1=(this.previousActivityXY.X-this.activityXoffset/2-offsetReduceAmount)
						+","+(this.previousActivityXY.Y-rootActivityYoffset+offsetReduceAmount*3);
					lpoint2=(this.previousActivityXY.X-this.activityXoffset+offsetReduceAmount*3)
						+","+(this.previousActivityXY.Y-offsetReduceAmount*0.5);
					break;
				case 3:
					lpoint1=(this.previousActivityXY.X+offsetReduceAmount+2)
						+","+this.previousActivityXY.Y;
					lpoint2=(this.previousActivityXY.X+offsetReduceAmount+2)
						+","+(this.previousActivityXY.Y-rootActivityYoffset+offsetReduceAmount);
					break;
				case 5:
					lpoint1=(this.previousActivityXY.X+offsetReduceAmount*3)
						+","+(this.previousActivityXY.Y+offsetReduceAmount);
					lpoint2=(this.previousActivityXY.X+this.activityXoffset/2-offsetReduceAmount*1.5)
						+","+(this.previousActivityXY.Y+offsetReduceAmount);
					break;
				case 6:
					lpoint1=(this.previousActivityXY.X+this.activityXoffset/2+offsetReduceAmount*3)
						+","+(this.previousActivityXY.Y+offsetReduceAmount);
					lpoint2=(this.previousActivityXY.X+this.activityXoffset-offsetReduceAmount*2)
						+","+(this.previousActivityXY.Y+offsetReduceAmount);
					break;
				// Layout types with no case, such as 4, draw a horizontal half step from the
				// cursor.
				default:
					lpoint1=this.previousActivityXY.X+","+this.previousActivityXY.Y;
					lpoint2=(this.previousActivityXY.X+this.activityXoffset/2)+","+this.previousActivityXY.Y;
					break;
			}
			
			string linkpath="linkpath_"+transId;
			string d="M"+lpoint1+" L"+lpoint2;
            attrs="id|d|style|marker-end";
            vals = linkpath + "|" + d + "|stroke:black;stroke-width:2;|url(#Triangle)";// 生成流程图的连接线 
			xmlG.AppendChild(this.CreateXmlElement(layoutXml,"path",attrs,vals,null));
			//创建显示的text值
			XmlElement textElement=this.CreateXmlElement(layoutXml,"text","startOffset","0",null);
			// The attribute is written as "xlinkhref" and turned into "xlink:href" by string
			// replacement in CreateExtendedAttributes.
			attrs="xlinkhref|startOffset";
			vals="#"+linkpath+"|52.0081";
			XmlElement textPathElement=this.CreateXmlElement(layoutXml,"textPath",attrs,vals,null);
			attrs="dy|style";
			vals="-5|text-anchor: middle;font-size:14;font-family:SimSun,Arial";
			// The label span stays empty for unconditional transitions; AddHasCondition puts the
			// display text here instead.
			textPathElement.AppendChild(this.CreateXmlElement(layoutXml,"tspan",attrs,vals,null));
			textElement.AppendChild(textPathElement);
			xmlG.AppendChild(textElement);
			return ele;
		}
		/// <summary>
		/// Builds a Transition whose Condition compares ApproveResult with the flag using the given
		/// operator, and draws it the same way as AddNoCondition.
		/// </summary>
		private XmlElement AddHasCondition(XmlDocument xmlDoc,string transId,string sFrom,string sTo,
			string sdisplay,int flag,string operate,int layoutType)
		{
			XmlElement ele;
			XmlElement assist;
			string attrs="Id|Name|From|To";
			string vals;

			// The display text also becomes the Transition's Name attribute, so it must not
			// contain '|'.
			vals=transId+"|"+sdisplay+"|"+sFrom+"|"+sTo;
			ele=xmlDoc.CreateElement("Transition");
			ele=this.CreateXmlElement(xmlDoc,"Transition",attrs,vals,null);

			assist=xmlDoc.CreateElement("ExtendedAttributes");
			
			attrs="Name|Id";
			vals="VarShowText|ApproveResult";
			assist.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute",attrs,vals,HRResource.GetResource("审批结果", "009004025485")));
			ele.AppendChild(assist);
			if(1==flag)
			{
				// With operate "==" this gives "ApproveResult==1"; the same pattern gives
				// "ApproveResult!=0" when called with flag 0 and "!=".
				ele.AppendChild(this.CreateXmlElement(xmlDoc,"Condition",null,null,"ApproveResult"+operate+"1"));
				ele.AppendChild(this.CreateXmlElement(xmlDoc,"ConditionText",null,null,HRResource.GetResource("同意", "009004025403")+"`"));	// 属性节点值的`
			}
			else if(0==flag)
			{
				// The ConditionText for flag 0 is the "return" word whether the operator is "=="
				// or "!=".
				ele.AppendChild(this.CreateXmlElement(xmlDoc,"Condition",null,null,"ApproveResult"+operate+"0"));
				ele.AppendChild(this.CreateXmlElement(xmlDoc,"ConditionText",null,null,HRResource.GetResource("打回", "009004025404")+"`"));
			}
			else if(-1==flag)
			{
				ele.AppendChild(this.CreateXmlElement(xmlDoc,"Condition",null,null,"ApproveResult"+operate+"-1"));
				ele.AppendChild(this.CreateXmlElement(xmlDoc,"ConditionText",null,null,HRResource.GetResource("不同意", "009004025491")+"`"));
			}
			// Flags other than 1, 0 and -1 produce a transition with no Condition element.
			ele.AppendChild(xmlDoc.CreateElement("Description"));

			attrs="id|style";
			vals=transId+"|visibility:visible;";
			XmlElement xmlG=this.CreateXmlElement(layoutXml,"g",attrs,vals,null);
			layoutRoot.AppendChild(xmlG);

			double offsetReduceAmount=10;
			string lpoint1;
			string lpoint2;
			// Same endpoint table as AddNoCondition, so the two transition kinds line up in the
			// drawing.
			switch(layoutType)
			{
				case 1:
					lpoint1=(this.previousActivityXY.X-offsetReduceAmount*0.4)
						+","+(this.previousActivityXY.Y-offsetReduceAmount*0.4);
					lpoint2=(this.previousActivityXY.X-this.activityXoffset/2+offsetReduceAmount*4)
						+","+(this.previousActivityXY.Y-rootActivityYoffset+offsetReduceAmount*3);
					break;
				case 2:
					lpoint1=(this.previousActivityXY.X-this.activityXoffset/2-offsetReduceAmount)
						+","+(this.previousActivityXY.Y-rootActivityYoffset+offsetReduceAmount*3);
					lpoint2=(this.previousActivityXY.X-this.activityXoffset+offsetReduceAmount*3)
						+","+(this.previousActivityXY.Y-offsetReduceAmount*0.5);
					break;
				case 3:
					lpoint1=(this.previousActivityXY.X+offsetReduceAmount+2)
						+","+this.previousActivityXY.Y;
					lpoint2=(this.previousActivityXY.X+offsetReduceAmount+2)
						+","+(this.previousActivityXY.Y-rootActivityYoffset+offsetReduceAmount);
					break;
				case 5:
					lpoint1=(this.previousActivityXY.X+offsetReduceAmount*3)
						+","+(this.previousActivityXY.Y+offsetReduceAmount);
					lpoint2=(this.previousActivityXY.X+this.activityXoffset/2-offsetReduceAmount*1.5)
						+","+(this.previousActivityXY.Y+offsetReduceAmount);
					break;
				case 6:
					lpoint1=(this.previousActivityXY.X+this.activityXoffset/2+offsetReduceAmount*3)
						+","+(this.previousActivityXY.Y+offsetReduceAmount);
					lpoint2=(this.previousActivityXY.X+this.activityXoffset-offsetReduceAmount*2)
						+","+(this.previousActivityXY.Y+offsetReduceAmount);
					break;
				default:
					lpoint1=this.previousActivityXY.X+","+this.previousActivityXY.Y;
					lpoint2=(this.previousActivityXY.X+this.activityXoffset/2)+","+this.previousActivityXY.Y;
					break;
			}
			
			string linkpath="linkpath_"+transId;
			string d="M"+lpoint1+" L"+lpoint2;
            attrs = "id|d|style|marker-end";
            vals = linkpath + "|" + d + "|stroke:black;stroke-width:2;|url(#Triangle)";// 生成流程图的连接线 
			xmlG.AppendChild(this.CreateXmlElement(layoutXml,"path",attrs,vals,null));
			//创建显示的text值
			XmlElement textElement=this.CreateXmlElement(layoutXml,"text","startOffset","0",null);
			attrs="xlinkhref|startOffset";
			vals="#"+linkpath+"|52.0081";
			XmlElement textPathElement=this.CreateXmlElement(layoutXml,"textPath",attrs,vals,null);
			attrs="dy|style";
			vals="-5|text-anchor: middle;font-size:14;font-family:SimSun,Arial";
			textPathElement.AppendChild(this.CreateXmlElement(layoutXml,"tspan",attrs,vals,sdisplay));
			textElement.AppendChild(textPathElement);
			xmlG.AppendChild(textElement);
			return ele;
		}

		/// <summary>
		/// 创建开始节点
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement CreateStart(XmlDocument xmlDoc,string startActivityId)
		{
            // Besides creating the start node, this method recreates layoutXml, layoutRoot and the
            // cursor, so it must be the first builder called in each export; every later layout
            // call depends on that state.
            string display = HRResource.GetResource("开始节点", "009004025493");
			XmlElement ele;
			string attrs="Id|Type|Name";
            string vals = startActivityId + "|start|" + display;
			ele=this.CreateXmlElement(xmlDoc,"Activity",attrs,vals,null);
			ele.AppendChild(xmlDoc.CreateElement("Route"));
			//创建开始路径
			layoutXml=new XmlDocument();
			layoutRoot=layoutXml.CreateElement("Root");
			layoutXml.AppendChild(layoutRoot);
			// Every export starts the cursor at (20,260), and all later positions are derived from
			// it.
			previousActivityXY=new previousActivityPoint(20,260);
			string transform="("+this.previousActivityXY.X+","+this.previousActivityXY.Y+")";
            XmlElement xmlLayoutG = this.CreatePublicLayout(startActivityId, "NodeStart", transform, display);
			layoutRoot.AppendChild(xmlLayoutG);
			XmlElement layoutCircleG=layoutXml.CreateElement("g");
			xmlLayoutG.AppendChild(layoutCircleG);
			attrs="cx|cy|rx|ry|style|transform";
			vals="13|13.5|8.5|8.5|fill:rgb(163,0,0);stroke:rgb(160,41,35);stroke-width:1|matrix(0.941176 0 0 0.941176 0.764706 0.294118)";
			layoutCircleG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));
			return ele;
		}
		/// <summary>
		/// 创建结束节点
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement CreateEnd(XmlDocument xmlDoc,string endActivityId)
		{
            // Placed above the current cursor by rootActivityYoffset plus 35; with the cursor at
            // (470,260) the end node sits at (470,105).
            string display = HRResource.GetResource("结束节点", "009004025494");
			XmlElement ele;
			string attrs="Id|Type|Name";
            string vals = endActivityId + "|end|" + display;
			ele=this.CreateXmlElement(xmlDoc,"Activity",attrs,vals,null);
			ele.AppendChild(xmlDoc.CreateElement("Route"));
			//创建结束路径
			double transformY=this.previousActivityXY.Y-rootActivityYoffset-35;
			string transform="("+this.previousActivityXY.X+","+transformY+")";		
            XmlElement xmlLayoutG = this.CreatePublicLayout(endActivityId, "NodeEnd", transform, display);
			layoutRoot.AppendChild(xmlLayoutG);
			XmlElement layoutCircleG=layoutXml.CreateElement("g");
			xmlLayoutG.AppendChild(layoutCircleG);
			attrs="cx|cy|rx|ry|style";
			vals="13|13.5|8.5|8.5|fill:rgb(163,0,0);stroke:rgb(160,41,35);stroke-width:1";
			layoutCircleG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));
			attrs="cx|cy|rx|ry|style";
			vals="13.2191|13.3427|6.5|6.5|stroke:rgb(255,255,255);stroke-width:1;fill:rgb(163,0,0)";
			layoutCircleG.AppendChild(this.CreateXmlElement(layoutXml,"ellipse",attrs,vals,null));
			return ele;
		}

		/// <summary>
		/// 创建扩展属性
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement CreateExtendedAttributes(XmlDocument xmlDoc)
		{
			// Must run after the activity and transition builders, because it serializes the
			// finished layout document.
			XmlElement xmlExtendedAttributes=this.CreateXmlElement(xmlDoc,"ExtendedAttributes",null,null,null);
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","DefinitionModelType","Wf"));
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","SystemVersion","1.1.0.0"));
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","Code","CODE_"+this.Name));
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","BusinessTypeID",null));	//属性节点值是null
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","StartActivity",this.startId));
			// OuterXml is "<Root>...</Root>"; the substring drops the 6-character opening tag and
			// the 7-character closing tag. This needs Root to have children, which the start node
			// guarantees, so it is not written as an empty tag.
			xmlExtendedAttributes.AppendChild(this.CreateXmlElement(xmlDoc,"ExtendedAttribute","Name","Layout",
				layoutXml.OuterXml.Substring(6,layoutXml.OuterXml.Length-6-7).Replace("xlinkhref","xlink:href")));
			return xmlExtendedAttributes;
		}

		/// <summary>
		/// 创建公共图形部分
		/// </summary>
		/// <param name="id"></param>
		/// <param name="type"></param>
		/// <param name="transform"></param>
		/// <param name="display"></param>
		/// <returns></returns>
		private XmlElement CreatePublicLayout(string id,string type,string transform,string display)
		{
			// The transform argument already has the form "(x,y)", so prefixing "translate" gives
			// "translate(x,y)". The hidden rectangle and the label are the same for every node
			// type.
			XmlElement nodeGroup;
			string attrs="id|onmousedown|type|style|transform";
			string vals;

			vals=id+"|node_onmousedown(evt)|"+type+"|visibility:visible;|translate"+transform;
			nodeGroup=this.CreateXmlElement(layoutXml,"g",attrs,vals,null);

			XmlElement hiddenBoxGroup=this.CreateXmlElement(layoutXml,"g","style","visibility:hidden;",null);

			attrs="style|x|y|width|height";
			vals="stroke:black;stroke-width:1;fill:white;opacity:0.9|-27.898|-1|81.6839|45.424";
			hiddenBoxGroup.AppendChild(this.CreateXmlElement(layoutXml,"rect",attrs,vals,null));
			nodeGroup.AppendChild(hiddenBoxGroup);

			attrs="x|y|style|text-anchor|startOffset";
			vals="13|40|fill:rgb(0,0,0);font-size:14;font-family:SimSun,Arial|middle|0";
			nodeGroup.AppendChild(this.CreateXmlElement(layoutXml,"text",attrs,vals,display));
			return nodeGroup;
		}

		/// <summary>
		/// 创建自定义属性，其实只需要设置第一层的即可，自动匹配出所有的父活动
		/// </summary>
		private void AddNewActivityAttribute()
		{
			//创建DateTable
			DataTable dt=this.CreateDataTable();
			// One row per activity: PriorActivity is the process id for the start activity and
			// otherwise the first back activity. An activity with no back activities leaves that
			// column DBNull.
			DataRow dr;
			foreach(Activity activity in this.Activities)
			{
				dr=dt.NewRow();
				dr["activityId"]=activity.Id.ToString();
				if(activity.Id==this.StartActivity.Id)
				{
					dr["PriorActivity"]=this.Id.ToString();
				}
				else
				{
					foreach(Activity preActivity in activity.BackActivities)
					{
						dr["PriorActivity"]=preActivity.Id.ToString();
						break;//取第一个活动，根据最新的设计，只能有一个父活动
					}
				}
				dr["SetLevelMan"]=false;
				dt.Rows.Add(dr);
				// Each activity's attribute record is tied to this process before the whole table
				// is saved in one call below.
				ActivityAttributeFactory.UpdateProcessId(activity.Id,this.Id);
			}
			ActivityAttributeFactory.SetActivityAttribute(dt,this.Id);

			dt.Dispose();
			dt=null;
		}

		/// <summary>
		/// 创建包含活动的扩展属性DateTable表结构
		/// </summary>
		/// <returns></returns>
		private DataTable CreateDataTable()
		{
			// Column names must match what ActivityAttributeFactory.SetActivityAttribute reads;
			// the ids are stored as strings.
			DataTable dt=new DataTable();
			dt.Columns.Add("activityId",typeof(string));	// Guid
			dt.Columns.Add("PriorActivity",typeof(string));	// Guid
			dt.Columns.Add("SetLevelMan",typeof(bool));	// 是否有权设置下级经理
			return dt;
		}
		#region P1.1表达流程
		/// <summary>
		/// 创建文件头
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement ExportHeader(XmlDocument xmlDoc)
		{
			// StartActivity and Responsible are written by name, and only when their ids are set;
			// the remaining header values are written as they are.
			XmlElement xmlId=xmlDoc.CreateElement("Header");
			xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Id",this.Id));
			xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Name",this.Name));
			xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Description",this.Description));
			if(this._startActivityId!=Guid.Empty)
			{
				xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"StartActivity",this.StartActivity.Name));
			}
			if(this._responsibleId!=Guid.Empty)
			{
				xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Responsible",this.Responsible.Name));
			}
			xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"PublicationStatus",(int)this.PublicationStatus));
			xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"IsCrossCompany",this.IsCrossCompany));
			xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Version",this.Version));
			xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"Layout",this.Layout));
			xmlId.AppendChild(XmlUtils.CreateXmlElement(xmlDoc,"CreationTime",this.CreationTime));
			// Participants, variants and attributes are nested inside Header after the scalar
			// fields, in that order.
			foreach(Participant participant in this.Participants)
			{
				xmlId.AppendChild(participant.ExportXml(xmlDoc));
			}
			foreach(ProcessVariant variant in this.Variants)
			{
				xmlId.AppendChild(variant.ExportXml(xmlDoc));
			}
			xmlId.AppendChild(this.Attributes.ExportXml(xmlDoc));
			return xmlId;
		}
		/// <summary>
		/// 创建N个活动与连线定义
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		private XmlElement ExportBody(XmlDocument xmlDoc)
		{
			// All activities come first and all transitions after them, each serialized by its own
			// ExportXml.
			XmlElement xmlBody=xmlDoc.CreateElement("Body");
			foreach(Activity activity in this.Activities)
			{
				xmlBody.AppendChild(activity.ExportXml(xmlDoc));
			}
			foreach(Transition transition in this.Transitions)
			{
				xmlBody.AppendChild(transition.ExportXml(xmlDoc));
			}
			return xmlBody;
		}
		#endregion
		#endregion

		/// <summary>
		/// 删除流程定义
		/// </summary>
		public void Drop()
		{
			// Deletion is done entirely by the factory; this instance and its caches are left as
			// they are.
			ProcessFactory.Instance.DropProcess(this);
		}

		public ParticipantCollection Participants
		{
			// Loaded once per instance; ExportHeader iterates this cached list.
			get
			{
				if(this.m_participants  == null)
				{
					this.m_participants = ParticipantFactory.Instance.GetParticipantList(this);
				}
				return this.m_participants;
			}
		}

		/// <summary>
		/// 流程设置为待发布状态.任何流程都可以转，但转了之后，就不可以再修改
		/// </summary>
		public void SetUnaderTest()
		{
			// Sets the status through the factory; the in-memory _publicationStatus is not
			// assigned here.
			ProcessFactory.Instance.SetProcessStatus(this, Kingdee.ERP.HRMS.Base.Workflow.PublicationStatus.UnderTest);
		}

		/// <summary>
		/// 流程定义发布
		/// 只有流程的开始节点不为空的流程才可以发布
		/// 发布的流程将不能在修改了
		/// </summary>
		/// <returns>True：发布成功；False：不满足流程发布的条件</returns>
		public bool Release()
		{
			//只检验流程的开始节点不为空
			if(this.IsValidate)
			{
				// Release depends only on IsValidate; a process without a resolvable start
				// activity returns false and its status is left unchanged.
				ProcessFactory.Instance.SetProcessStatus(this, PublicationStatus.Released);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 得到流程定义的旧版本
		/// </summary>
		public ProcessCollection OldVersions
		{
			get
			{
				// Queried on every access with this package, this name and this process; nothing
				// is cached.
				return ProcessFactory.Instance.GetProcessList(this.Package, this.Name, this);
			}
		}

		/// <summary>
		/// 检验流程定义是否合法
		/// 开始节点不能为空
		/// </summary>
		/// <returns></returns>
		public bool IsValidate
		{
			// The only rule checked is that StartActivity resolves to an activity of this process.
			get
			{
				//开始节点不能为空
				if(StartActivity == null)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// 流程活动定义允许有继承的。
		/// 但是，在存在继承关系时，存在子类对父类进行了修改的情况
		/// </summary>
		public bool IsAllowedUpdate
		{
			get
			{
				// The decision is made entirely by WorkflowUtils.
				return WorkflowUtils.IsAllowedUpdate(this);
			}
		}

		/// <summary>
		/// 根据流程定义Process创建新的流程，这个流程实际上相当动态流程
		/// 新创建的流程保存到持久层
		/// </summary>
		/// <returns>
		/// ProcessInstance 创建的流程
		/// </returns>
		public ProcessInstance CreateProcessInstance()
		{
			// The factory creates and stores the instance.
			return ProcessInstanceFactory.Instance.CreateProcessInstance(this);
		}

		/// <summary>
		/// 根据流程定义Process创建新的流程，这个流程实际上相当动态流程
		/// 新创建的流程保存到持久层
		/// </summary>
		/// <param name="toCreatedID">为此人创建流程</param>
		/// <returns>返回ProcessInstance 创建的流程 </returns>
		public ProcessInstance CreateProcessInstance(Guid toCreatedID)
		{
			// Same as the overload above, but the instance is created for the given person id.
			return ProcessInstanceFactory.Instance.CreateProcessInstance(toCreatedID,this);
		}

		/// <summary>
		/// 某个人是否启动某个特定流程定义
		/// </summary>
		/// <param name="user">用户</param>
		/// <returns>可否启动</returns>
		public bool IsValidToCreateProcessInstance(User user)
		{
			// Walks the first-successor chain from the start activity. Each activity whose
			// participants are not tied to a process variant must resolve at least one user for
			// the given user; the first activity that resolves none returns false.
			Activity currentActivity = StartActivity;
			while(true)
			{
				if(!this.IsRelationToVariant(currentActivity))
				{
					UserCollection users = ParticipantUtils.GetUserList(currentActivity.Participants, currentActivity, user, false);
					if(users == null || users.Count == 0)
					{
						return false;
					}
				}
				// Only the first post activity is followed, so other branches are not checked.
				if(currentActivity.PostActivities.Count > 0)
				{
					currentActivity = currentActivity.PostActivities[0];
				}
				else
				{
					break;
				}
			}
			return true;
		}

		//判断流程的参与者是否和变量相关
		public bool IsRelationToVariant(Activity activity) 
		{

			// Only the first participant decides the result, because every path through the loop
			// body returns. An activity with no participants returns false.
			ParticipantCollection participants=activity.Participants ;

			for(int i=0;i<participants.Count ;i++)
			{
				string str=participants[i].GetDescriptionInfo(activity);

				string[] strDesc=str.Split(new char[]{','});

                // A description with fewer than two comma-separated parts counts as not
                // variant-related.
                if (strDesc.Length < 2)		//为了解决1.1老的工作流数据中没有相对关系的问题
                    return false;

				string participantValues=strDesc[0];
				string relationType=strDesc[1];
				// "process.variant" answers true at once. For example, "X,process.variant" returns
				// true.
				if(relationType=="process.variant")
				{
					return true;
				}
				else if(relationType=="activity")
				{
					// "activity" resolves the referenced activity by Guid or by name and repeats
					// the check on it, so a chain of activity references ends at the first
					// activity that answers.
					Activity ac = GetActivity(participantValues,activity.Process );
					return IsRelationToVariant(ac);
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Tries the description as an activity Guid within the given process. Any exception,
		/// including a FormatException from a non-Guid string, falls back to a lookup by activity
		/// name.
		/// </summary>
		public Activity GetActivity(string desc, Process process)
		{
			try
			{
				Guid ActivityID = new Guid(desc);
				return ActivityFactory.Instance.GetActivity(process.Id, ActivityID);
			}
			catch
			{
				return process.GetActivity(desc);	//get the orgActivity by name
			}
		}

		/// <summary>
		/// 添加流程变量
		/// </summary>
		/// <param name="name">流程变量名字</param>
		/// <param name="dataType">流程变量数据类型</param>
		/// <param name="defaultValue">流程变量默认值</param>
		/// <returns>新创建的流程变量</returns>
		public ProcessVariant CreateVariant(string name, DataType dataType, string defaultValue)
		{
		  // The factory persists the new variant for this process.
		  return ProcessVariantFactory.Instance.CreateProcessVariant(this, dataType, name, defaultValue);
		}

		/// <summary>
		/// 得到流程定义中所有的变量
		/// </summary>
		public VariantCollection Variants
		{
			// Queried on each access with no caching, so repeated use in a loop issues repeated
			// lookups.
			get
			{
				return ProcessVariantFactory.Instance.GetProcessVariantList(this);
			}
		}

		/// <summary>
		/// 不同流程定义创建的流程实例不同
		/// </summary>
		public ProcessInstanceCollection Instances
		{
			// Queried on each access with no caching.
			get
			{
				return ProcessInstanceFactory.Instance.GetProcessInstanceList(this);
			}
		}

		/// <summary>
		/// 把一个流程定义内的信息全部复制到另一个流程定义上
		/// </summary>
		/// <param name="destination">目的流程定义</param>
		public void CopyTo(ref Process destination)
		{
			// The factory performs the copy and may replace the reference held in destination.
			ProcessFactory.Instance.Clone(this, ref destination);
		}

		/// <summary>
		/// 返回两个活动之间的路径的个数
		/// </summary>
		/// <startPoint>起始位置</startPoint>
		/// <endPoint>终止位置</endPoint>
		public int GetActivityCount(Activity startPoint, Activity endPoint)
		{
			// Returns how many distinct activities GetActivityList collected, including both end
			// points when endPoint is reachable.
			return GetActivityList(startPoint, endPoint).Count;
		}

		/// <summary>
		/// 通过活动名字得到一个 Activity
		/// 活动名字应该是流程定义内唯一的
		/// </summary>
		/// <activityName>活动名字</activityName>
		public Activity GetActivity(string activityName)
		{
			// Lookup by name within this process.
			return ActivityFactory.Instance.GetActivity(this, activityName);

		}

		/// <summary>
		/// 得到两个活动之间的路径上所有的活动
		/// </summary>
		/// <startPoint>起始位置</startPoint>
		/// <endPoint>终止位置</endPoint>
		public ActivityCollection GetActivityList(Activity startPoint, Activity endPoint)
		{
		    //递归
		    ActivityCollection activities = new ActivityCollection();
			// Collects, depth-first, every activity reachable from startPoint without passing
			// through endPoint, plus endPoint itself. For A→B, A→C and B→D with D as endPoint, the
			// list is A, B, D, C.
			GetActivity(startPoint, endPoint, ref activities);
			return activities;
		}

		/// <summary>
		/// The IndexOf check skips activities already collected, so cycles stop. Recursion ends at
		/// endPoint but continues down every other branch.
		/// </summary>
		private void GetActivity(Activity currentActivity, Activity endPoint, ref ActivityCollection activities)
		{
			if(activities == null)
			{
				activities = new ActivityCollection();
			}

			if(activities.IndexOf(currentActivity) == -1)
			{
				activities.Add(currentActivity);
				if(currentActivity.Id == endPoint.Id)
				{
					return;
				}
				foreach(Activity postActivity in currentActivity.PostActivities)
				{
					GetActivity(postActivity, endPoint, ref activities);
				}
			}
		}

		// 流程的前条件
		public ConditionCollection PreConditions
		{
			get
			{
				throw new Exception("TODO");
			}
		}

		// 流程的后条件
		public ConditionCollection PostConditions
		{
			get
			{
				throw new Exception("TODO");
			}
		}

		#region IAttributeAccessor 成员

		public object GetAttribute(string key)
		{
			// The key is lower-cased, so names match case-insensitively; a null key throws at
			// ToLower.
			key = key.ToLower();
			
			switch(key)
			{
				case "id":
					return _id;
				default:
					return ProcessAttributeFactory.Instance.GetProcessAttribute(this, key);
			}
		}

		public void SetAttribute(string key, object value)
		{
			// "id" is read-only. A null value removes the attribute and any other value stores it,
			// both through the factory.
			key = key.ToLower();			

			switch(key)
			{
				case "id":
					throw new Exception("the attribute 'id' is readonly");
				default:
					if(value == null)
					{
						ProcessAttributeFactory.Instance.RemoveProcessAttribute(this, key);
					}
					else
					{
						ProcessAttributeFactory.Instance.SetProcessAttribute(this, key, value);
					}
					break;
			}
		}

		
		public AttributeCollection Attributes
		{
			get
			{
				// Queried from the factory on each access; ExportHeader serializes whatever this
				// returns.
				return ProcessAttributeFactory.Instance.GetProcessAttributeList(this);
			}
		}
		#endregion
	}
}
