using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    /// <summary>
    /// An interview of an applicant for a position (a row of rec_interview), with the applicant's
    /// and the position's names; Save writes back the hiring result (hire date, status, date of
    /// taking up the post, hiring workflow state).
    /// </summary>
    public class InterView
    {
        /// <summary>Loads the interview; an unknown id throws ArgumentException.</summary>
        public InterView(Guid interviewId)
        {
            DataTable table;
            DbUtils.RunSelectCommand(@"SELECT i.*, a.FName AS ApplicantName, p.Name AS PositionName FROM rec_interview i
                LEFT JOIN rec_applicant a ON a.ID = i.FApplicantID
                LEFT JOIN ORG_Position p ON p.ID = i.FPositionID
                WHERE i.ID = ?", out table, DbUtils.MakeGuidInParam("ID", interviewId));
            if (table.Rows.Count == 0)
            {
                throw new ArgumentException("No interview with ID " + interviewId + ".", "interviewId");
            }
            DataRow row = table.Rows[0];
            ID = interviewId;
            ApplicantID = DbUtils.GetGuidValue(row["FApplicantID"]);
            ApplicantName = DbUtils.GetStringValue(row["ApplicantName"]);
            PositionID = DbUtils.GetGuidValue(row["FPositionID"]);
            PositionName = DbUtils.GetStringValue(row["PositionName"]);
            HireDate = DbUtils.GetDateTimeValue(row["FHireDate"]);
            Status = DbUtils.GetInt32Value(row["FStatus"]);
            ToPositionDate = DbUtils.GetDateTimeValue(row["FToPositionDate"]);
            EmploymentWorkflowStatus = (EmploymentWorkflowStatus)DbUtils.GetInt32Value(row["FEmploymentWorkflowStatus"]);
        }

        public string ApplicantName { get; set; }
        public Guid ID { get; set; }
        public Guid PositionID { get; set; }
        public string PositionName { get; set; }
        public Guid ApplicantID { get; set; }
        /// <summary>DateTime.MinValue when not hired.</summary>
        public DateTime HireDate { get; set; }
        /// <summary>The applicant's state after the interview (Kingdee.ERP.HRMS.Human.ApplicantStatus).</summary>
        public int Status { get; set; }
        public DateTime ToPositionDate { get; set; }
        public EmploymentWorkflowStatus EmploymentWorkflowStatus { get; set; }

        /// <summary>Writes the hiring result back (DateTime.MinValue as no date).</summary>
        public void Save()
        {
            DbUtils.RunCommand(@"UPDATE rec_interview SET FHireDate = ?, FStatus = ?, FToPositionDate = ?, FEmploymentWorkflowStatus = ?
                WHERE ID = ?",
                DbUtils.MakeInParam("", DbUtils.GetNullValue(HireDate)), DbUtils.MakeInt32InParam("FStatus", Status), DbUtils.MakeInParam("", DbUtils.GetNullValue(ToPositionDate)),
                DbUtils.MakeInt32InParam("FEmploymentWorkflowStatus", (int)EmploymentWorkflowStatus), DbUtils.MakeGuidInParam("ID", ID));
        }
    }
}
