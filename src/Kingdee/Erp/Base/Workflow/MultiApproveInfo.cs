/*
 * Reads T_WF_MultiApprove rows by record id, by bill, or by bill and activity, returning bill
 * lists in FApproveDate order. It also checks whether a record is a given approver's rejection.
 * Each query passes its values as NVarChar parameters of 36 or 255 characters, and the overloads
 * without a KDConnectionInfo call DbUtils without a connection string.
 */
using System;
using System.Data;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
    /// <summary>Reads the approval records of bills (T_WF_MultiApprove), oldest first.</summary>
    public class MultiApproveInfo
    {
        /// <summary>The record's row; null when there is none.</summary>
        public DataRow GetMultiApprove(KDConnectionInfo connInfo, string id)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM T_WF_MultiApprove WHERE FID = ?", connInfo.ConnectionString, out dt,
                DbUtils.MakeNVarCharInParam("FID", id, 36));
            // Only the first row is returned, even if more than one matched the id.
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        public DataSet GetList(KDConnectionInfo connInfo, string billId)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM T_WF_MultiApprove WHERE FBillId = ? ORDER BY FApproveDate", connInfo.ConnectionString, out dt,
                DbUtils.MakeNVarCharInParam("FBillId", billId, 36));
            // The connection overload returns the table wrapped in a new DataSet, as that set's
            // only table.
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        public DataTable GetList(string billId)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT * FROM T_WF_MultiApprove WHERE FBillId = ? ORDER BY FApproveDate", out dt,
                DbUtils.MakeNVarCharInParam("FBillId", billId, 36));
            return dt;
        }

        /// <summary>The bill's records made at the given activities.</summary>
        public DataTable GetList(string billId, string[] activities)
        {
            IDbDataParameter[] parameters = new IDbDataParameter[activities.Length + 1];
            parameters[0] = DbUtils.MakeNVarCharInParam("FBillId", billId, 36);
            // Builds one marker per activity: three activities give "?, ?, ?" and four parameters,
            // with the bill id first to match the first ?.
            string markers = "";
            for (int i = 0; i < activities.Length; i++)
            {
                markers += (i == 0 ? "?" : ", ?");
                parameters[i + 1] = DbUtils.MakeNVarCharInParam("FActivityDefId", activities[i], 255);
            }
            DataTable dt;
            // An empty activities array leaves markers empty, so the filter becomes 1 = 0 and no
            // rows come back instead of an invalid IN ().
            DbUtils.RunSelectCommand("SELECT * FROM T_WF_MultiApprove WHERE FBillId = ? AND " + (markers == "" ? "1 = 0" : "FActivityDefId IN (" + markers + ")")
                + " ORDER BY FApproveDate", out dt, parameters);
            return dt;
        }

        /// <summary>
        /// The id of the approval messageId (a record id) if it is a rejection the approver made on
        /// the bill, with its opinion; null and 0 when it is not.
        /// </summary>
        public string GetMultiApproveInfo(KDConnectionInfo connInfo, string billId, string messageId, string approverId, out int opinion)
        {
            DataTable dt;
            DbUtils.RunSelectCommand("SELECT FID, FApproveOpinion FROM T_WF_MultiApprove WHERE FBillId = ? AND FID = ? AND FApproverId = ? AND FIsRejected = 1",
                connInfo.ConnectionString, out dt,
                DbUtils.MakeNVarCharInParam("FBillId", billId, 36),
                DbUtils.MakeNVarCharInParam("FID", messageId, 36),
                DbUtils.MakeNVarCharInParam("FApproverId", approverId, 36));
            // Both out values come from the one matching row; with no row the opinion is 0 and the
            // id is null.
            opinion = dt.Rows.Count == 0 ? 0 : Convert.ToInt32(dt.Rows[0]["FApproveOpinion"]);
            return dt.Rows.Count == 0 ? null : dt.Rows[0]["FID"].ToString();
        }
    }
}
