/*
 * Holds one approval record for a bill: the approver, the opinion code, the cause, the date,
 * whether it was a rejection, the workflow activity and the acting agent. The two-argument
 * constructor loads an existing record through MultiApproveInfo. Approve stamps the approver
 * fields and the current time, then writes every field through MultiApproveUpdate, inserting or
 * updating as the caller says. The static methods pass list and lookup queries straight to
 * MultiApproveInfo. The connection info given to a constructor is kept for Approve and Clone; the
 * parameterless constructor leaves it unset.
 */
using System;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;
using System.Collections.Specialized;
using System.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>
	/// 审批考核。
	/// </summary>
	public class MultiApprove
	{
		/// <summary>
		/// Approve writes through this connection, and Clone passes the same object on to the copy.
		/// </summary>
		KDConnectionInfo _connInfo;

		string _id;
	
		string _name;

		string _approver;

		string _approverId;

		int _approveOpinion;

		string _cause;

		DateTime _approveDate;

		string _billId;

		string _url;

		bool _isRejected;

		string _activityDefId;

		/// <summary>
		/// Stays Guid.Empty unless it is set. It is written with the record and copied by Clone,
		/// but the loading constructor does not read it from the row.
		/// </summary>
		System.Guid agentID;

		public MultiApprove()
		{

		}
        /// <summary>
        /// 审批考核。
        /// </summary>
        /// <param name="connInfo">数据库连接对象的实例。</param>
		public MultiApprove(KDConnectionInfo connInfo)
		{
			_connInfo = connInfo;
		}

        /// <summary>
        /// 审批考核。
        /// </summary>
        /// <param name="connInfo">数据库连接字符串。</param>
        /// <param name="id">审批ID。</param>
		public MultiApprove(KDConnectionInfo connInfo, string id)
		{
			_connInfo = connInfo;
			MultiApproveInfo all = new MultiApproveInfo();
			// When no row matches id, every property keeps its default, including a null ID, and
			// no error is raised.
			DataRow dataRow = all.GetMultiApprove(connInfo, id);

			if(dataRow != null)
			{
				ID = id;
				Name = dataRow["FName"].ToString();
				// The value goes through its string form first, so a DBNull becomes an empty
				// string, and Convert.ToDateTime throws FormatException on that.
				ApproveDate = Convert.ToDateTime(dataRow["FApproveDate"].ToString());
				// This is an unboxing cast, so it works only when the column holds an Int32; a
				// DBNull or any other numeric type throws InvalidCastException.
				ApproveOpinion = (int)dataRow["FApproveOpinion"];
				Approver = dataRow["FApprover"].ToString();
				ApproverId = dataRow["FApproverId"].ToString();
				BillId = dataRow["FBillId"].ToString();
				Cause = dataRow["FCause"].ToString();
				// Only the text "1" counts as rejected, and any other value, DBNull included,
				// gives false. This matches BuildList, which writes 1 or 0.
				IsRejected = (dataRow["FIsRejected"].ToString()=="1")?true:false;
				Url = dataRow["FUrl"].ToString();
				// DBNull becomes null here, while the other text columns turn DBNull into an empty
				// string through ToString.
				ActivityDefId = dataRow["FActivityDefId"]==System.DBNull.Value ? null : dataRow["FActivityDefId"].ToString();
			}
		}

		public string ObjectName
		{
			get
			{
				return "MultiApprove";
			}
		}


		#region "属性"
		/// <summary>
		/// 审批ID
		/// </summary>
		public string ID 
		{
			get	{return _id;}
			set	{_id = value;}
		}

		/// <summary>
		/// 审批名称
		/// </summary>
		public string Name 
		{
			get	{return _name;}
			set	{_name = value;}
		}

		/// <summary>
		/// 审批人
		/// </summary>
		public string Approver 
		{
			get	{return _approver;}
			set	{_approver = value;}
		}

		/// <summary>
		/// 审批人ID
		/// </summary>
		public string ApproverId 
		{
			get	{return _approverId;}
			set	{_approverId = value;}
		}

		/// <summary>
		/// 审批意见
		/// </summary>
		public int ApproveOpinion 
		{
			get	{return _approveOpinion;}
			set	{_approveOpinion = value;}
		}

		/// <summary>
		/// 原因
		/// </summary>
		public string Cause 
		{
			get	{return _cause;}
			set	{_cause = value;}
		}

		/// <summary>
		/// 审批日期
		/// </summary>
		public DateTime ApproveDate 
		{
			get	{return _approveDate;}
			set	{_approveDate = value;}
		}

		/// <summary>
		/// 单据ID
		/// </summary>
		public string BillId 
		{
			get	{return _billId;}
			set	{_billId = value;}
		}

		/// <summary>
		/// url
		/// </summary>
		public string Url 
		{
			get	{return _url;}
			set	{_url = value;}
		}

		/// <summary>
		/// 是否为驳回
		/// </summary>
		public bool IsRejected 
		{
			get	{return _isRejected;}
			set	{_isRejected = value;}
		}

		public string ActivityDefId
		{
			get { return _activityDefId; }
			set { _activityDefId = value; }
		}

		/// <summary>
		/// 代理ID。
		/// </summary>
		public System.Guid AgentID
		{
			get
			{
				return this.agentID;
			}
			set
			{
				this.agentID = value;
			}
		}
		#endregion


        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns>克隆的审批考核。</returns>
        public MultiApprove Clone()
        {
            // The copy gets the same connection info object and every field, so calling Approve on
            // the clone writes through the same connection.
            MultiApprove approve = new MultiApprove(this._connInfo);
            approve.ID = this.ID;
            approve.Name = this.Name;
            approve.ApproveDate = this.ApproveDate;
            approve.ApproveOpinion = this.ApproveOpinion;
            approve.Approver = this.Approver;
            approve.ApproverId = this.ApproverId;
            approve.BillId = this.BillId;
            approve.Cause = this.Cause;
            approve.IsRejected = this.IsRejected;
            approve.Url = this.Url;
            approve.ActivityDefId = this.ActivityDefId;
            approve.AgentID = this.agentID;
            return approve;
        }

        /// <summary>
        /// 审批
        /// </summary>
        /// <param name="user">审批人。</param>
        /// <param name="userId">审批人ID。</param>
        /// <param name="opinion">审批建议。</param>
        /// <param name="isReject">是否驳回。</param>
        /// <param name="cause">审批原因。</param>
        /// <param name="isNew">是否为新增。</param>
		public void Approve(string user, string userId, int opinion, bool isReject, string cause, bool isNew)
		{
			Approver = user;	
			ApproverId = userId;
			ApproveOpinion = opinion;	
			Cause = cause;	
			IsRejected = isReject;
			// The date comes from the local clock when the call is made and replaces any date
			// loaded earlier.
			ApproveDate = DateTime.Now;
			MultiApproveUpdate multiApprove = new MultiApproveUpdate();
			// isNew chooses between insert and update. The same full field list is sent either
			// way, ID included.
			if (isNew)
				multiApprove.Add(_connInfo, BuildList());
			else
				multiApprove.Update(_connInfo, BuildList());
			
		}

		/// <summary>
		/// Packs every field under fixed key names for MultiApproveUpdate. IsRejected is stored as
		/// 1 or 0, and ActivityDefId and ID may be null in the list.
		/// </summary>
		private ListDictionary BuildList()
		{
			ListDictionary list = new ListDictionary();
			list.Add("ID", this.ID);
			list.Add("Name", this.Name);
			list.Add("Approver", this.Approver);
			list.Add("ApproverId", this.ApproverId);
			list.Add("BillId", this.BillId);
			list.Add("Cause", this.Cause);
			list.Add("ApproveDate", this.ApproveDate);
			list.Add("ApproveOpinion", this.ApproveOpinion);
			list.Add("IsRejected", this.IsRejected?1:0);
			list.Add("Url", this.Url);
			list.Add("ActivityDefId", this.ActivityDefId);
			list.Add("AgentID", this.AgentID);
			return list;
		}

        /// <summary>
        /// 获得审批考核列表。
        /// </summary>
        /// <param name="connInfo">数据库连接字符串。</param>
        /// <param name="billId">关联单据ID。</param>
        /// <returns>返回审批考核数据。</returns>
		public static DataSet GetList(KDConnectionInfo connInfo, string billId)
		{
			MultiApproveInfo all = new MultiApproveInfo();	
			return all.GetList(connInfo, billId);
		}

        /// <summary>
        /// 获得审批考核列表。
        /// </summary>
        /// <param name="billId">关联单据ID。</param>
        /// <returns>返回审批考核数据。</returns>
		public static DataTable GetList(string billId)
		{
			// Unlike the first overload, this one takes no connection info and returns a
			// DataTable, not a DataSet.
			MultiApproveInfo all = new MultiApproveInfo();	
			return all.GetList(billId);
		}

        /// <summary>
        /// 获得审批考核列表。
        /// </summary>
        /// <param name="billId">关联单据ID。</param>
        /// <param name="activities">活动定义列表。</param>
        /// <returns>返回审批考核数据。</returns>
		public static DataTable GetList(string billId, string[] activities)
		{
			// activities narrows the lookup to the given activity definitions, and
			// MultiApproveInfo does the filtering.
			MultiApproveInfo all = new MultiApproveInfo();	
			return all.GetList(billId, activities);
		}

        /// <summary>
        /// 得到驳回的审批ID
        /// </summary>
        /// <param name="connInfo">数据库连接信息。</param>
        /// <param name="billId">业务单据ID。</param>
        /// <param name="messageId">审批ID。</param>
        /// <param name="approverId">审批人。</param>
        /// <param name="opinion">驳回意见。</param>
        /// <returns>返回审批ID。</returns>
        public static string GetMultiApproveInfo(KDConnectionInfo connInfo, string billId, string messageId, string approverId, out int opinion)
        {
            MultiApproveInfo multiApprove = new MultiApproveInfo();
            // opinion is filled only by MultiApproveInfo; this method passes the out parameter
            // straight through.
            return multiApprove.GetMultiApproveInfo(connInfo, billId, messageId, approverId, out opinion);
        }
	}
}
