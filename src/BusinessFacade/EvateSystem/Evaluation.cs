using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.EvateSystem
{
	/// <summary>An appraisal (a BM_Evaluation row), which runs in one workflow instance.</summary>
	public class Evaluation
	{
		public Guid ID { get; set; }

		/// <summary>The evaluation with this id, or null when there is none.</summary>
		public static Evaluation GetEvaluation(Guid evId)
		{
			object id = DbUtils.RunScalarCommand("SELECT ID FROM BM_Evaluation WHERE ID = ?", DbUtils.MakeGuidInParam("ID", evId));
			if (id == null)
			{
				return null;
			}
			Evaluation evaluation = new Evaluation();
			evaluation.ID = DbUtils.GetGuidValue(id);
			return evaluation;
		}

		/// <summary>The id of the workflow instance the evaluation runs in (Guid.Empty when it has none).</summary>
		public Guid GetProcessInstanceId()
		{
			return DbUtils.GetGuidValue(DbUtils.RunScalarCommand("SELECT ProcInstID FROM BM_Evaluation WHERE ID = ?", DbUtils.MakeGuidInParam("ID", ID)));
		}
	}
}
