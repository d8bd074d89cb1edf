/*
 * Reads every row of the wf_biz_InUnActivatedServiceType table under read-committed isolation and
 * hands back the filled DataTable from the static List method.
 */
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.K3.HR.Database;
using Kingdee.ERP.HRMS.Workflow;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// InToUnTypeFactory 的摘要说明。
	/// </summary>
	public class InToUnTypeFactory
	{
		public InToUnTypeFactory()
		{
			
		}
		public static DataTable List()
		{
			DataTable dt;
			string strSql="SELECT * FROM wf_biz_InUnActivatedServiceType ";
			DbUtils.RunSelectCommand(strSql,Isolation.ReadCommitted,out dt);
			return dt;
		}
	}
}
