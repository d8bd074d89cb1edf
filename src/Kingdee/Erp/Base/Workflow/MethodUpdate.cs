/*
 * Inserts, overwrites and deletes rows of T_WF_Method keyed by FID. It turns a ListDictionary of
 * method fields into parameters whose order fits both the INSERT and the UPDATE, with FID last.
 * Each call runs one command on the given connection string, and Dispose does nothing.
 */
using System;
using System.Collections.Specialized;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>
    /// Writes the methods of workflow business objects (T_WF_Method). A plain class: COM+ does not
    /// run under Mono; calls made inside a RunInTransaction join its transaction.
    /// </summary>
    public class MethodUpdate : IDisposable
    {
        /// <summary>Adds the method the fields (Id, Name, Alias, Description, Sequence, Static, ReturnType) describe.</summary>
        public void Add(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            // Id, Name, Alias and Description must be strings or absent, and Sequence, Static and
            // ReturnType must be boxed ints; a missing int key makes the unboxing cast throw
            // before any SQL runs.
            DbUtils.RunCommand("INSERT INTO T_WF_Method (FName, FAlias, FDescription, FSequence, FIsStatic, FReturnType, FID) VALUES (?, ?, ?, ?, ?, ?, ?)",
                connInfo.ConnectionString, Parameters(listDictionary));
        }

        /// <summary>
        /// Rewrites every column but FID of the row whose FID equals the Id entry; if no row
        /// matches, nothing changes.
        /// </summary>
        public void Update(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("UPDATE T_WF_Method SET FName = ?, FAlias = ?, FDescription = ?, FSequence = ?, FIsStatic = ?, FReturnType = ? WHERE FID = ?",
                connInfo.ConnectionString, Parameters(listDictionary));
        }

        public void Delete(KDConnectionInfo connInfo, string id)
        {
            DbUtils.RunCommand("DELETE FROM T_WF_Method WHERE FID = ?", connInfo.ConnectionString, DbUtils.MakeNVarCharInParam("FID", id, 36));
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
                DbUtils.MakeInt32InParam("FIsStatic", (int)list["Static"]),
                DbUtils.MakeInt32InParam("FReturnType", (int)list["ReturnType"]),
                DbUtils.MakeNVarCharInParam("FID", (string)list["Id"], 36) };
        }
    }
}
