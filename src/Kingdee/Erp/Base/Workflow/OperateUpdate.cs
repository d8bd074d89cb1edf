using System;
using System.Collections.Specialized;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>
    /// Writes the operations of workflow business objects (T_WF_Operate). A plain class: COM+ does
    /// not run under Mono; calls made inside a RunInTransaction join its transaction.
    /// </summary>
    public class OperateUpdate : IDisposable
    {
        /// <summary>Adds the operation the fields (Id, Name, Alias, Description, Sequence, OperateType, Url, MethodId, BizObjId) describe.</summary>
        public void Add(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("INSERT INTO T_WF_Operate (FName, FAlias, FDescription, FSequence, FOperateType, FUrl, FMethodID, FBizObjID, FID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                connInfo.ConnectionString, Parameters(listDictionary));
        }

        /// <summary>Writes the fields over those of the operation with the Id.</summary>
        public void Update(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("UPDATE T_WF_Operate SET FName = ?, FAlias = ?, FDescription = ?, FSequence = ?, FOperateType = ?, FUrl = ?, FMethodID = ?, FBizObjID = ? WHERE FID = ?",
                connInfo.ConnectionString, Parameters(listDictionary));
        }

        public void Delete(KDConnectionInfo connInfo, string id)
        {
            DbUtils.RunCommand("DELETE FROM T_WF_Operate WHERE FID = ?", connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FID", id, 36));
        }

        public void Dispose()
        {
        }

        /// <summary>The fields in the order of the UPDATE, the Id last.</summary>
        private static System.Data.IDbDataParameter[] Parameters(ListDictionary list)
        {
            return new System.Data.IDbDataParameter[] {
                DbUtils.MakeNVarCharInParam("FName", (string)list["Name"], 100),
                DbUtils.MakeNVarCharInParam("FAlias", (string)list["Alias"], 100),
                DbUtils.MakeNVarCharInParam("FDescription", (string)list["Description"], 255),
                DbUtils.MakeInt32InParam("FSequence", (int)list["Sequence"]),
                DbUtils.MakeInt32InParam("FOperateType", (int)list["OperateType"]),
                DbUtils.MakeNVarCharInParam("FUrl", (string)list["Url"], 255),
                DbUtils.MakeNVarCharInParam("FMethodID", (string)list["MethodId"], 36),
                DbUtils.MakeNVarCharInParam("FBizObjID", (string)list["BizObjId"], 36),
                DbUtils.MakeNVarCharInParam("FID", (string)list["Id"], 36) };
        }
    }
}
