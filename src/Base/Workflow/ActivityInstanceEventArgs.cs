/*
 * Serves as the argument type for activity-instance events, and it holds no data beyond what
 * EventArgs already has.
 */
using System;
using Kingdee.ERP.HRMS.Base.Workflow.Enactment;
using Kingdee.ERP.HRMS.Base.Workflow.Model;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 活动实例事件的参数
    /// </summary>
    public class ActivityInstanceEventArgs : EventArgs
    {
        /// <summary>
        /// 创建一个活动实例事件的参数
        /// </summary>
        public ActivityInstanceEventArgs() 
        {
        }

        /// <summary>
        /// 返回空的事件实例
        /// </summary>
        public static ActivityInstanceEventArgs Empty
        {
            get
            {
                // Each read of Empty builds a new instance, so callers never share one object
                // through this property.
                return new ActivityInstanceEventArgs();
            }
        }
    }
}
