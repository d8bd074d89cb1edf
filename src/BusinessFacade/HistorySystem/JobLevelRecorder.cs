using System;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    public class JobLevelRecorder
    {
        public Guid OperatorID { get; set; }
        public void StopJobLevel(Employee employee, string remark, DateTime fireDate) { throw new NotImplementedException(); }
        public void Record() { throw new NotImplementedException(); }
        public string CurrentLanguage { get; set; }
        public void StartJobLevel(Employee e, string jobName, string jobLevelAName, DateTime inJlDate, string jobCategoryName, string jobSystem, string jobLevelRangeName) { throw new NotImplementedException(); }
    }
}
