/*
 * Declares an empty class whose only member is a public parameterless constructor. It holds no
 * state and does no work.
 */
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Xml;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.BOS.Core.Domain;
using Kingdee.BOS.SystemFramework;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class WorkflowDomain
    {
        public WorkflowDomain()
        {

        }
    }
}
