using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class Company
    {
        public Guid ID { get; set; }
    }
}
