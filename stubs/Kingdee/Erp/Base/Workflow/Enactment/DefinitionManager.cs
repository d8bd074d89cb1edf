// Stand-in for Kingdee.Erp.Base.Workflow.Enactment.DefinitionManager of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Data;
using System.Xml;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow.Enactment
{
	public class DefinitionManager
	{
		/// <summary>
		/// The definition parsed from the XPDL stored with it (t_wf_DefProcess.FProcessXml); null when
		/// there is no such definition or it holds no XPDL. All definitions are in the package "Global".
		/// </summary>
		public static Model.Process GetProcessDefinition(string packageName, string processId)
		{
			DataTable dt;
			DbUtils.RunSelectCommand("SELECT FProcessXml FROM t_wf_DefProcess WHERE FProcessID = ?", out dt,
				DbUtils.MakeNVarCharInParam("FProcessID", processId, 255));
			if (dt.Rows.Count == 0 || dt.Rows[0][0] is DBNull || dt.Rows[0][0].ToString().Trim().Length == 0)
				return null;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(dt.Rows[0][0].ToString());
			return Model.Process.Parse(doc);
		}
	}
}
