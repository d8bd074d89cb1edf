using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class JobLevel
    {
        public string Name { get; set; }
        public Guid ID { get; set; }
        public JobLevel(Guid guid) { throw new NotImplementedException(); }
        public Grade Grade { get; set; }
        public static bool Exists(Guid jobLevelId) { throw new NotImplementedException(); }
    }
}
