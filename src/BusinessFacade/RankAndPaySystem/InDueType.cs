using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.RankAndPaySystem
{
    public enum InDueType
    {
        Efficient
    }
}
