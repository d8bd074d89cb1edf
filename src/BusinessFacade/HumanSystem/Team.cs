using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class Team
    {
        public Employee Principal { get; set; }
    }
}
