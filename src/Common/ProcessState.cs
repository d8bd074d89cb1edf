using System;

namespace Kingdee.ERP.HRMS.Common
{
    public enum ProcessState
    {
        Enabled
    }
}
