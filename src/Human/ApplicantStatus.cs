using System;

namespace Kingdee.ERP.HRMS.Human
{
    /// <summary>
    /// An applicant's state after an interview (rec_interview.FStatus): willingly, still wanted (the
    /// hiring workflow did not pass); hired, the hiring was approved. 0 is left for an interview
    /// without a result.
    /// </summary>
    public enum ApplicantStatus
    {
        hired = 2,
        willingly = 1
    }
}
