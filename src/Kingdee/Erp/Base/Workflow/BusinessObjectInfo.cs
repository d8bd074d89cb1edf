using System;
using System.Data;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    public class BusinessObjectInfo
    {
        /// <summary>The business object's row of T_WF_BusinessObject (no row when there is none).</summary>
        public static DataTable GetBusinessObject(KDConnectionInfo connInfo, string id)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM T_WF_BusinessObject WHERE FID = ?", connInfo.ConnectionString, out dt,
                DbUtils.MakeNVarCharInParam("FID", id, 36));
            return dt;
        }

        /// <summary>The business objects of a business type, by number.</summary>
        public static DataTable GetList(KDConnectionInfo connInfo, string businessTypeId)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM T_WF_BusinessObject WHERE FBusinessTypeID = ? ORDER BY FNumber", connInfo.ConnectionString, out dt,
                DbUtils.MakeNVarCharInParam("FBusinessTypeID", businessTypeId, 36));
            return dt;
        }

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
