using System;
using System.Data;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    public class BusinessObjectInfo
    {
        public static DataTable GetBusinessObject(KDConnectionInfo connInfo, string id) { throw new NotImplementedException(); }
        public static DataTable GetList(KDConnectionInfo connInfo, string businessTypeId) { throw new NotImplementedException(); }
        /// <summary>Whether a business object stands on this dictionary table.</summary>
        public static bool IsExist(KDConnectionInfo connInfo, string tableId)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT FID FROM T_WF_BusinessObject WHERE FRelativeTable = ?", connInfo.ConnectionString, out dt,
                DbUtils.MakeNVarCharInParam("FRelativeTable", tableId, 36));
            return dt.Rows.Count > 0;
        }
    }
}
