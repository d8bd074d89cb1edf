/*
 * Finds the recorded steps between activities in the Wf_TransitionInstances table and turns them
 * into TransitionInstance objects or collections. Removals are handed to
 * WorkflowExecuteRuleService. Each lookup builds a SELECT with positional "?" parameters, runs it
 * through a new DbInfo and wraps the returned DataTable. Only the singleton and the cached schema
 * persist between calls.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class TransitionInstanceFactory
	{
		#region Constructors

		/// <summary>
		/// The constructor is private, so the single instance is reached only through Instance.
		/// </summary>
		private TransitionInstanceFactory()
		{
		}

		#endregion Constructors

		#region Members

		private static TransitionInstanceFactory _instance = null;
		private DataTable __dt = null;

		#endregion Members

		#region Properties

		public static TransitionInstanceFactory Instance
		{
			get
			{
				// Created on the first read and reused on every later read.
				if (_instance == null)
				{
					_instance = new TransitionInstanceFactory();
				}
				return _instance;
			}
		}

		public DataTable SchemaTable
		{
			get
			{
				// The six columns are built only once and cached in __dt.
				lock(this)
				{
				if (__dt == null)
				{
					__dt = new DataTable();
					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("DefinitionId", typeof(object));
					__dt.Columns.Add("ProcessInstId", typeof(object));
					__dt.Columns.Add("FromActivityInstId", typeof(object));
					__dt.Columns.Add("ToActivityInstId", typeof(object));
					__dt.Columns.Add("CreationTime", typeof(object));
				}
				}
				// Clone copies the columns but no rows, so callers get an empty table they can
				// fill without changing the cached one.
				return __dt.Clone();
			}
		}

		#endregion Properties

		#region Methods

		public TransitionInstance GetTransitionInstance(Guid Id)
		{
			string sql = @"
					SELECT * 
						FROM Wf_TransitionInstances 
							WHERE Id = ?
				";
			DbInfo info = new DbInfo();
			DataTable dt;
			// The out table is filled from the query, and its row count decides the result.
			info.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("Id",Id));
			// Only the first matching row is used, and a missing id gives null rather than an
			// exception.
			if (dt.Rows.Count != 0)
			{
				return new TransitionInstance(dt.Rows[0]);
			}
			else
			{
				return null;
			}
		}

		public void RemoveTransitionInstance(Guid Id)
		{
            // No SQL runs here, because deleting the record is left entirely to the service.
            WorkflowExecuteRuleService service = new WorkflowExecuteRuleService();
            service.DropTransitionInstance(Id);
		}
        public void RemoveTransitionInstance(string Ids)
        {
            WorkflowExecuteRuleService service = new WorkflowExecuteRuleService();
            service.DropTransitionInstance(Ids);
        }
		public TransitionInstanceCollection GetTransitionInstanceList(ProcessInstance processInst)
		{
			string sql = @"
					SELECT * 
						FROM Wf_TransitionInstances 
							WHERE ProcessInstId = ?
				";
			DbInfo info = new DbInfo();
			DataTable dt;
			// A null processInst throws NullReferenceException before any query runs.
			info.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("ProcessInstId",processInst.Id));
			return new TransitionInstanceCollection(dt);
		}

		public TransitionInstanceCollection GetTransitionInstanceList(ProcessInstance processInst,Transition transition)
		{
			string sql = @"
					SELECT * 
						FROM Wf_TransitionInstances 
							WHERE ProcessInstId = ? and DefinitionId = ?
				";
			DbInfo info = new DbInfo();
			DataTable dt;
			// Parameters bind to the "?" marks by position, so ProcessInstId must be passed before
			// DefinitionId.
			info.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("ProcessInstId",processInst.Id),DbUtils.MakeGuidInParam("DefinitionId",transition.Id));
			return new TransitionInstanceCollection(dt);
		}

		public TransitionInstanceCollection GetTransitionInstanceList(Transition transition)
		{
			string sql = @"
					SELECT * 
						FROM Wf_TransitionInstances 
							WHERE  DefinitionId = ?
				";
			DbInfo info = new DbInfo();
			DataTable dt;
			info.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("DefinitionId",transition.Id));
			return new TransitionInstanceCollection(dt);
		}

		public TransitionInstanceCollection GetPreTransitionInstanceList(ActivityInstance activityInst)
		{
			string sql = @"
					SELECT * 
						FROM Wf_TransitionInstances 
							WHERE  ToActivityInstId = ?
				";
			DbInfo info = new DbInfo();
			DataTable dt;
			// Matching ToActivityInstId gives the steps that led into this activity, while the
			// Post variant matches FromActivityInstId for the steps leaving it.
			info.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("ToActivityInstId",activityInst.Id));
			return new TransitionInstanceCollection(dt);
		}

		public TransitionInstanceCollection GetPostTransitionInstanceList(ActivityInstance activityInst)
		{
			string sql = @"
					SELECT * 
						FROM Wf_TransitionInstances 
							WHERE  FromActivityInstId = ?
				";
			DbInfo info = new DbInfo();
			DataTable dt;
			info.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("FromActivityInstId",activityInst.Id));
			return new TransitionInstanceCollection(dt);
		}

		#endregion Methods
	}
}
