using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    public class SynchronizeSalaryAffair
    {
        public void AddSalaryJobAfterAffair(SalarySyncJob job) { throw new NotImplementedException(); }
    }
}
