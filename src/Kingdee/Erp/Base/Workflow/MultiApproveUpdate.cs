/*
 * Inserts or overwrites T_WF_MultiApprove rows from a ListDictionary. It builds one parameter
 * array whose order fits both the INSERT column list and the UPDATE SET list, with FID last. Add
 * may create the id itself, while Update takes it from the ID field.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>
    /// Writes approval records (T_WF_MultiApprove) from the fields MultiApprove packs: ID, Name,
    /// Approver, ApproverId, BillId, Cause, ApproveDate, ApproveOpinion, IsRejected (1/0), Url,
    /// ActivityDefId, AgentID (a Guid).
    /// </summary>
    public class MultiApproveUpdate
    {
        /// <summary>Inserts the record; one without an ID gets a new one.</summary>
        public void Add(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            // A missing or null ID gets a fresh 36-character Guid string that fits FID; it is not
            // written back into the dictionary, so the caller cannot read it from there.
            string id = (string)listDictionary["ID"] ?? Guid.NewGuid().ToString();
            DbUtils.RunCommand(@"INSERT INTO T_WF_MultiApprove (FName, FApprover, FApproverId, FBillId, FCause, FApproveDate, FApproveOpinion,
                    FIsRejected, FUrl, FActivityDefId, FAgentID, FID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                connInfo.ConnectionString, Parameters(listDictionary, id));
        }

        /// <summary>
        /// Overwrites every column of the row whose FID equals the ID field.
        /// </summary>
        public void Update(KDConnectionInfo connInfo, ListDictionary listDictionary)
        {
            DbUtils.RunCommand(@"UPDATE T_WF_MultiApprove SET FName = ?, FApprover = ?, FApproverId = ?, FBillId = ?, FCause = ?, FApproveDate = ?,
                    FApproveOpinion = ?, FIsRejected = ?, FUrl = ?, FActivityDefId = ?, FAgentID = ? WHERE FID = ?",
                connInfo.ConnectionString, Parameters(listDictionary, (string)listDictionary["ID"]));
        }

        /// <summary>
        /// ApproveDate, ApproveOpinion, IsRejected and AgentID are unboxed, so each must be present
        /// as exactly a DateTime, int, int and Guid, or the cast throws before the command runs;
        /// the string fields may be absent.
        /// </summary>
        private static IDbDataParameter[] Parameters(ListDictionary list, string id)
        {
            return new IDbDataParameter[] {
                DbUtils.MakeNVarCharInParam("FName", (string)list["Name"], 255),
                DbUtils.MakeNVarCharInParam("FApprover", (string)list["Approver"], 255),
                DbUtils.MakeNVarCharInParam("FApproverId", (string)list["ApproverId"], 36),
                DbUtils.MakeNVarCharInParam("FBillId", (string)list["BillId"], 36),
                DbUtils.MakeNVarCharInParam("FCause", (string)list["Cause"], 2000),
                DbUtils.MakeDateTimeInParam("FApproveDate", (DateTime)list["ApproveDate"]),
                DbUtils.MakeInt32InParam("FApproveOpinion", (int)list["ApproveOpinion"]),
                DbUtils.MakeInt32InParam("FIsRejected", (int)list["IsRejected"]),
                DbUtils.MakeNVarCharInParam("FUrl", (string)list["Url"], 1000),
                DbUtils.MakeNVarCharInParam("FActivityDefId", (string)list["ActivityDefId"], 255),
                DbUtils.MakeGuidInParam("FAgentID", (Guid)list["AgentID"]),
                DbUtils.MakeNVarCharInParam("FID", id, 36) };
        }
    }
}
