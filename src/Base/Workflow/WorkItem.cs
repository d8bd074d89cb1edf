/*
 * Holds one workflow work item loaded from a DataRow and routes its status changes and participant
 * assignments to WorkItemFactory and WorkflowExecuteRuleService. Each action first appends a
 * localized note to the owning activity instance's data; that instance is fetched lazily by
 * ActivityInstanceId and cached. Assigning a collection removes duplicate users before handing
 * them over, and reassigning clears the current participants before assigning the new set.
 */
using System;
using System.Collections;
using Kingdee.BOS.SystemFramework;
using Kingdee.BOS.Log;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem ;
using System.Data;
using Kingdee.K3.HR.Common;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.Erp.Base.Workflow;



namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    ///工作项
    /// </summary>
    public class WorkItem : IEntry
    {
        public Guid Id;

        public Guid ActivityInstanceId;
        private ActivityInstance activityInstance;
        public DateTime CreationTime;
        public DateTime ExpiringTime;

        public string Subject;

        public string Content;

        public WorkItemStatus Status;


        /// <summary>
        /// 活动
        /// </summary>
        public ActivityInstance ActivityInstance
        {
            get
            {
                if (activityInstance == null)
                {
                    // Loaded on first access and then cached, so changing ActivityInstanceId
                    // afterwards does not change the instance returned.
                    activityInstance = ActivityInstanceFactory.Instance.GetActivityInstance(ActivityInstanceId);
                }

                return activityInstance;
            }
        }



        public WorkItem()
        { 
           
        }

        public WorkItem (DataRow dataRow) {
			LoadData (dataRow);
		}

		public void  LoadData (DataRow dataRow) {

            DbUtils.GetValue(dataRow, "Id", out Id);
			// The ActivityInstId column fills ActivityInstanceId, and CopyTo writes back under the
			// same column names.
			DbUtils.GetValue (dataRow, "ActivityInstId", out ActivityInstanceId);
			DbUtils.GetValue (dataRow, "Subject", out Subject);
			DbUtils.GetValue (dataRow, "Content", out Content);
			DbUtils.GetValue (dataRow, "CreationTime", out CreationTime);
			DbUtils.GetValue (dataRow, "ExpiringTime", out ExpiringTime);
			// The value from DbUtils.GetValue is cast straight to WorkItemStatus, with no check
			// that it names a defined member.
			Status = (WorkItemStatus) DbUtils.GetValue(dataRow["Status"]);

		}

        public byte[] Data
        {
            get
            {
                throw new Exception("To be supplied.");
            }
        }

        /// <summary>
        /// 完成
        /// </summary>
        public void Complete()
        {
            // The note is added before the status change, so it is recorded even if SetStatus then
            // fails.
            this.ActivityInstance.AddInstanceData(HRResource.GetResource("将任务设置为完成状态", "009004025546"));
            WorkItemFactory.Instance.SetStatus( this, WorkItemStatus.Acted);
        }


        public void SetRead()
        {
            this.ActivityInstance.AddInstanceData(HRResource.GetResource( "将任务设置为已读状态","009004025547"));
            WorkItemFactory.Instance.SetStatus( this, WorkItemStatus.Read);
        }

        /// <summary>
        /// 分配
        /// </summary>
        /// <param name="user">用户</param>
        public void Assign(User user)
        {
            // Users with an Owner are shown as Account(EmployeeName), for example acc1(Emp A); all
            // others are shown by account alone.
            string account = (user.Owner == null) ? user.Account : string.Format("{0}({1})", user.Account, user.EmployeeName);
            this.ActivityInstance.AddInstanceData(HRResource.GetResource("为任务添加处理者 ", "009004025548") + account);
            WorkItemFactory.Instance.AssignWorkItemToUser(this, user);
        }

        public UserCollection Participants
        {
            get{
                return WorkItemFactory.Instance.GetWorkItemParticipants(this);
            }
        }

        /// <summary>
        /// 分配
        /// </summary>
        /// <param name="users">用户</param>
        public void Assign(UserCollection users)
        {
            int count = users.Count;
            object nullObject = new object();
            // Using the users as Hashtable keys drops duplicates according to User's Equals and
            // GetHashCode. For example, [A, B, A] yields two entries, each logged once. Keys come
            // back in hashtable order, not input order.
            Hashtable activeUsers = new Hashtable(count);
            for (int i = 0; i < count; i++)
            {
                activeUsers[users[i]] = nullObject;
            }

            System.Collections.ICollection userCollection = activeUsers.Keys;
            UserCollection uniqueUsers = new UserCollection();
            foreach (User u in userCollection)
            {
                string acc = (u.Owner == null) ? u.Account : string.Format("{0}({1})", u.Account, u.EmployeeName);
                this.ActivityInstance.AddInstanceData(HRResource.GetResource("为任务添加处理者 ", "009004025548") + acc);
                uniqueUsers.Add(u);
            }

            // Only the deduplicated collection is passed, so the factory never receives the same
            // user twice from one call.
            WorkItemFactory.Instance.AssignWorkItemToUser(this, uniqueUsers);
        }

        public void Reassign(UserCollection targetUsers)
        {
            // Clearing first makes the target set replace the old participants instead of being
            // added to them.
            ClearParticipant();
            Assign(targetUsers);
        }

        public void ClearParticipant()
        {
            new WorkflowExecuteRuleService().ClearWorkItemParticipants(this.Id);
        }

        /// <summary>
        /// Hands sourceUser's part of the work item to targetUser; the other participants stay.
        /// </summary>
        public void Reassign(User sourceUser, User targetUser)
        {
            UserCollection users = new UserCollection();
            // Participants is read before Reassign clears them. If targetUser is already a
            // participant, it appears twice in the list, and Assign's deduplication keeps one.
            foreach (User u in Participants)
            {
                if (!u.Equals(sourceUser))
                    users.Add(u);
            }
            users.Add(targetUser);
            Reassign(users);
        }

        #region IEntry 成员
        /// <summary>
        /// Exposes Id as IEntry.ID, reachable only through an IEntry reference.
        /// </summary>
        Guid Kingdee.ERP.HRMS.Common.IEntry.ID
        {
            get { return this.Id; }
        }
        #endregion

        public void CopyTo(DataRow dataRow)
        {
            dataRow["Id"] = Id;
            dataRow["ActivityInstId"] = ActivityInstanceId;
            dataRow["Subject"] = Subject;
            dataRow["Content"] = Content;
            dataRow["Data"] = Data;
            dataRow["Status"] = Status;
            dataRow["CreationTime"] = CreationTime;
            dataRow["ExpiringTime"] = ExpiringTime;
        }
    }
}
