using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.ReportSystem
{
	/// <summary>
	/// Keeps the report system's list of data sources (PUB_Report) in step with the data dictionary:
	/// each dictionary table is a source once per language (chs, cht, en), under a report category
	/// (FSourceID).
	/// </summary>
	public class DictReport
	{
		/// <summary>
		/// Makes the table a source in that language under the category, named as the dictionary
		/// names it in that language. The last argument (callers pass "") is not used.
		/// </summary>
		public void UpdateNewTable(string language, string tableID, string categoryID, string extra)
		{
			Guid tableId = new Guid(tableID);
			string nameColumn = language == "chs" ? "Name" : (language == "cht" ? "Name_CHT" : "Name_EN");
			object name = DbUtils.RunScalarCommand("SELECT " + nameColumn + " FROM HRMS_Tables WHERE ID = ?",
				DbUtils.MakeGuidInParam("ID", tableId));
			DbUtils.RunCommand("DELETE FROM PUB_Report WHERE FLanguage = ? AND FTableID = ?",
				DbUtils.MakeVarCharInParam("FLanguage", language, 10),
				DbUtils.MakeGuidInParam("FTableID", tableId));
			DbUtils.RunCommand("INSERT INTO PUB_Report (FID, FLanguage, FTableID, FSourceID, FName) VALUES (?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("FID", Guid.NewGuid()),
				DbUtils.MakeVarCharInParam("FLanguage", language, 10),
				DbUtils.MakeGuidInParam("FTableID", tableId),
				DbUtils.MakeGuidInParam("FSourceID", new Guid(categoryID)),
				DbUtils.MakeNVarCharInParam("FName", DbUtils.GetStringValue(name), 100));
		}

		/// <summary>Takes the table out of the sources of that language and category. The last argument is not used.</summary>
		public void RemoveTable(string language, string tableID, string sourceID, string extra)
		{
			DbUtils.RunCommand("DELETE FROM PUB_Report WHERE FLanguage = ? AND FTableID = ? AND FSourceID = ?",
				DbUtils.MakeVarCharInParam("FLanguage", language, 10),
				DbUtils.MakeGuidInParam("FTableID", new Guid(tableID)),
				DbUtils.MakeGuidInParam("FSourceID", new Guid(sourceID)));
		}
	}
}
