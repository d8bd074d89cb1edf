using System;

namespace Kingdee.ERP.HRMS.Human
{
    public enum ApplicantStatus
    {
        hired,
        willingly
    }
}
