using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    /// <summary>An applicant (a row of rec_applicant).</summary>
    public class Applicant
    {
        /// <summary>One row of the applicant's facts: birthday, sex (its code), GraduateSchool, MainDiploma (its name), Speciality.</summary>
        public static DataTable GetApplicantAllInfo(System.Guid applicantID)
        {
            DataTable table;
            DbUtils.RunSelectCommand(@"SELECT a.FBirthday AS birthday, a.FSex AS sex, a.FGraduateSchool AS GraduateSchool,
                d.FName AS MainDiploma, a.FSpeciality AS Speciality
                FROM rec_applicant a LEFT JOIN rec_diploma d ON d.FID = a.FMainDiplomaID WHERE a.ID = ?",
                out table, DbUtils.MakeGuidInParam("ID", applicantID));
            return table;
        }

        public static Applicant GetApplicant(System.Guid applicantID)
        {
            return new Applicant(applicantID);
        }

        public string IDCard { get; set; }

        /// <summary>The schools, oldest first: BeginDate, EndDate (null: up to now), GraduateSchool, Speciality, Diploma.</summary>
        public static DataTable GetApplicantEduCourse(System.Guid applicantID)
        {
            DataTable table;
            DbUtils.RunSelectCommand(@"SELECT FBeginDate AS BeginDate, FEndDate AS EndDate, FGraduateSchool AS GraduateSchool,
                FSpeciality AS Speciality, FDiploma AS Diploma FROM rec_applicant_edu WHERE FApplicantID = ? ORDER BY FBeginDate",
                out table, DbUtils.MakeGuidInParam("FApplicantID", applicantID));
            return table;
        }

        /// <summary>The jobs, oldest first: BeginDate, EndDate (null: up to now), CompanyName, Position.</summary>
        public static DataTable GetApplicantWorkCourse(System.Guid applicantID)
        {
            DataTable table;
            DbUtils.RunSelectCommand(@"SELECT FBeginDate AS BeginDate, FEndDate AS EndDate, FCompanyName AS CompanyName,
                FPosition AS Position FROM rec_applicant_work WHERE FApplicantID = ? ORDER BY FBeginDate",
                out table, DbUtils.MakeGuidInParam("FApplicantID", applicantID));
            return table;
        }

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
        public static int GetMainDiplomaId(string diplomaName)
        {
            return DbUtils.GetInt32Value(DbUtils.RunScalarCommand("SELECT FID FROM rec_diploma WHERE FName = ?",
                DbUtils.MakeNVarCharInParam("FName", diplomaName, 100)), 0);
        }
    }
}
