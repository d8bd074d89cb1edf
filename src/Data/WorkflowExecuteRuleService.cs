/*
 * Writes the run-time rows of the workflow engine through DbUtils. Each Create inserts one row
 * under a fresh Guid stamped with the local clock and returns that id. Each Set updates one or two
 * columns of one row by id, and each Drop deletes rows. The drops that remove a parent first
 * delete the child rows that their subqueries still find through the parent tables, and they wrap
 * those statements in RunInTransaction. The string overloads turn a comma-separated id list into
 * Guids with SplitIds and run the single-id drop for each one inside another RunInTransaction.
 */
using System;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// The writes of the in-house engine at run time: process instances, their variable values,
	/// activity instances with their actors, transition instances and work items with their
	/// participants (the Wf_* run-time tables). The factories of src/Base/Workflow read the rows back.
	/// A create returns the new row's id; a drop also removes the rows that belong to the dropped
	/// one, in one transaction. Id lists are comma-separated Guids; empty entries are skipped.
	/// </summary>
	public class WorkflowExecuteRuleService
	{
		#region Process instances

		/// <summary>
		/// Takes the same inputs as the overload below but makes up the id itself.
		/// </summary>
		public Guid CreateProcessInstance(Guid processId, string instanceData, int state)
		{
			// The id is made before the insert, so it can be returned without reading the row
			// back.
			Guid id = Guid.NewGuid();
			CreateProcessInstance(id, processId, instanceData, state);
			return id;
		}

		/// <summary>
		/// Creates the instance under an id the caller chose. Its form data starts empty, not NULL:
		/// ProcessInstanceFactory.GetProcessInstanceFormData casts the stored value to string.
		/// </summary>
		public void CreateProcessInstance(Guid id, Guid processId, string instanceData, int state)
		{
			// CreationTime is DateTime.Now, the local time of the process running this code rather
			// than UTC. Every Create in this class stamps its row the same way.
			DbUtils.RunCommand("INSERT INTO Wf_ProcessInstances (Id, DefinitionId, InstanceData, FormData, State, CreationTime) VALUES (?, ?, ?, '', ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("DefinitionId", processId),
				DbUtils.MakeLongVarWCharInParam("InstanceData", instanceData),
				DbUtils.MakeInt32InParam("State", state),
				DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now));
		}

		/// <summary>
		/// The state is stored as given, with no range check here. If the id matches no row, the
		/// UPDATE changes nothing.
		/// </summary>
		public void SetProcessInstanceState(Guid id, int state)
		{
			DbUtils.RunCommand("UPDATE Wf_ProcessInstances SET State = ? WHERE Id = ?",
				DbUtils.MakeInt32InParam("State", state), DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>The operation log (XML).</summary>
		public void SetProcessInstanceData(Guid id, string instanceData)
		{
			// Replaces the whole log rather than appending to it, so the caller passes the
			// complete XML each time.
			DbUtils.RunCommand("UPDATE Wf_ProcessInstances SET InstanceData = ? WHERE Id = ?",
				DbUtils.MakeLongVarWCharInParam("InstanceData", instanceData), DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>
		/// Overwrites the empty string that CreateProcessInstance wrote.
		/// </summary>
		public void SetProcessInstanceFormData(Guid id, string formData)
		{
			DbUtils.RunCommand("UPDATE Wf_ProcessInstances SET FormData = ? WHERE Id = ?",
				DbUtils.MakeLongVarWCharInParam("FormData", formData), DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>Records the employee who started the instance (InitiatorEmId).</summary>
		public void SetProcessInstanceInitiator(Guid processInstanceId, Guid employeeId)
		{
			// The INSERT in CreateProcessInstance does not list InitiatorEmId, so the column keeps
			// its default until this runs.
			DbUtils.RunCommand("UPDATE Wf_ProcessInstances SET InitiatorEmId = ? WHERE Id = ?",
				DbUtils.MakeGuidInParam("InitiatorEmId", employeeId), DbUtils.MakeGuidInParam("Id", processInstanceId));
		}

		/// <summary>Drops the instance with its variable values, activity and transition instances.</summary>
		public void DropProcessInstance(Guid id)
		{
			// Order matters here. The first four deletes find their rows by joining through
			// Wf_ActivityInstances, so that table must still hold this instance's rows while they
			// run. The activity instances go only after them, and the process instance row goes
			// last.
			new RunInTransaction().Run(delegate()
			{
				// Participants are reached through two steps, work item to activity instance to
				// process instance, so this delete must come before either of those rows is
				// removed.
				DbUtils.RunCommand("DELETE FROM Wf_WorkItemParticipants WHERE WorkItemId IN (SELECT w.Id FROM Wf_WorkItems w INNER JOIN Wf_ActivityInstances a ON a.Id = w.ActivityInstId WHERE a.ProcessInstId = ?)",
					DbUtils.MakeGuidInParam("ProcessInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_WorkItems WHERE ActivityInstId IN (SELECT Id FROM Wf_ActivityInstances WHERE ProcessInstId = ?)",
					DbUtils.MakeGuidInParam("ProcessInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_ActivityInstanceActors WHERE ActivityInstId IN (SELECT Id FROM Wf_ActivityInstances WHERE ProcessInstId = ?)",
					DbUtils.MakeGuidInParam("ProcessInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_ActivityVaraintInstances WHERE ActivityInstId IN (SELECT Id FROM Wf_ActivityInstances WHERE ProcessInstId = ?)",
					DbUtils.MakeGuidInParam("ProcessInstId", id));
				// Transition instances carry ProcessInstId themselves, so they need no join and
				// could run at any point before the end.
				DbUtils.RunCommand("DELETE FROM Wf_TransitionInstances WHERE ProcessInstId = ?", DbUtils.MakeGuidInParam("ProcessInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_ActivityInstances WHERE ProcessInstId = ?", DbUtils.MakeGuidInParam("ProcessInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_ProcesseVariantInstances WHERE ProcessInstId = ?", DbUtils.MakeGuidInParam("ProcessInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_ProcessInstances WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
			});
		}

		/// <summary>
		/// For example, "id1,,id2," drops two instances, because SplitIds skips the blank entries.
		/// </summary>
		public void DropProcessInstance(string ids)
		{
			new RunInTransaction().Run(delegate()
			{
				// Each id is parsed only when the loop reaches it. A malformed entry therefore
				// throws from new Guid after the ids before it have already been dropped.
				foreach (Guid id in SplitIds(ids))
					DropProcessInstance(id);
			});
		}

		/// <summary>Drops every instance of a process definition.</summary>
		public void DropProcesssAllInstance(Guid processId)
		{
			// The ids are read before the transaction starts. The drops then run inside it, one
			// DropProcessInstance per row. A definition with no instances drops nothing.
			System.Data.DataTable table;
			DbUtils.RunSelectCommand("SELECT Id FROM Wf_ProcessInstances WHERE DefinitionId = ?", out table,
				DbUtils.MakeGuidInParam("DefinitionId", processId));
			new RunInTransaction().Run(delegate()
			{
				foreach (System.Data.DataRow row in table.Rows)
					DropProcessInstance(DbUtils.GetGuidValue(row["Id"]));
			});
		}

		#endregion

		#region Variable instances

		/// <summary>
		/// Stores the value as text exactly as given. No check is made that the variable belongs to
		/// the process of that instance.
		/// </summary>
		public Guid CreateProcessVariantInstance(Guid processInstanceId, Guid variantId, string value)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_ProcesseVariantInstances (Id, DefinitionId, ProcessInstId, InstanceValue, CreationTime) VALUES (?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("DefinitionId", variantId),
				DbUtils.MakeGuidInParam("ProcessInstId", processInstanceId),
				DbUtils.MakeLongVarWCharInParam("InstanceValue", value),
				DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now));
			return id;
		}

		public void SetProcessVariantInstanceValue(Guid id, string value)
		{
			DbUtils.RunCommand("UPDATE Wf_ProcesseVariantInstances SET InstanceValue = ? WHERE Id = ?",
				DbUtils.MakeLongVarWCharInParam("InstanceValue", value), DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>
		/// Deletes only this one value row and leaves the process instance untouched.
		/// </summary>
		public void DropProcessVariantInstance(Guid id)
		{
			DbUtils.RunCommand("DELETE FROM Wf_ProcesseVariantInstances WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>
		/// Has the same shape as CreateProcessVariantInstance, but the row is keyed to an activity
		/// instance.
		/// </summary>
		public Guid CreateActivityVariantInstance(Guid activityInstanceId, Guid variantId, string value)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_ActivityVaraintInstances (Id, DefinitionId, ActivityInstId, InstanceValue, CreationTime) VALUES (?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("DefinitionId", variantId),
				DbUtils.MakeGuidInParam("ActivityInstId", activityInstanceId),
				DbUtils.MakeLongVarWCharInParam("InstanceValue", value),
				DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now));
			return id;
		}

		public void DropActivityVariantInstance(Guid id)
		{
			DbUtils.RunCommand("DELETE FROM Wf_ActivityVaraintInstances WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
		}

		#endregion

		#region Activity instances

		/// <summary>
		/// Unlike CreateProcessInstance, this leaves FormData, OperationType and OperationTime out
		/// of the column list, so they keep their column defaults until the Set methods below run.
		/// </summary>
		public Guid CreateActivityInstance(Guid activityId, Guid processInstanceId, string instanceData, int state)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_ActivityInstances (Id, DefinitionId, ProcessInstId, InstanceData, State, CreationTime) VALUES (?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("DefinitionId", activityId),
				DbUtils.MakeGuidInParam("ProcessInstId", processInstanceId),
				DbUtils.MakeLongVarWCharInParam("InstanceData", instanceData),
				DbUtils.MakeInt32InParam("State", state),
				DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now));
			return id;
		}

		/// <summary>
		/// Like SetProcessInstanceState, this stores the state without checking it.
		/// </summary>
		public void SetActivityInstanceState(Guid id, int state)
		{
			DbUtils.RunCommand("UPDATE Wf_ActivityInstances SET State = ? WHERE Id = ?",
				DbUtils.MakeInt32InParam("State", state), DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>The operation log (XML).</summary>
		public void SetActivityInstanceData(Guid id, string instanceData)
		{
			DbUtils.RunCommand("UPDATE Wf_ActivityInstances SET InstanceData = ? WHERE Id = ?",
				DbUtils.MakeLongVarWCharInParam("InstanceData", instanceData), DbUtils.MakeGuidInParam("Id", id));
		}

		public void SetActivityInstanceFormData(Guid id, string formData)
		{
			DbUtils.RunCommand("UPDATE Wf_ActivityInstances SET FormData = ? WHERE Id = ?",
				DbUtils.MakeLongVarWCharInParam("FormData", formData), DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>What the actor did (1 agree, 2 reject, 3 terminate, 4 apply) and when.</summary>
		public void SetActivityInstanceOperationInfo(Guid id, int operationType, DateTime operationTime)
		{
			// The time comes from the caller rather than DateTime.Now, so the recorded operation
			// time can differ from when the row is written.
			DbUtils.RunCommand("UPDATE Wf_ActivityInstances SET OperationType = ?, OperationTime = ? WHERE Id = ?",
				DbUtils.MakeInt32InParam("OperationType", operationType),
				DbUtils.MakeDateTimeInParam("OperationTime", operationTime),
				DbUtils.MakeGuidInParam("Id", id));
		}

		public void AddActorToActivityInstance(Guid activityInstanceId, Guid userId)
		{
			// Nothing here checks for an existing pair, so adding the same actor twice inserts a
			// second row unless a key on the table rejects it.
			DbUtils.RunCommand("INSERT INTO Wf_ActivityInstanceActors (ActivityInstId, ActorId) VALUES (?, ?)",
				DbUtils.MakeGuidInParam("ActivityInstId", activityInstanceId), DbUtils.MakeGuidInParam("ActorId", userId));
		}

		/// <summary>Drops the activity instance with its work items, actors, variable values and the transition instances into or out of it.</summary>
		public void DropActivityInstance(Guid id)
		{
			// Participants are removed first because they are found through the work items deleted
			// next.
			new RunInTransaction().Run(delegate()
			{
				DbUtils.RunCommand("DELETE FROM Wf_WorkItemParticipants WHERE WorkItemId IN (SELECT Id FROM Wf_WorkItems WHERE ActivityInstId = ?)",
					DbUtils.MakeGuidInParam("ActivityInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_WorkItems WHERE ActivityInstId = ?", DbUtils.MakeGuidInParam("ActivityInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_ActivityInstanceActors WHERE ActivityInstId = ?", DbUtils.MakeGuidInParam("ActivityInstId", id));
				DbUtils.RunCommand("DELETE FROM Wf_ActivityVaraintInstances WHERE ActivityInstId = ?", DbUtils.MakeGuidInParam("ActivityInstId", id));
				// Both parameters get the same id, so transitions entering and leaving this
				// instance are removed, while the neighbouring activity instances stay.
				DbUtils.RunCommand("DELETE FROM Wf_TransitionInstances WHERE FromActivityInstId = ? OR ToActivityInstId = ?",
					DbUtils.MakeGuidInParam("FromActivityInstId", id), DbUtils.MakeGuidInParam("ToActivityInstId", id));
				// Goes last, after every row that points at it.
				DbUtils.RunCommand("DELETE FROM Wf_ActivityInstances WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
			});
		}

		public void DropActivityInstance(string ids)
		{
			new RunInTransaction().Run(delegate()
			{
				foreach (Guid id in SplitIds(ids))
					DropActivityInstance(id);
			});
		}

		#endregion

		#region Transition instances

		/// <summary>
		/// Nothing here checks that both activity instances belong to processInstanceId.
		/// </summary>
		public Guid CreateTransitionInstance(Guid transitionId, Guid processInstanceId, Guid fromActivityInstanceId, Guid toActivityInstanceId)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_TransitionInstances (Id, DefinitionId, ProcessInstId, FromActivityInstId, ToActivityInstId, CreationTime) VALUES (?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("DefinitionId", transitionId),
				DbUtils.MakeGuidInParam("ProcessInstId", processInstanceId),
				DbUtils.MakeGuidInParam("FromActivityInstId", fromActivityInstanceId),
				DbUtils.MakeGuidInParam("ToActivityInstId", toActivityInstanceId),
				DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now));
			return id;
		}

		public void DropTransitionInstance(Guid id)
		{
			DbUtils.RunCommand("DELETE FROM Wf_TransitionInstances WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
		}

		public void DropTransitionInstance(string ids)
		{
			new RunInTransaction().Run(delegate()
			{
				foreach (Guid id in SplitIds(ids))
					DropTransitionInstance(id);
			});
		}

		#endregion

		#region Work items

		public Guid CreateWorkItem(Guid activityInstanceId, string subject, string content, int status, DateTime expireTime)
		{
			Guid id = Guid.NewGuid();
			// Subject is passed with size 255 and Content as a long text parameter. ExpiringTime
			// comes from the caller, while CreationTime is the local now.
			DbUtils.RunCommand("INSERT INTO Wf_WorkItems (Id, ActivityInstId, Subject, Content, Status, CreationTime, ExpiringTime) VALUES (?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ActivityInstId", activityInstanceId),
				DbUtils.MakeNVarCharInParam("Subject", subject, 255),
				DbUtils.MakeLongVarWCharInParam("Content", content),
				DbUtils.MakeInt32InParam("Status", status),
				DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now),
				DbUtils.MakeDateTimeInParam("ExpiringTime", expireTime));
			return id;
		}

		public void SetWorkItemStatus(Guid id, int status)
		{
			DbUtils.RunCommand("UPDATE Wf_WorkItems SET Status = ? WHERE Id = ?",
				DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>Adds the user to the work item's participants.</summary>
		public void AssignWorkItemToUser(Guid workItemId, Guid userId)
		{
			// A participant row is just a work item and user pair with no id of its own. A
			// repeated pair is inserted again unless the table rejects it.
			DbUtils.RunCommand("INSERT INTO Wf_WorkItemParticipants (WorkItemId, ParticipantId) VALUES (?, ?)",
				DbUtils.MakeGuidInParam("WorkItemId", workItemId), DbUtils.MakeGuidInParam("ParticipantId", userId));
		}

		public void AssignWorkItemToUser(Guid workItemId, Guid[] userIds)
		{
			// A null array throws at the foreach, an empty array inserts nothing, and a repeated
			// user id is passed through twice.
			new RunInTransaction().Run(delegate()
			{
				foreach (Guid userId in userIds)
					AssignWorkItemToUser(workItemId, userId);
			});
		}

		/// <summary>Removes every participant of the work item.</summary>
		public void ClearWorkItemParticipants(Guid workItemId)
		{
			// DropWorkItem calls this before deleting the work item row itself.
			DbUtils.RunCommand("DELETE FROM Wf_WorkItemParticipants WHERE WorkItemId = ?", DbUtils.MakeGuidInParam("WorkItemId", workItemId));
		}

		public void DropWorkItem(Guid workItemId)
		{
			new RunInTransaction().Run(delegate()
			{
				// Participants are cleared first, so none are left pointing at the deleted work
				// item.
				ClearWorkItemParticipants(workItemId);
				DbUtils.RunCommand("DELETE FROM Wf_WorkItems WHERE Id = ?", DbUtils.MakeGuidInParam("Id", workItemId));
			});
		}

		#endregion

		/// <summary>The ids of a comma-separated list, empty entries skipped, each read as it is reached.</summary>
		internal static System.Collections.Generic.IEnumerable<Guid> SplitIds(string ids)
		{
			// A null ids string throws at Split. Because the method uses yield return, nothing is
			// parsed until the caller enumerates it.
			foreach (string id in ids.Split(','))
			{
				// The entry is trimmed for both the test and the parse. Whitespace-only entries
				// count as empty, and spaces around an id are ignored: " id1 , ,id2" gives two
				// Guids.
				if (id.Trim().Length != 0)
					yield return new Guid(id.Trim());
			}
		}
	}
}
