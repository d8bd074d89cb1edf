using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.EvateSystem
{
    public class Evaluation
    {
        public Guid ID { get; set; }
        public Evaluation GetEvaluation(Guid evId) { throw new NotImplementedException(); }
        public Guid GetProcessInstanceId() { throw new NotImplementedException(); }
    }
}
