using System;

namespace Kingdee.ERP.HRMS.Common
{
    public enum ActivityState
    {
        NotActive,
        Accept
    }
}
