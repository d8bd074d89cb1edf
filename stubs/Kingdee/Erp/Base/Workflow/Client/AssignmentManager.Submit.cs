// Part of the stand-in for Kingdee.Erp.Base.Workflow.Client.AssignmentManager of the XPDL workflow engine, which is not part of this repository: submitting an assignment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;
using Kingdee.Erp.Base.Workflow.Common;
using Kingdee.Erp.Base.Workflow.Enactment;

namespace Kingdee.Erp.Base.Workflow.Client
{
	public partial class AssignmentManager
	{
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
						assignees.AddRange(Employees(connstr, "SELECT EM_ID, Name FROM HM_Employees WHERE EM_ID = ?", employee));
				}
				else
				{
					for (int i = 0; i < activity.Performers.Count; i++)
					{
						List<KeyValuePair<string, string>> resolved = Performers.Resolve(connstr, activity.Performers[i], initiator);
						if (resolved != null)
							assignees.AddRange(resolved);
					}
				}
				List<string> done = new List<string>();
				foreach (KeyValuePair<string, string> employee in assignees)
				{
					if (done.Contains(employee.Key))
						continue;
					done.Add(employee.Key);
					DbUtils.RunCommand("INSERT INTO t_wf_runassignment (FID, FCreationDateTime, FProcessInstID, FActivityID, FActivityName, FResourceID, FResourceName, FStatus) VALUES (?, ?, ?, ?, ?, ?, ?, 0)", connstr,
						DbUtils.MakeNVarCharInParam("FID", Guid.NewGuid().ToString(), 36),
						DbUtils.MakeDateTimeInParam("FCreationDateTime", now),
						DbUtils.MakeNVarCharInParam("FProcessInstID", instanceId, 255),
						DbUtils.MakeNVarCharInParam("FActivityID", activity.Id, 255),
						DbUtils.MakeNVarCharInParam("FActivityName", activity.Name, 255),
						DbUtils.MakeNVarCharInParam("FResourceID", employee.Key, 255),
						DbUtils.MakeNVarCharInParam("FResourceName", employee.Value, 255));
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
			List<KeyValuePair<string, string>> user = Employees(connstr, "SELECT FEmpID, Name FROM HRMS_Users WHERE ID = ?", UserId(connInfo));
			return user.Count == 0 ? null : user[0].Key;
		}

		/// <summary>The rows (id, name) of a query by one id.</summary>
		private static List<KeyValuePair<string, string>> Employees(string connstr, string sql, string id)
		{
			DataTable dt;
			DbUtils.RunSelectCommand(sql, connstr, out dt, DbUtils.MakeNVarCharInParam("id", id, 36));
			List<KeyValuePair<string, string>> rows = new List<KeyValuePair<string, string>>();
			foreach (DataRow row in dt.Rows)
				rows.Add(new KeyValuePair<string, string>(row[0].ToString(), row[1].ToString()));
			return rows;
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
