/*
 * Reads workflow activities from the Wf_Activities table and sends every change to an activity
 * through WorkflowEnactmentRuleService. The read methods build SQL with positional parameters, run
 * it on a new DbInfo each time and wrap the rows in Activity or ActivityCollection objects,
 * returning null from the single-activity lookups when no row matches. Every method that changes
 * data first asks WorkflowUtils.IsAllowedUpdate about the owning process and throws a
 * WorkflowException when it is refused. It then calls WorkflowUtils.DoPreUpdateProcess before the
 * service call. The create methods then reload the new row by process and id and attach the
 * caller's Process object to it.
 */
using System;
using System.Data;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Data;

using System.Xml;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// One shared instance is reached through Instance; the constructor is private, so callers
    /// cannot create others.
    /// </summary>
    public class ActivityFactory
    {

        private static ActivityFactory _instance;

        /// <summary>
        /// Schema template built on the first SchemaTable read and kept for all later reads; it is
        /// static, so every caller reads the same template.
        /// </summary>
        private static DataTable __dt;


        #region .Implements.
        /// <summary>
        /// Created on first read; later reads return the same object.
        /// </summary>
        public static ActivityFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivityFactory();
                }

                return _instance;
            }
        }

        private ActivityFactory()
        {
        }

        /// <summary>
        /// Yields an empty table with the thirteen Wf_Activities columns, each typed as Object.
        /// </summary>
        public DataTable SchemaTable
        {
            get
            {
                lock(this)
                {
                if (__dt == null)
                {
                    __dt = new DataTable();

                    __dt.Columns.Add("Id", typeof(System.Object));
                    __dt.Columns.Add("Name", typeof(System.Object));
                    __dt.Columns.Add("Description", typeof(System.Object));
                    __dt.Columns.Add("StartMode", typeof(System.Object));
                    __dt.Columns.Add("FinishMode", typeof(System.Object));
                    __dt.Columns.Add("ActivityType", typeof(System.Object));
                    __dt.Columns.Add("InstanceMode", typeof(System.Object));
                    __dt.Columns.Add("Duration", typeof(System.Object));
                    __dt.Columns.Add("DurationUnit", typeof(System.Object));
                    __dt.Columns.Add("Layout", typeof(System.Object));
                    __dt.Columns.Add("Priority", typeof(System.Object));
                    __dt.Columns.Add("ProcessId", typeof(System.Object));
                    __dt.Columns.Add("FormId", typeof(System.Object));
                }
                }

                // Clone copies the columns but no rows, so each caller gets its own table to fill
                // without changing the cached template.
                return __dt.Clone();
            }
        }

        #endregion .Implements.

        #region .Public Methods(Get).

        /// <summary>
        /// Looks up by id alone across all processes; if several processes share the id, whichever
        /// row the database returns first is used.
        /// </summary>
        public Activity GetActivity(Guid activityId)
        {
            DbInfo dbInfo = new DbInfo();
            String sql = @"
					SELECT * 
						FROM Wf_Activities 
							WHERE Id = ?
				";
            DataTable dt;
            dbInfo.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("Id", activityId));

            if (dt.Rows.Count != 0)
            {
                return new Activity((DataRow)dt.Rows[0]);
            }

            return null;
        }

        /// <summary>The activity of this process: processes may share activity ids.</summary>
        public Activity GetActivity(Guid processId, Guid activityId)
        {
            DataTable dt;
            new DbInfo().RunSelectCommand("SELECT * FROM Wf_Activities WHERE ProcessId = ? AND Id = ?", out dt,
                DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("Id", activityId));
            // Returns null rather than throwing when the pair is not found; both CreateActivity
            // overloads use this lookup to reload the row they just created.
            return dt.Rows.Count != 0 ? new Activity(dt.Rows[0]) : null;
        }

        public Activity GetActivity(Process process, String activityName)
        {
            DbInfo dbInfo = new DbInfo();
            String sql = @"
					SELECT * 
						FROM Wf_Activities 
							WHERE ProcessId = ? AND Name = ?
				";
            DataTable dt;
            // Matching is by exact name within the process; if names repeat, the first returned
            // row is taken.
            dbInfo.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("ProcessId", process.Id),
                DbUtils.MakeNVarCharInParam("Name", activityName, 50));

            if (dt.Rows.Count != 0)
            {
                return new Activity((DataRow)dt.Rows[0]);
            }

            return null;
        }

        public Boolean Exists(Guid activityId)
        {
            DbInfo dbInfo = new DbInfo();
            String sql = @"
					SELECT count(*) 
						FROM Wf_Activities 
							WHERE Id = ?
				";
            Int32 c;
            // The scalar result is unboxed to Int32; any count above zero, in any process, yields
            // true.
            c = (Int32)dbInfo.RunScalarCommand(sql, DbUtils.MakeGuidInParam("ToActivityId", activityId));
            if (c > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public ActivityCollection GetActivityList(Process process)
        {

            DbInfo dbInfo = new DbInfo();
            String sql = @"
					SELECT * 
						FROM Wf_Activities 
							WHERE ProcessId = ?
				";
            DataTable dt;
            dbInfo.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("ProcessId", process.Id));
            // A new collection object is returned even when no rows match.
            return new ActivityCollection(dt);
        }

        public ActivityCollection GetActivityList(Activity activity)
        {
            DbInfo dbInfo = new DbInfo();
            // Finds activities in the same process whose participant rows have a Description
            // containing both the text 'activity' and either this activity's name or its id; for
            // example, an activity named Approve matches a description containing 'activity' and
            // 'Approve' anywhere in it.
            string sql = @"
					SELECT * 
						FROM Wf_Activities 
							WHERE Id In
									(
									SELECT ActivityId
										FROM Wf_ActivityParticipants
											where (Description like ? or  Description like ?) and Description like '%activity%'
												and ProcessId = ?
									)  and ProcessId = ?
				";
            DataTable dt;
            // Parameters bind by position to the ? marks, so their order must match the SQL: name
            // pattern, id pattern, then the process id twice, once for the subquery and once for
            // the outer filter.
            dbInfo.RunSelectCommand(sql, out dt,
                DbUtils.MakeNVarCharInParam("Name", "%" + activity.Name + "%", 4000),
                DbUtils.MakeNVarCharInParam("Id", "%" + activity.Id + "%", 4000),
                DbUtils.MakeGuidInParam("ProcessId", activity.Process.Id),
                DbUtils.MakeGuidInParam("ProcessId", activity.Process.Id));
            return new ActivityCollection(dt);
        }
    /// <summary>
    /// Same participant-description search as the Activity overload, but the description must
    /// contain 'process.variant' and either the key's name or its variant id.
    /// </summary>
    public ActivityCollection GetActivityList(ProcessFormKeyData keyData)
        {
            DbInfo dbInfo = new DbInfo();
            string sql = @"
					SELECT * 
						FROM Wf_Activities 
							WHERE Id In
									(
									SELECT ActivityId
										FROM Wf_ActivityParticipants
											where (Description like ? or  Description like ?) and Description like '%process.variant%'
												and ProcessId = ?
									)  and ProcessId = ?
				";
            DataTable dt;
            // Both process-id placeholders receive ProcessID converted to a string; the order
            // still follows the ? marks.
            dbInfo.RunSelectCommand(sql, out dt,
                DbUtils.MakeNVarCharInParam("Name", "%" + keyData.Name + "%", 4000),
                DbUtils.MakeNVarCharInParam("VariantId", "%" + keyData.ProcessServiceVariant.Id + "%", 4000),
                DbUtils.MakeNVarCharInParam("ProcessId", keyData.ProcessID.ToString(), 4000),
                DbUtils.MakeNVarCharInParam("ProcessId", keyData.ProcessID.ToString(), 4000));
            return new ActivityCollection(dt);
        }

        public Activity GetActivity(Participant participant)
        {
            DbInfo dbInfo = new DbInfo();
            // The join also matches ProcessId, so a participant row only links to the activity
            // with the same id in the same process; if the participant is attached to several
            // activities, only the first returned row is used.
            string sql = @"
SELECT Wf_Activities.*
FROM Wf_Activities INNER JOIN
      Wf_ActivityParticipants ON Wf_Activities.Id = Wf_ActivityParticipants.ActivityId
        AND Wf_Activities.ProcessId = Wf_ActivityParticipants.ProcessId
where ParticipantId = ? AND Wf_Activities.ProcessId = ?";

            DataTable dt;
            dbInfo.RunSelectCommand(sql, out dt,
                DbUtils.MakeNVarCharInParam("ParticipantId", participant.Id.ToString(), 4000),
                DbUtils.MakeGuidInParam("ProcessId", participant.ProcessId));
            if (dt.Rows.Count != 0)
            {
                return new Activity((DataRow)dt.Rows[0]);
            }

            return null;
        }
        #endregion .Public Methods(Get).

        #region .Public Methods(Incl:Remove,Create).

        /// <summary>
        /// The guard runs before DoPreUpdateProcess, so nothing is prepared for a process that may
        /// not be changed; the deletion itself is left to the service.
        /// </summary>
        public void RemoveActivity(Activity activity)
        {

            Process process = activity.Process;

            if (!WorkflowUtils.IsAllowedUpdate(process))
            {

                throw new WorkflowException("can not alter the released process.");
            }

            WorkflowUtils.DoPreUpdateProcess(process);

            WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
            ws.DropActivity(process.Id, activity.Id);
        }

        /// <summary>
        /// Loads the activity by id alone to obtain its Process, then defers to the Activity
        /// overload for the update checks.
        /// </summary>
        public void RemoveActivity(Guid activityId)
        {
            Activity activity = GetActivity(activityId);

            if (activity == null)
            {
                throw new WorkflowException("activity not found: " + activityId.ToString());
            }

            RemoveActivity(activity);
        }

        public void RemoveActivity(String activityIds)
        {
            // Empty pieces are skipped, so "a,,b," gives two removals; a piece that is not Guid
            // text makes the Guid constructor throw, after the earlier ids have already been
            // passed to RemoveActivity.
            String[] ids = activityIds.Split(',');
            foreach (String id in ids)
            {
                if (id != null && id.Length != 0)
                {
                    RemoveActivity(new Guid(id));
                }
            }
        }

        /// <summary>
        /// Enum arguments reach the service as their integer values; the service returns the new
        /// activity's id, which is then reloaded so the returned object reflects the stored row.
        /// </summary>
        public Activity CreateActivity(
            Process process, String name, String description
        , AutomationMode startMode, AutomationMode finishMode
        , ActivityType type, ActivityInstanceMode instanceMode
        , int duration, int priority
        , TimeUnit durationUnit, String layout)
        {

            if (!WorkflowUtils.IsAllowedUpdate(process))
            {
                throw new WorkflowException("can not alter the released process.");
            }

            WorkflowUtils.DoPreUpdateProcess(process);

            Guid newActivityId;
            WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
            newActivityId = ws.CreateActivity(process.Id, (int)startMode, (int)finishMode, (int)type, (int)instanceMode,
                name, duration, (int)durationUnit, priority, layout, description);

            // The lookup is scoped to the process because activity ids may repeat across
            // processes.
            Activity newActivity = _instance.GetActivity(process.Id, newActivityId);
            newActivity.Process = process;
            return newActivity;
        }

        /// <summary>
        /// Lets the service read the activity definition from the XML node; the same guard,
        /// pre-update and reload steps as the other overload apply.
        /// </summary>
        public Activity CreateActivity(Process process, XmlNode node)
        {
            if (!WorkflowUtils.IsAllowedUpdate(process))
            {
                throw new WorkflowException("can not alter the released process.");
            }

            WorkflowUtils.DoPreUpdateProcess(process);

            WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
            Guid newActivityId = ws.CreateActivity(process.Id, node);

            Activity newActivity = _instance.GetActivity(process.Id, newActivityId);
            newActivity.Process = process;

            return newActivity;
        }

        /// <summary>
        /// Links a participant to the activity within its owning process after the same update
        /// guard.
        /// </summary>
        public void AddParticipantToActivity(Activity activity, Guid participantId)
        {
            Process process = activity.Process;

            if (!WorkflowUtils.IsAllowedUpdate(process))
            {

                throw new WorkflowException("can not alter the released process.");
            }

            WorkflowUtils.DoPreUpdateProcess(process);

            WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
            ws.AddParticipantToActivity(process.Id, activity.Id, participantId);
        }

        /// <summary>
        /// Same as the overload above but also passes a description to the service; the
        /// GetActivityList overloads match on Wf_ActivityParticipants.Description.
        /// </summary>
        public void AddParticipantToActivity(Activity activity, Guid participantId, String desc)
        {
            Process process = activity.Process;

            if (!WorkflowUtils.IsAllowedUpdate(process))
            {

                throw new WorkflowException("can not alter the released process.");
            }

            WorkflowUtils.DoPreUpdateProcess(process);

            WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
            ws.AddParticipantToActivity(process.Id, activity.Id, participantId, desc);
        }


        /// <summary>
        /// Only the form's Id is sent to the service; the guard and DoPreUpdateProcess run first,
        /// as in the other update methods.
        /// </summary>
        public void SetActivityForm(Activity activity, Form.Form form)
        {
            Process process = activity.Process;

            if (!WorkflowUtils.IsAllowedUpdate(process))
            {

                throw new WorkflowException("can not alter the released process.");
            }

            WorkflowUtils.DoPreUpdateProcess(process);

            WorkflowEnactmentRuleService ws = new WorkflowEnactmentRuleService();
            ws.SetActivityForm(process.Id, activity.Id, form.Id);
        }
        #endregion .Public Methods(Incl:Remove,Create).
    }
}
