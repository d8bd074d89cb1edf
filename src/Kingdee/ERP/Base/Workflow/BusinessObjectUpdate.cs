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
            DbUtils.RunCommand("INSERT INTO T_WF_BusinessObject (FID, FNumber, FName, FAlias, FRelativeTable, FFullClassName, FAssemblyName, FBusinessTypeID, FIsSysData) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FID", (string)listDictionary["Id"], 36),
                DbUtils.MakeNVarCharInParam("FNumber", (string)listDictionary["Code"], 100),
                DbUtils.MakeNVarCharInParam("FName", (string)listDictionary["Name"], 100),
                DbUtils.MakeNVarCharInParam("FAlias", (string)listDictionary["Alias"], 100),
                DbUtils.MakeNVarCharInParam("FRelativeTable", (string)listDictionary["Table"], 100),
                DbUtils.MakeNVarCharInParam("FFullClassName", (string)listDictionary["ClassName"], 255),
                DbUtils.MakeNVarCharInParam("FAssemblyName", (string)listDictionary["AssemblyName"], 255),
                DbUtils.MakeNVarCharInParam("FBusinessTypeID", (string)listDictionary["BusinessTypeID"], 36),
                DbUtils.MakeInt32InParam("FIsSysData", (int)listDictionary["IsSysData"]));
        }

        /// <summary>Writes the fields over those of the business object with the Id.</summary>
        public void Update(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand("UPDATE T_WF_BusinessObject SET FNumber = ?, FName = ?, FAlias = ?, FRelativeTable = ?, FFullClassName = ?, FAssemblyName = ?, FBusinessTypeID = ?, FIsSysData = ? WHERE FID = ?",
                connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FNumber", (string)listDictionary["Code"], 100),
                DbUtils.MakeNVarCharInParam("FName", (string)listDictionary["Name"], 100),
                DbUtils.MakeNVarCharInParam("FAlias", (string)listDictionary["Alias"], 100),
                DbUtils.MakeNVarCharInParam("FRelativeTable", (string)listDictionary["Table"], 100),
                DbUtils.MakeNVarCharInParam("FFullClassName", (string)listDictionary["ClassName"], 255),
                DbUtils.MakeNVarCharInParam("FAssemblyName", (string)listDictionary["AssemblyName"], 255),
                DbUtils.MakeNVarCharInParam("FBusinessTypeID", (string)listDictionary["BusinessTypeID"], 36),
                DbUtils.MakeInt32InParam("FIsSysData", (int)listDictionary["IsSysData"]),
                DbUtils.MakeNVarCharInParam("FID", (string)listDictionary["Id"], 36));
        }

        public void Delete(KDConnectionInfo connInfo, string id)
        {
            DbUtils.RunCommand("DELETE FROM T_WF_BusinessObject WHERE FID = ?", connInfo.ConnectionString,
                DbUtils.MakeNVarCharInParam("FID", id, 36));
        }

        public void Dispose()
        {
        }
    }
}
