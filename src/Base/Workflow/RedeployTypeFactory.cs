/*
 * Reads every row and column of the Wf_biz_RedeployType table into a DataTable, using a fresh
 * DbInfo for each call.
 */
using System.Collections.Generic;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class RedeployTypeFactory
    {
        public RedeployTypeFactory()
        {
        }

        public static DataTable List()
        {
            DbInfo info;
            string sql = "SELECT * FROM Wf_biz_RedeployType ";
            info = new DbInfo();
            DataTable dt;
            info.RunSelectCommand(sql, out dt);
            return dt;
        }
    }

}
