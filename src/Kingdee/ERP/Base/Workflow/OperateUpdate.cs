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
            DbUtils.RunCommand("INSERT INTO T_WF_Operate (FID, FName, FAlias, FDescription, FSequence, FOperateType, FUrl, FMethodID, FBizObjID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FID", (string)listDictionary["Id"], 36),
                DbUtils.MakeNVarCharInParam("FName", (string)listDictionary["Name"], 100),
                DbUtils.MakeNVarCharInParam("FAlias", (string)listDictionary["Alias"], 100),
                DbUtils.MakeNVarCharInParam("FDescription", (string)listDictionary["Description"], 255),
                DbUtils.MakeInt32InParam("FSequence", (int)listDictionary["Sequence"]),
                DbUtils.MakeInt32InParam("FOperateType", (int)listDictionary["OperateType"]),
                DbUtils.MakeNVarCharInParam("FUrl", (string)listDictionary["Url"], 255),
                DbUtils.MakeNVarCharInParam("FMethodID", (string)listDictionary["MethodId"], 36),
                DbUtils.MakeNVarCharInParam("FBizObjID", (string)listDictionary["BizObjId"], 36));
        }

        /// <summary>Writes the fields over those of the operation with the Id.</summary>
        public void Update(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("UPDATE T_WF_Operate SET FName = ?, FAlias = ?, FDescription = ?, FSequence = ?, FOperateType = ?, FUrl = ?, FMethodID = ?, FBizObjID = ? WHERE FID = ?",
                connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FName", (string)listDictionary["Name"], 100),
                DbUtils.MakeNVarCharInParam("FAlias", (string)listDictionary["Alias"], 100),
                DbUtils.MakeNVarCharInParam("FDescription", (string)listDictionary["Description"], 255),
                DbUtils.MakeInt32InParam("FSequence", (int)listDictionary["Sequence"]),
                DbUtils.MakeInt32InParam("FOperateType", (int)listDictionary["OperateType"]),
                DbUtils.MakeNVarCharInParam("FUrl", (string)listDictionary["Url"], 255),
                DbUtils.MakeNVarCharInParam("FMethodID", (string)listDictionary["MethodId"], 36),
                DbUtils.MakeNVarCharInParam("FBizObjID", (string)listDictionary["BizObjId"], 36),
                DbUtils.MakeNVarCharInParam("FID", (string)listDictionary["Id"], 36));
        }

        public void Delete(KDConnectionInfo connInfo, string id)
        {
            DbUtils.RunCommand("DELETE FROM T_WF_Operate WHERE FID = ?", connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FID", id, 36));
        }

        public void Dispose()
        {
        }
    }
}
