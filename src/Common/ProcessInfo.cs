using System;
using System.Data;
using Kingdee.BOS.SystemFramework;

namespace Kingdee.ERP.HRMS.Common
{
    public class ProcessInfo
    {
        public string GetProcDefXml(KDConnectionInfo connInfo, string sID) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public bool GetPublishStatus(KDConnectionInfo connInfo, string sProcessId) { throw new NotImplementedException(); }
        public static DataTable GetProcessDef(KDConnectionInfo connInfo, string processDefId) { throw new NotImplementedException(); }
        public static DataSet GetList(KDConnectionInfo connInfo, string sFilter, string sSort) { throw new NotImplementedException(); }
        public int GetRows(KDConnectionInfo connInfo, string sFilter, string sSort) { throw new NotImplementedException(); }
        public string GetProcessID(KDConnectionInfo connInfo, string serverID, string userID) { throw new NotImplementedException(); }
        public bool IsNeedUpgrade(KDConnectionInfo connInfo) { throw new NotImplementedException(); }
        public bool IsNeedPublishOneStep(KDConnectionInfo connInfo) { throw new NotImplementedException(); }
        public bool IsNeedUpdateDocumentHashCode(KDConnectionInfo connInfo, int workFlowVersionNO) { throw new NotImplementedException(); }
        public static bool IsExistSameName(string name) { throw new NotImplementedException(); }
        public static bool IsExistSameCode(string code) { throw new NotImplementedException(); }
        public static bool IsExistedProcessInstance(Guid processID) { throw new NotImplementedException(); }
        /// <summary>The definitions (t_wf_DefProcess rows, FName among them) of the given ids, oldest first.</summary>
        public static DataTable GetProcessByIDsOrderByCreateDate(Guid[] guids)
        {
            DataTable table;
            Kingdee.ERP.HRMS.Data.DbUtils.RunSelectCommand(
                "SELECT * FROM t_wf_DefProcess WHERE FProcessID IN (" + string.Join(", ", Array.ConvertAll(guids, g => "?")) + ") ORDER BY FCreateDate",
                out table, Array.ConvertAll(guids, g => Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("", g)));
            return table;
        }
    }
}
