// Stand-in for Kingdee.Erp.Base.Workflow.Client.WfClient of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Xml;
using Kingdee.ERP.HRMS.Data;
using Kingdee.Erp.Base.Workflow.Enactment;

namespace Kingdee.Erp.Base.Workflow.Client
{
	/// <summary>The engine's client. Definitions live in t_wf_DefProcess; instances in t_wf_runobject and t_wf_runassignment.</summary>
	public class WfClient
	{
		/// <summary>Takes a package to publish: throws when it is no XPDL process the engine can run.</summary>
		public void LoadXpdlDocument(XmlDocument processXmlDoc)
		{
			Model.Process.Parse(processXmlDoc);
		}

		/// <summary>
		/// False, with the activity's name, when a tool activity of the definition has nobody to do
		/// it for this initiator (an employee id): no performer, or performers that name nobody.
		/// </summary>
		public bool ProcessCanRun(string initiatorId, string processId, out string activityName)
		{
			Model.Process process = DefinitionManager.GetProcessDefinition("Global", processId);
			if (process == null)
				throw new ArgumentException("There is no process definition " + processId + ".");
			foreach (Model.Activity activity in process.Activities)
			{
				if (activity.IsTool && !Performers.HasPerformer(DbUtils.ConnectionString, activity, initiatorId))
				{
					activityName = activity.Name;
					return false;
				}
			}
			activityName = "";
			return true;
		}

		/// <summary>Removes the running instance and its assignments.</summary>
		public void DeleteProcessInstance(string processInstId)
		{
			DbUtils.RunCommand("DELETE FROM t_wf_runassignment WHERE FProcessInstID = ?", DbUtils.MakeNVarCharInParam("FProcessInstID", processInstId, 255));
			DbUtils.RunCommand("DELETE FROM t_wf_runobject WHERE FKey = ?", DbUtils.MakeNVarCharInParam("FKey", processInstId, 255));
		}
	}
}
