using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RCSystem
{
    public enum ReqAppStatus
    {
        Rejected,
        Approved
    }
}
