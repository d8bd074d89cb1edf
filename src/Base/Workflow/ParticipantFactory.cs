/*
 * Reads, adds and removes workflow participants: it queries the Wf_Participants table directly and
 * sends every change through WorkflowEnactmentRuleService. A participant can be listed by process,
 * by activity through the Wf_ActivityParticipants link table, or by form-key text in that table's
 * Description column. Before any single-participant create or remove, the process must pass
 * WorkflowUtils.IsAllowedUpdate and then go through WorkflowUtils.DoPreUpdateProcess. Create
 * methods read the stored row back by its new id, so callers get what the database holds.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow 
{
	using System;
	using System.Data;
	using System.Xml;
	using Kingdee.ERP.HRMS.Data;

	/// <summary>
	/// One shared instance is reached through Instance; the private constructor blocks other
	/// instances.
	/// </summary>
	public class ParticipantFactory 
	{
		#region singleton
		private static ParticipantFactory _instance;
		/// <summary>
		/// Cached empty schema, built on first use of SchemaTable and shared by all callers because
		/// it is static.
		/// </summary>
		private static DataTable __dt;

		public static ParticipantFactory Instance
		{
			// Lazy creation: the instance is built on the first read and reused after that.
			get
			{
				if (_instance == null)
				{
					_instance = new ParticipantFactory();
				}

				return _instance;
			}
		} 	

		private ParticipantFactory(){} 
		#endregion

		/// <summary>
		/// Gets the schema table
		/// </summary>
		/// <value>The schema table.</value>
		public DataTable SchemaTable
		{
			get
			{
				lock(this)
				{
				if (__dt == null) 
				{
					__dt = new DataTable();

					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("Name", typeof(object));
					__dt.Columns.Add("Name_CHT", typeof(object));
					__dt.Columns.Add("Name_EN" , typeof(object));
					__dt.Columns.Add("Description" , typeof(object));
					__dt.Columns.Add("ParticipantId" , typeof(object));
					__dt.Columns.Add("ParticipantType" , typeof(object));
					__dt.Columns.Add("ProcessId" , typeof(object));
				}
				}

				// Clone copies the columns but no rows, so each caller gets its own empty table
				// and cannot change the cached one.
				return __dt.Clone();
			}
		}
		#region GetParticipant
		/// <summary>
		/// Returns null when no row has this id; otherwise it wraps the first row returned.
		/// </summary>
		internal Participant GetParticipant(Guid participantId) 
		{
			string strSql = @"
					SELECT * 
						FROM Wf_Participants 
							WHERE Id = ?
				";

			IDbDataParameter[] arParams = new IDbDataParameter[1];
			arParams[0] = DbUtils.MakeGuidInParam("Id", participantId);

			DataTable dt;
			DbInfo dbinfo = new DbInfo();
			dbinfo.RunSelectCommand(strSql, out dt, arParams);

			if (dt.Rows.Count == 0)
			{
				return null;
			}

			return new Participant(dt.Rows[0]);
		}

		/// <summary>The participant of this process: processes may share participant ids.</summary>
		internal Participant GetParticipant(Guid processId, Guid participantId)
		{
			DataTable dt;
			new DbInfo().RunSelectCommand("SELECT * FROM Wf_Participants WHERE ProcessId = ? AND Id = ?", out dt,
				DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("Id", participantId));
			return dt.Rows.Count == 0 ? null : new Participant(dt.Rows[0]);
		}

		public ParticipantCollection GetParticipantList(Process process) 
		{
			string strSql = @"
					SELECT * 
						FROM Wf_Participants 
							WHERE ProcessId = ?
				";

			IDbDataParameter[] arParams = new IDbDataParameter[1];
			arParams[0] = DbUtils.MakeGuidInParam("ProcessId", process.Id);

			DataTable dt;
			DbInfo dbinfo = new DbInfo();
			dbinfo.RunSelectCommand(strSql, out dt, arParams);

			return new ParticipantCollection(dt);
		}

		/// <summary>
		/// Uses the link table to find the participants attached to one activity; an activity with
		/// no links gives an empty collection.
		/// </summary>
		public ParticipantCollection GetParticipantList(Activity activity)
		{
			string strSql = @"
					SELECT * 
						FROM Wf_Participants 
							WHERE Id In
									(
									SELECT ParticipantId
										FROM Wf_ActivityParticipants
											where ActivityId = ? and ProcessId = ?
									)  and ProcessId = ?
				";

			IDbDataParameter[] arParams = new IDbDataParameter[3];
			arParams[0] = DbUtils.MakeGuidInParam("ActivityId", activity.Id);
			arParams[1] = DbUtils.MakeGuidInParam("ProcessId", activity.Process.Id);
			arParams[2] = DbUtils.MakeGuidInParam("ProcessId", activity.Process.Id);

			DataTable dt;
			DbInfo dbinfo = new DbInfo();
			dbinfo.RunSelectCommand(strSql, out dt, arParams);

			return new ParticipantCollection(dt);
		}

		/// <summary>
		/// A participant matches when a link row's Description contains the key's Name or its ID
		/// text and also contains 'process.variant', and the participant belongs to
		/// keyData.ProcessID.
		/// </summary>
		public ParticipantCollection GetParticipantList(ProcessFormKeyData keyData)
		{
			string strSql = @"
					SELECT * 
						FROM Wf_Participants 
							WHERE Id In
									(
									SELECT ParticipantId
										FROM Wf_ActivityParticipants
											where (Description like ? or  Description like ?) and Description like '%process.variant%'
												and ProcessId = ?
									)  and ProcessId = ?
				";

			// The array order matches the order of the ? markers. Name and ID are wrapped in % for
			// a contains match, so a Name of "Dept" becomes "%Dept%". ProcessId is sent as text of
			// up to 50 characters.
			IDbDataParameter[] arParams = new IDbDataParameter[4];
			arParams[0] = DbUtils.MakeNVarCharInParam("Name", "%" + keyData.Name + "%", 4000);
			arParams[1] = DbUtils.MakeNVarCharInParam("ID", "%" + keyData.ID.ToString() + "%", 4000);
			arParams[2] = DbUtils.MakeNVarCharInParam("ProcessId", keyData.ProcessID.ToString(), 50);
			arParams[3] = DbUtils.MakeNVarCharInParam("ProcessId", keyData.ProcessID.ToString(), 50);

			DataTable dt;
			DbInfo dbinfo = new DbInfo();
			dbinfo.RunSelectCommand(strSql, out dt, arParams);

			return new ParticipantCollection(dt);
		}
		#endregion 

		#region RemoveParticipant
		/// <summary>
		/// The process is checked first, so a process that may not change throws WorkflowException
		/// before DoPreUpdateProcess or the drop runs.
		/// </summary>
		public void RemoveParticipant(Participant participant) 
		{
			Process process = participant.Process;

			if (!WorkflowUtils.IsAllowedUpdate(process))
			{
				throw new WorkflowException("can not alter the released process.");
			}

			WorkflowUtils.DoPreUpdateProcess(process);

			WorkflowEnactmentRuleService enactmentRuleService = new WorkflowEnactmentRuleService();
			enactmentRuleService.DropParticipant(participant.ProcessId, participant.Id);
		}

		/// <summary>
		/// Loads the participant first so that its Process is available for the update check in the
		/// overload above.
		/// </summary>
		public void RemoveParticipant(Guid participantId)
		{
			Participant participant = GetParticipant(participantId);
			if (participant == null)
			{
				throw new WorkflowException("participant not found: " + participantId.ToString());
			}
			RemoveParticipant(participant);
		}
        ///<summary>
        /// 批量删除参与者
        ///</summary>
        ///<param name="participantIds">Id集合</param>
        public void RemoveParticipant(string participantIds)
        {
            // Passes the whole id string to the rule service in one call, without loading a
            // participant or a process.
            WorkflowEnactmentRuleService enactmentRuleService = new WorkflowEnactmentRuleService();
            enactmentRuleService.DropParticipant(participantIds);
        }
		#endregion 

		#region CreateParticipant
		public Participant CreateParticipant(Process process, Guid participantId, int participantType, string name, string description) 
		{
			// The check comes before the synchronising step, so a process that may not change is
			// left untouched.
			if (!WorkflowUtils.IsAllowedUpdate(process))
			{
				throw new WorkflowException("can not alter the released process.");
			}

			// synchronize wf_proccess
			WorkflowUtils.DoPreUpdateProcess(process);

			WorkflowEnactmentRuleService enactmentRuleService = new WorkflowEnactmentRuleService();
			Guid id = enactmentRuleService.CreateParticipant(process.Id, participantId, participantType, name, description);
			// Reads the new row back by the id the service returned, so the result reflects what
			// was stored.
			return GetParticipant(process.Id, id);
		}

		public Participant CreateParticipant(Process process, XmlNode node) 
		{
			if (!WorkflowUtils.IsAllowedUpdate(process))
			{
				throw new WorkflowException("can not alter the released process.");
			}

			// synchronize wf_proccess
			WorkflowUtils.DoPreUpdateProcess(process);

			WorkflowEnactmentRuleService enactmentRuleService = new WorkflowEnactmentRuleService();
			Guid id = enactmentRuleService.CreateParticipant(process.Id, node);
			return GetParticipant(process.Id, id);
		}

		/// <summary>
		/// Looks a participant up by process and name; the scalar result is turned into a Guid by
		/// DbUtils.GetGuidValue.
		/// </summary>
		private Guid GetParticipantId(Guid processId, string participantName) 
		{
			string strSql = @"
					SELECT * 
						FROM Wf_Participants 
							WHERE ProcessId = ?
								AND Name = ?
				";

			IDbDataParameter[] arParams = new IDbDataParameter[2];
			arParams[0] = DbUtils.MakeGuidInParam("ProcessId", processId);
			arParams[1] = DbUtils.MakeNVarCharInParam("Name", participantName, 50);

			DbInfo dbinfo = new DbInfo();
			object obj = dbinfo.RunScalarCommand(strSql, arParams);

			return DbUtils.GetGuidValue(obj);
		}

		private bool ExistsParticipant(Guid participantId)
		{
			string strSql = @"
					SELECT count(*)
						FROM Wf_Participants 
							WHERE Id = ?
				";

			IDbDataParameter[] arParams = new IDbDataParameter[1];
			arParams[0] = DbUtils.MakeGuidInParam("Id", participantId);

			DbInfo dbinfo = new DbInfo();
			object obj = dbinfo.RunScalarCommand(strSql, arParams);

			// A count above zero means at least one row has this id.
			return (DbUtils.GetInt32Value(obj) > 0);
		}

		/// <summary>
		/// Same existence test, keyed by process and name, with the name sent as text of up to 50
		/// characters.
		/// </summary>
		private bool ExistsParticipant(Guid processId, string participantName)
		{
			string strSql = @"
					SELECT count(*)
						FROM Wf_Participants 
							WHERE ProcessId = ?
								AND Name = ?
				";

			IDbDataParameter[] arParams = new IDbDataParameter[2];
			arParams[0] = DbUtils.MakeGuidInParam("ProcessId", processId);
			arParams[1] = DbUtils.MakeNVarCharInParam("Name", participantName, 50);

			DbInfo dbinfo = new DbInfo();
			object obj = dbinfo.RunScalarCommand(strSql, arParams);

			return (DbUtils.GetInt32Value(obj) > 0);
		}

		#endregion 


	}

}
