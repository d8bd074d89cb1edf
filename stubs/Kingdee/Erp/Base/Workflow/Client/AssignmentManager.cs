// Stand-in for Kingdee.Erp.Base.Workflow.Client.AssignmentManager of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;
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
	public partial class AssignmentManager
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

		public static void StartProcess(KDConnectionInfo connInfo, string processId, string v1, string bizObjName, string name, string v2, string v3, out string procInstId)
		{
			string assignmentId;
			Start(ConnectionString(connInfo), processId, v1, bizObjName, name, v2, v3, UserId(connInfo), out assignmentId);
			procInstId = v1;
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

		public static void StartProcess(KDConnectionInfo kDConnectionInfo, string processId, string v, string bizObjName, string processTitle1, string url, string titleString, out string procInstId, out string assignmentId, out ArrayList nextActivityInfo)
		{
			nextActivityInfo = Start(ConnectionString(kDConnectionInfo), processId, v, bizObjName, processTitle1, url, titleString, UserId(kDConnectionInfo), out assignmentId);
			procInstId = v;
		}

		public static void StartProcess(KDConnectionInfo kDConnectionInfo, string processId, string v, string bizObjName, string processTitle1, string url, string titleString, out string procInstId, out string assignmentId, out Hashtable htNextActivityInfo)
		{
			ArrayList activities = Start(ConnectionString(kDConnectionInfo), processId, v, bizObjName, processTitle1, url, titleString, UserId(kDConnectionInfo), out assignmentId);
			htNextActivityInfo = new Hashtable();
			foreach (Model.Activity activity in activities)
				htNextActivityInfo[activity.Id] = activity.Name;
			procInstId = v;
		}

		private static ArrayList Start(string connstr, string processId, string bizObjId, string bizObjName, string title, string url, string message, string userId, out string assignmentId)
		{
			if (string.IsNullOrEmpty(userId))
				throw new InvalidOperationException("No user starts the process: the connection info names no UserID.");
			Model.Process process = DefinitionManager.GetProcessDefinition("Global", processId);
			if (process == null)
				throw new ArgumentException("There is no process definition " + processId + ".");
			DataTable dt;
			DbUtils.RunSelectCommand("SELECT FEmpID FROM HRMS_Users WHERE ID = ?", connstr, out dt, DbUtils.MakeNVarCharInParam("ID", userId, 36));
			string initiator = dt.Rows.Count == 0 ? null : dt.Rows[0][0].ToString();

			ArrayList activities;
			WfBusinessManager.GetFirstToolActivity(process.StartActivity, out activities);
			List<string[]> assignments = new List<string[]>();
			foreach (Model.Activity activity in activities)
			{
				List<string> done = new List<string>();
				for (int i = 0; i < activity.Performers.Count; i++)
				{
					List<KeyValuePair<string, string>> employees = Performers.Resolve(connstr, activity.Performers[i], initiator);
					foreach (KeyValuePair<string, string> employee in employees ?? new List<KeyValuePair<string, string>>())
					{
						if (!done.Contains(employee.Key))
						{
							done.Add(employee.Key);
							assignments.Add(new[] { Guid.NewGuid().ToString(), activity.Id, activity.Name, employee.Key, employee.Value });
						}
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
			{
				DbUtils.RunCommand("INSERT INTO t_wf_runassignment (FID, FCreationDateTime, FProcessInstID, FActivityID, FActivityName, FResourceID, FResourceName, FStatus) VALUES (?, ?, ?, ?, ?, ?, ?, 0)", connstr,
					DbUtils.MakeNVarCharInParam("FID", a[0], 36),
					DbUtils.MakeDateTimeInParam("FCreationDateTime", now),
					DbUtils.MakeNVarCharInParam("FProcessInstID", bizObjId, 255),
					DbUtils.MakeNVarCharInParam("FActivityID", a[1], 255),
					DbUtils.MakeNVarCharInParam("FActivityName", a[2], 255),
					DbUtils.MakeNVarCharInParam("FResourceID", a[3], 255),
					DbUtils.MakeNVarCharInParam("FResourceName", a[4], 255));
			}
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
	}
}
