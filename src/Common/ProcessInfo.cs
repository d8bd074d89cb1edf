using System;
using System.Data;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Common
{
    /// <summary>
    /// Reads the definitions of the XPDL engine (t_wf_DefProcess), on the connection a
    /// KDConnectionInfo names or, for the static lookups without one, the module's own.
    /// </summary>
    public class ProcessInfo : IDisposable
    {
        /// <summary>The definition's XPDL; null when there is no such definition.</summary>
        public string GetProcDefXml(KDConnectionInfo connInfo, string sID)
        {
            DataTable dt = GetProcessDef(connInfo, sID);
            return dt.Rows.Count == 0 || dt.Rows[0]["FProcessXml"] is DBNull ? null : dt.Rows[0]["FProcessXml"].ToString();
        }

        public void Dispose()
        {
        }

        /// <summary>Whether the definition is published (FPublishStatus 1).</summary>
        public bool GetPublishStatus(KDConnectionInfo connInfo, string sProcessId)
        {
            DataTable dt = GetProcessDef(connInfo, sProcessId);
            return dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0]["FPublishStatus"]) == 1;
        }

        /// <summary>The definition's row (no row when there is none).</summary>
        public static DataTable GetProcessDef(KDConnectionInfo connInfo, string processDefId)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM t_wf_DefProcess WHERE FProcessID = ?", connInfo.ConnectionString, out dt,
                DbUtils.MakeNVarCharInParam("FProcessID", processDefId, 255));
            return dt;
        }

        /// <summary>The definitions; sFilter is a WHERE condition and sSort an ORDER BY list, each may be empty.</summary>
        public static DataSet GetList(KDConnectionInfo connInfo, string sFilter, string sSort)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM t_wf_DefProcess" + Where(sFilter) + (string.IsNullOrEmpty(sSort) ? "" : " ORDER BY " + sSort),
                connInfo.ConnectionString, out dt);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>How many definitions the filter (a WHERE condition, may be empty) lets through.</summary>
        public int GetRows(KDConnectionInfo connInfo, string sFilter, string sSort)
        {
            return Count(connInfo, "SELECT COUNT(*) FROM t_wf_DefProcess" + Where(sFilter));
        }

        /// <summary>The first process of the service that the owner (an employee id) may start; "" when none.</summary>
        public string GetProcessID(KDConnectionInfo connInfo, string serverID, string userID)
        {
            DataTable dt = Kingdee.Erp.Base.Workflow.ServiceDB.GetOwnedProcess(serverID, userID, false);
            return dt == null ? "" : dt.Rows[0]["FProcessID"].ToString();
        }

        /// <summary>
        /// Whether a definition still holds workflow XML of the old engine (a document that is no
        /// XPDL package) and has to be upgraded before processes may start.
        /// </summary>
        public bool IsNeedUpgrade(KDConnectionInfo connInfo)
        {
            return Count(connInfo, "SELECT COUNT(*) FROM t_wf_DefProcess WHERE FProcessXml IS NOT NULL AND FProcessXml <> '' AND FProcessXml NOT LIKE '%<Package%'") > 0;
        }

        /// <summary>
        /// Whether a built-in service that uses workflow has no built-in definition (BuiltIn = 1) in the
        /// XPDL engine yet, so that its one-step process must still be published.
        /// </summary>
        public bool IsNeedPublishOneStep(KDConnectionInfo connInfo)
        {
            return Count(connInfo, @"SELECT COUNT(*) FROM HRMS_Services s WHERE s.FTopClassID = 40 AND s.IsBuildIn = 1 AND s.IsUseWorkflow <> 0
                AND NOT EXISTS (SELECT * FROM t_wf_DefProcess d WHERE d.FServiceID = s.Id AND d.BuiltIn = 1)") > 0;
        }

        /// <summary>Whether a definition was written with an older XML version than workFlowVersionNO (FSystemVersion).</summary>
        public bool IsNeedUpdateDocumentHashCode(KDConnectionInfo connInfo, int workFlowVersionNO)
        {
            return Count(connInfo, "SELECT COUNT(*) FROM t_wf_DefProcess WHERE FSystemVersion < ?", DbUtils.MakeInt32InParam("version", workFlowVersionNO)) > 0;
        }

        public static bool IsExistSameName(string name)
        {
            return Count(null, "SELECT COUNT(*) FROM t_wf_DefProcess WHERE FName = ?", DbUtils.MakeNVarCharInParam("FName", name, 255)) > 0;
        }

        public static bool IsExistSameCode(string code)
        {
            return Count(null, "SELECT COUNT(*) FROM t_wf_DefProcess WHERE FCode = ?", DbUtils.MakeNVarCharInParam("FCode", code, 255)) > 0;
        }

        /// <summary>Whether the engine keeps an instance of the definition (t_wf_runobject).</summary>
        public static bool IsExistedProcessInstance(Guid processID)
        {
            return Count(null, "SELECT COUNT(*) FROM t_wf_runobject WHERE FProcessID = ?", DbUtils.MakeNVarCharInParam("FProcessID", processID.ToString(), 255)) > 0;
        }

        /// <summary>The definitions (t_wf_DefProcess rows, FName among them) of the given ids, oldest first.</summary>
        public static DataTable GetProcessByIDsOrderByCreateDate(Guid[] guids)
        {
            DataTable table;
            Kingdee.ERP.HRMS.Data.DbUtils.RunSelectCommand(
                "SELECT * FROM t_wf_DefProcess WHERE FProcessID IN (" + string.Join(", ", Array.ConvertAll(guids, g => "?")) + ") ORDER BY FCreateDate",
                out table, Array.ConvertAll(guids, g => Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("", g)));
            return table;
        }

        private static string Where(string filter)
        {
            return string.IsNullOrEmpty(filter) ? "" : " WHERE " + filter;
        }

        private static int Count(KDConnectionInfo connInfo, string sql, params System.Data.IDbDataParameter[] parameters)
        {
            DataTable dt;
            DbUtils.RunSelectCommand(sql, connInfo == null ? DbUtils.ConnectionString : connInfo.ConnectionString, out dt, parameters);
            return Convert.ToInt32(dt.Rows[0][0]);
        }
    }
}
