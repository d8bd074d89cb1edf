using System;

namespace Kingdee.ERP.HRMS.Form
{
    public enum IuputDataType
    {
        Date,
        Time,
        DateTime
    }
}
