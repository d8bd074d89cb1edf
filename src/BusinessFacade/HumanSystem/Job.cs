using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class Job
    {
        public Guid ID { get; set; }
        public Job(Guid ownerId) { throw new NotImplementedException(); }
        public string Name { get; set; }
        public JobCategory Category { get; set; }
    }
}
