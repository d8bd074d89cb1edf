// Stand-in for Kingdee.Erp.Base.Workflow.Client.AssignmentManager of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;
using Kingdee.Erp.Base.Workflow.Common;
using Kingdee.Erp.Base.Workflow.Enactment;

namespace Kingdee.Erp.Base.Workflow.Client
{
	/// <summary>
	/// Starts processes. The instance's id is the business object's id: a start writes the running
	/// object (t_wf_runobject, FKey = that id, state open.running) and one new assignment
	/// (t_wf_runassignment, FStatus 0) for each employee a performer of the first tool activities
	/// names. The initiator is the user the connection names (KDConnectionInfo.UserID, an
	/// HRMS_Users id) or the userId given; the outs give the instance id, the first assignment and
	/// the activities started (as a list, or as a table of their names by id).
	/// </summary>
	public class AssignmentManager
	{
		public static void StartProcess(string processId, string businessObjId, string resourceId, string userId, string resourceName, string resoucePosId, out string processInstId, out ArrayList activitInstanceInforList)
		{
			StartProcess(null, processId, businessObjId, resourceId, userId, resourceName, resoucePosId, out processInstId, out activitInstanceInforList);
		}

		/// <summary>resourceId is kept as the instance's Wf_ProcessInstances.AppResourceId.</summary>
		public static void StartProcess(KDConnectionInfo connectionInfo, string processId, string businessObjId, string resourceId, string userId, string resourceName, string resoucePosId, out string processInstId, out ArrayList activitInstanceInforList)
		{
			string connstr = ConnectionString(connectionInfo);
			string assignmentId;
			activitInstanceInforList = Start(connstr, processId, businessObjId, null, null, null, null, userId, out assignmentId);
			processInstId = businessObjId;
			DbUtils.RunCommand("UPDATE Wf_ProcessInstances SET AppResourceId = ? WHERE Id = ?", connstr,
				DbUtils.MakeNVarCharInParam("AppResourceId", resourceId, 36), DbUtils.MakeNVarCharInParam("Id", businessObjId, 36));
		}

		public static void StartProcess(KDConnectionInfo connInfo, string processId, string bizObjId, string bizObjName, string name, string url, string message, out string procInstId)
		{
			string assignmentId;
			Start(ConnectionString(connInfo), processId, bizObjId, bizObjName, name, url, message, UserId(connInfo), out assignmentId);
			procInstId = bizObjId;
		}

		public static void StartProcess(KDConnectionInfo connInfo, string processId, object bizObj, string title, string url, string msg, out string procInstId)
		{
			string assignmentId;
			ArrayList nextActivityInfo;
			StartProcess(connInfo, processId, bizObj, title, url, msg, out procInstId, out assignmentId, out nextActivityInfo);
		}

		public static void StartProcess(KDConnectionInfo connInfo, string processId, object bizObj, string title, string url, string msg, out string procInstId, out string assignmentId, out ArrayList nextActivityInfo)
		{
			StartProcess(connInfo, processId, BizObjId(bizObj), BizObjName(bizObj), title, url, msg, out procInstId, out assignmentId, out nextActivityInfo);
		}

		public static void StartProcess(KDConnectionInfo connInfo, string processId, object bizObj, string title, string url, string msg, out string procInstId, out string assignmentId, out Hashtable htNextActivityInfo)
		{
			StartProcess(connInfo, processId, BizObjId(bizObj), BizObjName(bizObj), title, url, msg, out procInstId, out assignmentId, out htNextActivityInfo);
		}

		public static void StartProcess(KDConnectionInfo connInfo, string processId, string bizObjId, string bizObjName, string title, string url, string titleString, out string procInstId, out string assignmentId, out ArrayList nextActivityInfo)
		{
			nextActivityInfo = Start(ConnectionString(connInfo), processId, bizObjId, bizObjName, title, url, titleString, UserId(connInfo), out assignmentId);
			procInstId = bizObjId;
		}

		public static void StartProcess(KDConnectionInfo connInfo, string processId, string bizObjId, string bizObjName, string title, string url, string titleString, out string procInstId, out string assignmentId, out Hashtable htNextActivityInfo)
		{
			ArrayList activities = Start(ConnectionString(connInfo), processId, bizObjId, bizObjName, title, url, titleString, UserId(connInfo), out assignmentId);
			htNextActivityInfo = new Hashtable();
			foreach (Model.Activity activity in activities)
				htNextActivityInfo[activity.Id] = activity.Name;
			procInstId = bizObjId;
		}

		private static ArrayList Start(string connstr, string processId, string bizObjId, string bizObjName, string title, string url, string message, string userId, out string assignmentId)
		{
			if (string.IsNullOrEmpty(userId))
				throw new InvalidOperationException("No user starts the process: the connection info names no UserID.");
			Model.Process process = DefinitionManager.GetProcessDefinition("Global", processId);
			if (process == null)
				throw new ArgumentException("There is no process definition " + processId + ".");
			string initiator = EmployeeOfUser(connstr, userId);

			ArrayList activities;
			WfBusinessManager.GetFirstToolActivity(process.StartActivity, out activities);
			List<string[]> assignments = new List<string[]>();
			foreach (Model.Activity activity in activities)
			{
				List<string> done = new List<string>();
				foreach (KeyValuePair<string, string> employee in Performers.ResolveAll(connstr, activity, initiator))
				{
					if (!done.Contains(employee.Key))
					{
						done.Add(employee.Key);
						assignments.Add(new[] { Guid.NewGuid().ToString(), activity.Id, activity.Name, employee.Key, employee.Value });
					}
				}
				if (done.Count == 0)
					throw new InvalidOperationException("The activity 【" + activity.Name + "】 has no participant: the process cannot start.");
			}

			DateTime now = DateTime.Now;
			DbUtils.RunCommand("INSERT INTO t_wf_runobject (FKey, FState, FProcessID, FBizObjName, FTitle, FUrl, FMessage, FInitiatorID, FCreationDateTime) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)", connstr,
				DbUtils.MakeNVarCharInParam("FKey", bizObjId, 255),
				DbUtils.MakeNVarCharInParam("FState", "open.running", 100),
				DbUtils.MakeNVarCharInParam("FProcessID", processId, 255),
				DbUtils.MakeNVarCharInParam("FBizObjName", bizObjName, 255),
				DbUtils.MakeNVarCharInParam("FTitle", title, 255),
				DbUtils.MakeNVarCharInParam("FUrl", url, 1000),
				DbUtils.MakeNVarCharInParam("FMessage", message, 1000),
				DbUtils.MakeNVarCharInParam("FInitiatorID", userId, 36),
				DbUtils.MakeDateTimeInParam("FCreationDateTime", now));
			foreach (string[] a in assignments)
				InsertAssignment(connstr, a[0], now, bizObjId, a[1], a[2], a[3], a[4]);
			assignmentId = assignments.Count == 0 ? null : assignments[0][0];
			return activities;
		}

		private static string ConnectionString(KDConnectionInfo connInfo)
		{
			return connInfo == null || string.IsNullOrEmpty(connInfo.ConnectionString) ? DbUtils.ConnectionString : connInfo.ConnectionString;
		}

		private static string UserId(KDConnectionInfo connInfo)
		{
			return connInfo == null ? null : connInfo.UserID;
		}

		/// <summary>A business object is its id (a string or Guid), or an object with an ID property.</summary>
		private static string BizObjId(object bizObj)
		{
			if (bizObj is string || bizObj is Guid)
				return bizObj.ToString();
			PropertyInfo id = bizObj.GetType().GetProperty("ID") ?? bizObj.GetType().GetProperty("Id");
			return Convert.ToString(id.GetValue(bizObj, null));
		}

		/// <summary>The object's ObjectName when it has one, else its type's name.</summary>
		private static string BizObjName(object bizObj)
		{
			PropertyInfo name = bizObj.GetType().GetProperty("ObjectName");
			return name != null ? Convert.ToString(name.GetValue(bizObj, null)) : bizObj.GetType().Name;
		}

		/// <summary>FStatus of an assignment that has been submitted (0, 1 and 2 are open).</summary>
		public const int Completed = 3;

		/// <summary>
		/// Submits an open assignment (t_wf_runassignment.FID). It is submitted by the employee of the
		/// connection's user, or, while WorkflowRuntime.WfProxy names this assignment, by the agent for
		/// the principal; it must be that employee's, else nothing happens and the result is false.
		/// Once no assignment of the same activity is open (isAllFollowed), the process moves on: back to
		/// the activities of backActivityIds when given, else to the next tool activities (only those of
		/// nextActivityIds when given), each assigned to the employees of empIds when given, else to its
		/// performers; no next activity completes the running object (closed.completed). The ids are
		/// comma separated; activities gives the activities started, noHandlerActivities the names of
		/// those nobody could be assigned to.
		/// </summary>
		public static bool SubmitAssignment(KDConnectionInfo connInfo, string assignmentId, string backActivityIds, string nextActivityIds, string empIds,
			out ArrayList activities, out bool isAllFollowed, out string noHandlerActivities)
		{
			activities = new ArrayList();
			isAllFollowed = false;
			noHandlerActivities = "";
			string connstr = ConnectionString(connInfo);
			DataTable dt;
			DbUtils.RunSelectCommand(@"SELECT a.FProcessInstID, a.FActivityID, a.FResourceID, o.FProcessID, u.FEmpID
				FROM t_wf_runassignment a INNER JOIN t_wf_runobject o ON o.FKey = a.FProcessInstID
				LEFT JOIN HRMS_Users u ON u.ID = o.FInitiatorID
				WHERE a.FID = ? AND a.FStatus IN (0, 1, 2)", connstr, out dt, DbUtils.MakeNVarCharInParam("FID", assignmentId, 36));
			if (dt.Rows.Count == 0)
				return false;
			DataRow row = dt.Rows[0];
			string instanceId = row["FProcessInstID"].ToString(), activityId = row["FActivityID"].ToString();
			if (!string.Equals(Submitter(connstr, connInfo, assignmentId), row["FResourceID"].ToString(), StringComparison.OrdinalIgnoreCase))
				return false;

			DbUtils.RunCommand("UPDATE t_wf_runassignment SET FStatus = ? WHERE FID = ?", connstr,
				DbUtils.MakeInt32InParam("FStatus", Completed), DbUtils.MakeNVarCharInParam("FID", assignmentId, 36));
			DbUtils.RunSelectCommand("SELECT FID FROM t_wf_runassignment WHERE FProcessInstID = ? AND FActivityID = ? AND FStatus IN (0, 1, 2)", connstr, out dt,
				DbUtils.MakeNVarCharInParam("FProcessInstID", instanceId, 255), DbUtils.MakeNVarCharInParam("FActivityID", activityId, 255));
			isAllFollowed = dt.Rows.Count == 0;
			if (!isAllFollowed)
				return true;

			Model.Process process = DefinitionManager.GetProcessDefinition("Global", row["FProcessID"].ToString());
			Model.Activity current = process.Activities.Find(a => a.Id == activityId);
			List<string> back = Ids(backActivityIds), chosen = Ids(nextActivityIds), employees = Ids(empIds);
			if (back.Count > 0)
			{
				activities.AddRange(process.Activities.FindAll(a => back.Contains(a.Id)));
			}
			else
			{
				ArrayList next;
				WfBusinessManager.GetFirstToolActivity(current, out next);
				foreach (Model.Activity activity in next)
					if (chosen.Count == 0 || chosen.Contains(activity.Id))
						activities.Add(activity);
			}
			if (activities.Count == 0)
			{
				DbUtils.RunCommand("UPDATE t_wf_runobject SET FState = 'closed.completed' WHERE FKey = ?", connstr, DbUtils.MakeNVarCharInParam("FKey", instanceId, 255));
				return true;
			}

			DateTime now = DateTime.Now;
			string initiator = row["FEmpID"] is DBNull ? null : row["FEmpID"].ToString();
			foreach (Model.Activity activity in activities)
			{
				List<KeyValuePair<string, string>> assignees = new List<KeyValuePair<string, string>>();
				if (employees.Count > 0)
				{
					foreach (string employee in employees)
						assignees.AddRange(Performers.Employee(connstr, employee));
				}
				else
				{
					assignees = Performers.ResolveAll(connstr, activity, initiator);
				}
				List<string> done = new List<string>();
				foreach (KeyValuePair<string, string> employee in assignees)
				{
					if (done.Contains(employee.Key))
						continue;
					done.Add(employee.Key);
					InsertAssignment(connstr, Guid.NewGuid().ToString(), now, instanceId, activity.Id, activity.Name, employee.Key, employee.Value);
				}
				if (done.Count == 0)
					noHandlerActivities += (noHandlerActivities.Length == 0 ? "" : ",") + activity.Name;
			}
			return true;
		}

		/// <summary>The employee who submits: the principal of the proxy set for this assignment, else the connection's user's.</summary>
		private static string Submitter(string connstr, KDConnectionInfo connInfo, string assignmentId)
		{
			WfProxyInfo proxy = WorkflowRuntime.WfProxy as WfProxyInfo;
			if (proxy != null && proxy.AssignmentID == assignmentId)
				return proxy.PrincipalID;
			return EmployeeOfUser(connstr, UserId(connInfo));
		}

		/// <summary>The employee (HRMS_Users.FEmpID) of the user; null when no user has that id.</summary>
		private static string EmployeeOfUser(string connstr, string userId)
		{
			List<KeyValuePair<string, string>> user = Performers.Employees(connstr, "SELECT FEmpID, Name FROM HRMS_Users WHERE ID = ?", userId);
			return user.Count == 0 ? null : user[0].Key;
		}

		/// <summary>An open assignment (FStatus 0) of the activity to the employee.</summary>
		private static void InsertAssignment(string connstr, string id, DateTime now, string instanceId, string activityId, string activityName, string employeeId, string employeeName)
		{
			DbUtils.RunCommand("INSERT INTO t_wf_runassignment (FID, FCreationDateTime, FProcessInstID, FActivityID, FActivityName, FResourceID, FResourceName, FStatus) VALUES (?, ?, ?, ?, ?, ?, ?, 0)", connstr,
				DbUtils.MakeNVarCharInParam("FID", id, 36),
				DbUtils.MakeDateTimeInParam("FCreationDateTime", now),
				DbUtils.MakeNVarCharInParam("FProcessInstID", instanceId, 255),
				DbUtils.MakeNVarCharInParam("FActivityID", activityId, 255),
				DbUtils.MakeNVarCharInParam("FActivityName", activityName, 255),
				DbUtils.MakeNVarCharInParam("FResourceID", employeeId, 255),
				DbUtils.MakeNVarCharInParam("FResourceName", employeeName, 255));
		}

		private static List<string> Ids(string ids)
		{
			List<string> list = new List<string>();
			if (ids != null)
				foreach (string id in ids.Split(','))
					if (id.Trim().Length > 0)
						list.Add(id.Trim());
			return list;
		}
	}
}
