/*
 * Holds one workflow transition between two activities of a process and moves a running process
 * along it. Fields are loaded from a DataRow and written back by CopyTo using the same columns.
 * The From, To and Process objects are fetched from their factories on first use and cached, while
 * Conditions is queried again on each access. Trans checks every condition against the current
 * activity instance. Only if all pass does it create the target activity instance, record a
 * transition instance linking both, initialize the target and optionally activate it.
 */
using System;
using System.Data;
using System.Xml;

using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Xml;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 转移关系对象。
	/// </summary>
	public class Transition  : IEntry
	{
		#region 字段定义
		private Guid _id;	//转移关系ID
		private string _name; //转移关系名称
		private Guid _processId;	//流程ID
		private Guid _fromActivityId;	//从进行
		private Guid _toActivityId;	//到进行
		public string Description;	//转移关系说明
		private bool _isBackTransition;	//是否是弹回节点
		private string Layout;	//转移关系在界面上的编辑格式
		private Activity _fromActivity;
		private Activity _toActivity;
		private Process _process;
		#endregion
		#region 公共属性
        /// <summary>
		/// 获取转移关系的标识ID
		/// </summary>
		public Guid Id
		{
			get
			{
				return _id;
			}
		}
        /// <summary>
		/// 获取转移关系的名称
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
		}
        /// <summary>
        /// 是否是弹回转移
        /// </summary>
		public bool IsBackTransition
		{
			get
			{
				return _isBackTransition;
			}
		}
		#endregion

		#region 构造函数
		public Transition()
		{
		}
        /// <summary>
        /// 根据数据记录集给当前对象赋值
        /// </summary>
		public Transition(DataRow dataRow)
		{
			// DbUtils.GetValue fills each field through an out parameter. CopyTo writes the same
			// column names back.
			DbUtils.GetValue(dataRow, "Id", out _id);
			DbUtils.GetValue(dataRow, "Name", out _name);
			DbUtils.GetValue(dataRow, "FromActivityId", out _fromActivityId);
			DbUtils.GetValue(dataRow, "ToActivityId", out _toActivityId);
			DbUtils.GetValue(dataRow, "Description", out Description);
			DbUtils.GetValue(dataRow, "Layout", out Layout);
			DbUtils.GetValue(dataRow, "ProcessId", out _processId);
			DbUtils.GetValue(dataRow, "IsBackTransition", out _isBackTransition);
		}
		#endregion

		#region IEntry 接口成员
		/// <summary>
		/// Explicit IEntry implementation, so ID is visible only through the interface; it returns
		/// the same value as Id.
		/// </summary>
		Guid Kingdee.ERP.HRMS.Common.IEntry.ID
		{
			get
			{
				return this.Id;
			}
		}
		#endregion

		#region 公共属性 相关对象
        /// <summary>
        /// 从那个进行转移
        /// </summary>
		public Activity From
		{
			get
			{
				// Loaded once from the process and activity IDs and then reused. Those ID fields
				// are set only in the constructor, so the cache cannot go stale within this class.
				if(_fromActivity == null)
				{
					_fromActivity = ActivityFactory.Instance.GetActivity(this._processId, this._fromActivityId);
				}
				return _fromActivity;
			}
		}
        /// <summary>
		/// 转移到那个进行
		/// </summary>
		public Activity To
		{
			get
			{
				if(_toActivity == null)
				{
					_toActivity =ActivityFactory.Instance.GetActivity(this._processId, this._toActivityId);
				}
				return _toActivity;
			}
		}
        /// <summary>
		/// 转移的流程对象
		/// </summary>
		public Process Process
		{
			get
			{
				if(_process == null)
				{
					_process = ProcessFactory.Instance.GetProcess(this._processId);
				}
				return _process;
			}
		}
		#endregion
		#region 公共方法
		
		/// <summary>
		/// 按转移关系中的定义转移。
		/// </summary>
		internal bool Trans(ActivityInstance activityInst)
		{
			// Checks the conditions and creates the next activity instance without activating it.
			return this.Trans(activityInst, false);
		}

		/// <summary>
		/// 按转移关系中的定义转移。
		/// </summary>
		internal bool Trans(ActivityInstance activityInst, bool activeNext)
		{
			// The first failing condition returns false before any activity or transition instance
			// is created.
			foreach(TransitionCondition condition in this.Conditions)
			{
				if(!condition.Validate(activityInst)) return false;				
			}

			ProcessInstance procInst = activityInst.ProcessInstance;
			// The target instance is created before the transition instance, because the
			// transition record needs both activity instance IDs. Init runs only after that record
			// exists.
			ActivityInstance toInst = procInst.CreateActivityInstance(this.To);
			
			this.CreateTransitionInstance(procInst, activityInst, toInst);
			
			//初始化下游进行
			toInst.Init();
			
			if(activeNext)
			{	
				// When activeNext is set, the new instance is activated here; otherwise it is only
				// initialized.
				toInst.InsuranceActive();
			}
			return true;
		}

		private TransitionInstance CreateTransitionInstance(ProcessInstance procInst, ActivityInstance from, ActivityInstance to)
		{
			// The rule service stores the transition instance and returns its ID, which is then
			// loaded back through the factory.
			WorkflowExecuteRuleService ruleService = new WorkflowExecuteRuleService();
			Guid transitionInstanceId = ruleService.CreateTransitionInstance(Id, procInst.Id, from.Id, to.Id);
			return TransitionInstanceFactory.Instance.GetTransitionInstance(transitionInstanceId);
		}

        /// <summary>
        /// 获得当前转移定义下所设置的条件集合对象
        /// </summary>
		public TransitionConditionCollection Conditions
		{
			get
			{
				// Not cached: each access asks the factory again, so Trans and ExportXml use the
				// list as it is at that moment.
				return TransitionConditionFactory.Instance.GetTransitionConditionList(this);
			}
		}

		public void CopyTo(DataRow dataRow)
		{
			dataRow["Id"] = this.Id;
			dataRow["ProcessId"] = this._processId;
			dataRow["Name"] = this.Name;
			dataRow["Description"] = this.Description;
			dataRow["FromActivityId"] = this._fromActivityId;
			dataRow["ToActivityId"] = this._toActivityId;
			dataRow["Layout"] = this.Layout;
			dataRow["IsBackTransition"] = this.IsBackTransition;
		}

		public XmlElement ExportXml(XmlDocument xmlDoc)
		{
			XmlElement xmlTransition = xmlDoc.CreateElement("Transition");
			xmlTransition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", this.Id));
			xmlTransition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name", this.Name));
			xmlTransition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Description", this.Description));
			xmlTransition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "IsBackTransition", this.IsBackTransition));
			// From and To are exported by activity name, not ID. Reading them loads the activities
			// if they are not cached yet.
			xmlTransition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "From", this.From.Name));
			xmlTransition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "To", this.To.Name));
			xmlTransition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Layout", this.Layout));
			foreach(TransitionCondition condition in this.Conditions)
			{
				xmlTransition.AppendChild(condition.ExportXml(xmlDoc));
			}
			return xmlTransition;
		}
		#endregion		
	}
}
