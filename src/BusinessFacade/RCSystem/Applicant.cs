using System;
using System.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    public class Applicant
    {
        public static DataTable GetApplicantAllInfo(System.Guid applicantID) { throw new NotImplementedException(); }
        public static Applicant GetApplicant(System.Guid applicantID) { throw new NotImplementedException(); }
        public string IDCard { get; set; }
        public static DataTable GetApplicantEduCourse(System.Guid applicantID) { throw new NotImplementedException(); }
        public static DataTable GetApplicantWorkCourse(System.Guid applicantID) { throw new NotImplementedException(); }
        public Applicant(Guid applicantId) { throw new NotImplementedException(); }
        public string Sex { get; set; }
        public static int GetMainDiplomaId(string v) { throw new NotImplementedException(); }
    }
}
