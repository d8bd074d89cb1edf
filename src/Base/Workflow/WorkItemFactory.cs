/*
 * Reads task items and their participants straight from the Wf_WorkItems and
 * Wf_WorkItemParticipants tables, running DbInfo selects with a bound Guid parameter. All writes
 * go through WorkflowExecuteRuleService: creating, setting status, assigning and dropping. Callers
 * reach one shared instance through Instance. Creating a task reloads it through GetWorkItem.
 * Dropping an activity's tasks first lists them with GetWorkItemList and then drops each by id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class WorkItemFactory
	{
		#region Static
		/// <summary>
		/// Created on the first read of Instance and reused for every later call.
		/// </summary>
		private static WorkItemFactory _instance;

		public static WorkItemFactory Instance
		{
			get 
			{ 
				if (_instance == null)
				{
					_instance = new WorkItemFactory();
				}
				return _instance;
			}
		}
		#endregion

		#region Private

		/// <summary>
		/// Private, so the only instance is the one that Instance hands out.
		/// </summary>
		private WorkItemFactory()
		{
			
		}

		#endregion

		#region Property
		/// <summary>
		/// Column template built once and never returned itself; callers only get clones of it.
		/// </summary>
		private DataTable __dt;

		public DataTable SchemaTable
		{
			get
			{
				// Lazy Instance
				lock(this)
				{
				if (__dt == null)
				{
					__dt = new DataTable();
					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("ActivityInstId", typeof(object));
					__dt.Columns.Add("Subject", typeof(object));
					__dt.Columns.Add("Content", typeof(object));
					__dt.Columns.Add("Data", typeof(object));
					__dt.Columns.Add("Status", typeof(object));
					__dt.Columns.Add("CreationTime", typeof(object));
					__dt.Columns.Add("ExpiringTime", typeof(object));
					__dt.Columns.Add("FinishedTime", typeof(object));
				}
				}

				// Clone copies the nine columns but no rows, so each caller gets an empty table
				// and can change it without touching the cached template.
				return __dt.Clone();
			}
		}
		#endregion

		#region Public
		public WorkItem GetWorkItem(Guid workItemId)
		{
			// The positional ? is bound to the single Guid parameter; the method returns null when
			// no row matches.
			string	sSQL = "\r\n\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\tFROM Wf_WorkItems \r\n\t\t\t\t\t\t\tWHERE Id = ?\r\n\t\t\t\t";
			DbInfo	db = new DbInfo();

			DataTable dt;
			db.RunSelectCommand(sSQL, out dt
				, DbUtils.MakeGuidInParam("Id", workItemId));

			if (dt.Rows.Count > 0)
				return new WorkItem(dt.Rows[0]);
			else return null;
		}

		public UserCollection GetWorkItemParticipants(WorkItem workItem)
		{
			// Each matching user row appears once, even if the user is linked to the task by
			// several participant rows, because the filter is an IN subquery.
			string	sSQL = @"
					SELECT * FROM HRMS_Users
						WHERE Id IN (
										SELECT ParticipantId FROM Wf_WorkItemParticipants
											WHERE WorkItemId = ?
									)
				";
			DataTable dt;
			DbInfo db = new DbInfo();
			db.RunSelectCommand(sSQL, out dt
				, DbUtils.MakeGuidInParam("WorkItemId", workItem.Id));

			return new UserCollection(dt);
		}

		public WorkItemCollection GetUserWorkItemList(User user)
		{
			// Pending means still Initialized or already Read but not yet acted on.
			return GetUserWorkItemList(user, WorkItemStatus.UnReade, WorkItemStatus.Read);
		}

        public WorkItemCollection GetUserActedWorkItemList(User user)
        {
            return GetUserWorkItemList(user, WorkItemStatus.Acted);
        }
        public WorkItemCollection GetUserUnReadWorkItemList(User user)
        {
            return GetUserWorkItemList(user, WorkItemStatus.UnReade);
        }
        public WorkItemCollection GetUserAllWorkItemList(User user)
        {
            // A join with no status filter, so each task is returned once for every link row that
            // ties it to this participant.
            string	sSQL = @"
					SELECT A.* 
						FROM Wf_WorkItems A,Wf_WorkItemParticipants B
							WHERE A.Id = B.WorkItemId and ParticipantId= ?
				";
            DbInfo	db = new DbInfo();
            DataTable dt;
            db.RunSelectCommand(sSQL, out dt
                , DbUtils.MakeGuidInParam("ParticipantId", user.ID));

            return new WorkItemCollection(dt);
        }
		private WorkItemCollection GetUserWorkItemList(User user, params WorkItemStatus[] status)
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			// Appends each status's integer value and a comma; two statuses give "x,y," with i
			// ending at 2, and the trailing comma is then cut.
			foreach(WorkItemStatus s in status)
			{
				sb.Append((int)s);
				sb.Append(',');
				i++;
			}

			if (i > 0)
			{
				sb.Remove(sb.Length - 1, 1);
			}

			// The status values are pasted into the SQL text; only the participant id is bound to
			// the placeholder.
			string	sSQL = @"
					SELECT A.* 
						FROM Wf_WorkItems A,Wf_WorkItemParticipants B
							WHERE A.Id = B.WorkItemId and ParticipantId= ?
									 and Status in ( " + sb.ToString() + " )";
			DbInfo	db = new DbInfo();
			DataTable dt;
			db.RunSelectCommand(sSQL, out dt
				, DbUtils.MakeGuidInParam("ParticipantId", user.ID));

			return new WorkItemCollection(dt);
		}
		/// <summary>
		/// 创建WorkItem的Bridge, 不暴露给用户
		/// </summary>
		internal WorkItem CreateWorkItem(Guid activityId, string subject, string content, DateTime expireTime)
		{
			//  创建的时候Created
			Guid workItemId;
			WorkflowExecuteRuleService svc = new WorkflowExecuteRuleService();
			// The service returns the new id, and the row is then read back so the caller gets a
			// WorkItem built from what was stored.
			workItemId = svc.CreateWorkItem(activityId, subject, content, 0, expireTime);

			return GetWorkItem(workItemId);
		}
		internal void SetStatus(WorkItem workItem, WorkItemStatus status)
		{
			WorkflowExecuteRuleService svc = new WorkflowExecuteRuleService();
			// Stores the enum's integer value, the same numbering the status IN lists filter on.
			svc.SetWorkItemStatus(workItem.Id, (int)status);
		}
		/// <summary>
		/// 获取一组WorkItem
		/// </summary>
		public WorkItemCollection GetWorkItemList(ActivityInstance activiyInst)
		{
			string	sSQL = "\r\n\t\t\t\t\tSELECT * \r\n\t\t\t\t\t\tFROM Wf_WorkItems \r\n\t\t\t\t\t\t\tWHERE ActivityInstId = ?\r\n\t\t\t\t";
			DbInfo	db = new DbInfo();

			DataTable dt;
			db.RunSelectCommand(sSQL, out dt
				, DbUtils.MakeGuidInParam("ActivityInstId", activiyInst.Id));

			return new WorkItemCollection(dt);
		}

		/// <summary>
		/// 分配任务给User
		/// </summary>
		public void AssignWorkItemToUser(WorkItem workItem, User user)
		{
			WorkflowExecuteRuleService svc = new WorkflowExecuteRuleService();
			svc.AssignWorkItemToUser(workItem.Id, user.ID);
		}

		public void AssignWorkItemToUser(WorkItem workItem, Kingdee.ERP.HRMS.BusinessFacade.UserSystem.UserCollection users)
		{
			// Copies the ids in collection order, so an empty collection passes an empty array.
			Guid[] userIds = new Guid[users.Count];
			for (int j = 0; j < users.Count; j++)
			{
				userIds[j] = users[j].ID;
			}
			
			WorkflowExecuteRuleService svc = new WorkflowExecuteRuleService();
			svc.AssignWorkItemToUser(workItem.Id, userIds);
		}
		/// <summary>
		/// 删除WorkItem
		/// </summary>
		public void DropWorkItem(Guid workItemId)
		{ 
			WorkflowExecuteRuleService svc = new WorkflowExecuteRuleService();
			svc.DropWorkItem(workItemId);
		}

		/// <summary>
		/// 删除WorkItem
		/// </summary>
		public void DropWorkItem(ActivityInstance activityInst)
		{
			// The list is loaded before any delete, and one service instance drops each task by
			// id; if no tasks are found, nothing is called.
			WorkItemCollection workItems = GetWorkItemList(activityInst);
			WorkflowExecuteRuleService svc = new WorkflowExecuteRuleService();
			foreach(WorkItem workItem in workItems)
			{
				svc.DropWorkItem(workItem.Id);
			}
		}
		#endregion
	}
}
