using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public enum DiamissionSourceType
    {
        LZYY
    }
}
