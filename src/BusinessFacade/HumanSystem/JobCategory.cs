using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    // The type of Job.Category (ORG_JobCategory); the code never names it, so the name is chosen here.
    public class JobCategory
    {
        public string Name { get; set; }
    }
}
