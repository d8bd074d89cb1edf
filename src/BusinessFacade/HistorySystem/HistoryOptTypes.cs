using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    public enum HistoryOptTypes
    {
        UnToIn
    }
}
