using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    /// <summary>An applicant (a row of rec_applicant).</summary>
    public class Applicant
    {
        public static DataTable GetApplicantAllInfo(System.Guid applicantID) { throw new NotImplementedException(); }
        public static Applicant GetApplicant(System.Guid applicantID) { throw new NotImplementedException(); }
        public string IDCard { get; set; }
        public static DataTable GetApplicantEduCourse(System.Guid applicantID) { throw new NotImplementedException(); }
        public static DataTable GetApplicantWorkCourse(System.Guid applicantID) { throw new NotImplementedException(); }

        /// <summary>Loads the applicant; an unknown id throws ArgumentException.</summary>
        public Applicant(Guid applicantId)
        {
            DataTable table;
            DbUtils.RunSelectCommand("SELECT * FROM rec_applicant WHERE ID = ?", out table, DbUtils.MakeGuidInParam("ID", applicantId));
            if (table.Rows.Count == 0)
            {
                throw new ArgumentException("No applicant with ID " + applicantId + ".", "applicantId");
            }
            IDCard = DbUtils.GetStringValue(table.Rows[0]["FIDCard"]);
            Sex = DbUtils.GetStringValue(table.Rows[0]["FSex"]);
        }

        /// <summary>The sex code as text (as HM_Employees.Sex), "" when not given.</summary>
        public string Sex { get; set; }

        /// <summary>The id of the diploma (rec_diploma) with this name; 0 for none or an unknown name.</summary>
        public static int GetMainDiplomaId(string v)
        {
            return DbUtils.GetInt32Value(DbUtils.RunScalarCommand("SELECT FID FROM rec_diploma WHERE FName = ?",
                DbUtils.MakeNVarCharInParam("FName", v, 100)), 0);
        }
    }
}
