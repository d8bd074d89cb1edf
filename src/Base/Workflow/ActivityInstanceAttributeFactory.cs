/*
 * Keeps one lazily created instance of an empty class, reachable only through the static Instance
 * property because the constructor is private.
 */
using Kingdee.ERP.HRMS.Business.DataEntity;
using Kingdee.ERP.HRMS.Base.Workflow.DA;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ActivityInstanceAttributeFactory
    {
        private static ActivityInstanceAttributeFactory _instance;
        private ActivityInstanceAttributeFactory() { }
        public static ActivityInstanceAttributeFactory Instance { 
            get {
                // The first read creates the instance, and every later read returns that same
                // object.
                if (_instance == null) {
                    _instance = new ActivityInstanceAttributeFactory();
                }
                return _instance;
            }
        }
    }
}
