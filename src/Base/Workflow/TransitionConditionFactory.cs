using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class TransitionConditionFactory
    {
        public static TransitionConditionFactory Instance { get; set; }
        public DataTable SchemaTable { get; set; }
        public TransitionConditionCollection GetTransitionConditionList(Transition transition) { throw new NotImplementedException(); }
    }
}
