/*
 * Returns every row of Wf_biz_DemissionType as a DataTable from one unfiltered query, with no
 * caching.
 */
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class DimissionTypeFactory
	{
		public DimissionTypeFactory()
		{
		}
		public static DataTable List()
		{
			string strSQL = "SELECT *  FROM Wf_biz_DemissionType ";
			DbInfo dbInfo = new DbInfo();
			DataTable dtTemp;
			dbInfo.RunSelectCommand(strSQL,out dtTemp);
			return dtTemp;
		}
	}
}
