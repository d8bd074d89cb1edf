/*
 * Loads the conditions attached to a workflow transition from Wf_TransitionConditions. It also
 * hands out empty tables with the same four columns, all through one shared instance.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// Reads the conditions of transitions (Wf_TransitionConditions); they are written with their
	/// transition by WorkflowEnactmentRuleService.
	/// </summary>
	public class TransitionConditionFactory
	{
		private static TransitionConditionFactory _instance;

		public static TransitionConditionFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new TransitionConditionFactory();
				}
				return _instance;
			}
		}

		private TransitionConditionFactory()
		{
		}

		private DataTable __dt;

		/// <summary>An empty table with the columns TransitionCondition reads and writes.</summary>
		public DataTable SchemaTable
		{
			get
			{
				// The column layout is built once under the lock. Clone copies the columns but no
				// rows, so every caller gets its own empty table and the cached one never holds
				// data.
				lock(this)
				{
				if (__dt == null)
				{
					__dt = new DataTable();
					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("Name", typeof(object));
					__dt.Columns.Add("TransitionId", typeof(object));
					__dt.Columns.Add("ValidateExpress", typeof(object));
				}
				}
				return __dt.Clone();
			}
		}

		public TransitionConditionCollection GetTransitionConditionList(Transition transition)
		{
			DataTable dt;
			// The ? placeholder is bound by position to the transition's Id.
			DbUtils.RunSelectCommand(@"
					SELECT Id, Name, TransitionId, ValidateExpress
						FROM Wf_TransitionConditions
							WHERE TransitionId = ?
				", out dt, DbUtils.MakeGuidInParam("TransitionId", transition.Id));
			return new TransitionConditionCollection(dt);
		}
	}
}
