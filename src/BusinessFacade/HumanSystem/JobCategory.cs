using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class JobCategory
    {
        public string Name { get; set; }
    }
}
