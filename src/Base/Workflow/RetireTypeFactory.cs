/*
 * Reads all rows of Wf_biz_RetireType through a new DbInfo and returns them as a DataTable.
 */
using Kingdee.ERP.HRMS.BaseTreeEntity;
using Kingdee.ERP.HRMS.Base.Workflow.Enactment;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

using System.Data;
using System.Web.UI.WebControls;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 退休类别处理类
	/// </summary>
	public class RetireTypeFactory
	{
		public RetireTypeFactory(){}
		public static DataTable List()
		{
			string strSQL = "SELECT * FROM Wf_biz_RetireType";
			DbInfo _db = new DbInfo();
			DataTable dt;
			// RunSelectCommand fills the table through its out parameter.
			_db.RunSelectCommand(strSQL,out dt);
			return dt;
		}

	}
}
