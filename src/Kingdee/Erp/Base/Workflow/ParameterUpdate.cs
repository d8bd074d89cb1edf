using System;
using System.Collections.Specialized;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>
    /// Writes the parameters of business-object methods (T_WF_Parameter; FParentID is the method).
    /// A plain class: COM+ does not run under Mono; calls made inside a RunInTransaction join its
    /// transaction.
    /// </summary>
    public class ParameterUpdate : IDisposable
    {
        /// <summary>Adds the parameter the fields (Id, Name, Alias, Description, Sequence, DataType, ParentId, InitValue, Mode) describe.</summary>
        public void Add(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("INSERT INTO T_WF_Parameter (FName, FAlias, FDescription, FSequence, FDataType, FParentID, FInitValue, FMode, FID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                connInfo.ConnectionString, Parameters(listDictionary));
        }

        public void Update(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("UPDATE T_WF_Parameter SET FName = ?, FAlias = ?, FDescription = ?, FSequence = ?, FDataType = ?, FParentID = ?, FInitValue = ?, FMode = ? WHERE FID = ?",
                connInfo.ConnectionString, Parameters(listDictionary));
        }

        /// <summary>Removes the parameters of the method parentId.</summary>
        public void Delete(KDConnectionInfo connInfo, string parentId)
        {
            DbUtils.RunCommand("DELETE FROM T_WF_Parameter WHERE FParentID = ?", connInfo.ConnectionString, DbUtils.MakeNVarCharInParam("FParentID", parentId, 36));
        }

        public void Dispose()
        {
        }

        private static System.Data.IDbDataParameter[] Parameters(ListDictionary list)
        {
            return new System.Data.IDbDataParameter[] {
                DbUtils.MakeNVarCharInParam("FName", (string)list["Name"], 255),
                DbUtils.MakeNVarCharInParam("FAlias", (string)list["Alias"], 255),
                DbUtils.MakeNVarCharInParam("FDescription", (string)list["Description"], 255),
                DbUtils.MakeInt32InParam("FSequence", (int)list["Sequence"]),
                DbUtils.MakeInt32InParam("FDataType", (int)list["DataType"]),
                DbUtils.MakeNVarCharInParam("FParentID", (string)list["ParentId"], 36),
                DbUtils.MakeNVarCharInParam("FInitValue", (string)list["InitValue"], 255),
                DbUtils.MakeInt32InParam("FMode", (int)list["Mode"]),
                DbUtils.MakeNVarCharInParam("FID", (string)list["Id"], 36) };
        }
    }
}
