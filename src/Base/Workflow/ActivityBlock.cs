/*
 * Holds an activity's ID, name and description as public fields that callers read and write
 * directly; the class has no methods of its own beyond its parameterless constructor.
 */
using System;

using Kingdee.ERP.HRMS.ERPSystem;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.Base.Workflow.Definition;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 同级协办
    /// </summary>
    public class ActivityBlock
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        public Guid Id;

        /// <summary>
        /// 活动名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 活动说明
        /// </summary>
        public string Description;

        public ActivityBlock()
        {
            throw new WorkflowException("To be supplied.");
        }
    }
}
