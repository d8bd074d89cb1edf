using System;
using System.Collections.Specialized;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>
    /// Writes the workflow business objects (T_WF_BusinessObject). A plain class: COM+ does not run
    /// under Mono; calls made inside a RunInTransaction join its transaction.
    /// </summary>
    public class BusinessObjectUpdate : IDisposable
    {
        /// <summary>Adds the business object the fields (Id, Code, Name, Alias, Table, ClassName, AssemblyName, BusinessTypeID, IsSysData) describe.</summary>
        public void Add(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("INSERT INTO T_WF_BusinessObject (FNumber, FName, FAlias, FRelativeTable, FFullClassName, FAssemblyName, FBusinessTypeID, FIsSysData, FID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                connInfo.ConnectionString, Parameters(listDictionary));
        }

        /// <summary>Writes the fields over those of the business object with the Id.</summary>
        public void Update(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("UPDATE T_WF_BusinessObject SET FNumber = ?, FName = ?, FAlias = ?, FRelativeTable = ?, FFullClassName = ?, FAssemblyName = ?, FBusinessTypeID = ?, FIsSysData = ? WHERE FID = ?",
                connInfo.ConnectionString, Parameters(listDictionary));
        }

        public void Delete(KDConnectionInfo connInfo, string id)
        {
            DbUtils.RunCommand("DELETE FROM T_WF_BusinessObject WHERE FID = ?", connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FID", id, 36));
        }

        public void Dispose()
        {
        }

        /// <summary>The fields in the order of the UPDATE, the Id last.</summary>
        private static System.Data.IDbDataParameter[] Parameters(ListDictionary list)
        {
            return new System.Data.IDbDataParameter[] {
                DbUtils.MakeNVarCharInParam("FNumber", (string)list["Code"], 100),
                DbUtils.MakeNVarCharInParam("FName", (string)list["Name"], 100),
                DbUtils.MakeNVarCharInParam("FAlias", (string)list["Alias"], 100),
                DbUtils.MakeNVarCharInParam("FRelativeTable", (string)list["Table"], 100),
                DbUtils.MakeNVarCharInParam("FFullClassName", (string)list["ClassName"], 255),
                DbUtils.MakeNVarCharInParam("FAssemblyName", (string)list["AssemblyName"], 255),
                DbUtils.MakeNVarCharInParam("FBusinessTypeID", (string)list["BusinessTypeID"], 36),
                DbUtils.MakeInt32InParam("FIsSysData", (int)list["IsSysData"]),
                DbUtils.MakeNVarCharInParam("FID", (string)list["Id"], 36) };
        }
    }
}
