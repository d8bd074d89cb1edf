/*
 * Reads every row of the Wf_biz_FireType table into a DataTable through the static List method.
 * The instance constructor does nothing, so callers use List without creating an object.
 */
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{	
	/// <summary>
	/// FireTypeFactory 的摘要说明。
    ///工厂方法FireTypeFactory.用于提供与FireType数据表相关操作方法。
	/// </summary>
	public class FireTypeFactory
	{
        /// <summary>
		/// 新建FireTypeFactory
		/// </summary>
	    public FireTypeFactory()
        {
            
        }
		/// <summary>
		/// 返回表FireType数据的DataTable
		/// </summary>
		/// <returns>返回的Datatable</returns>
		public static DataTable List()
		{
			string scmd = "SELECT * FROM Wf_biz_FireType ";
			
			DataTable dt;
			DbUtils.RunSelectCommand(scmd, Isolation.DefaultLocalTransaction, out dt);
			return dt;
		}
	}
}
