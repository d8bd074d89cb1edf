/*
 * Turns a process instance state, given as the enum or as its integer value, into display text.
 * Each of the six known states has its own pair of arguments for HRResource.GetResource, and any
 * other value throws.
 */
using System;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 请求动作类型的工具类
    /// </summary>
    public abstract class ProcessInstanceStateUtils
    {
        /// <summary>
        /// Each case returns whatever HRResource.GetResource gives for that state's text and key. A
        /// value outside the six cases reaches the default branch and throws instead of returning
        /// text.
        /// </summary>
        public static string ToString(ProcessInstanceState state)
        {
            switch (state)
            {
                case ProcessInstanceState.Active:
                    return HRResource.GetResource("激活", "009004025511");
                case ProcessInstanceState.Completed:
                    return HRResource.GetResource("已完成", "009004025414");
                case ProcessInstanceState.Initiated:
                    return HRResource.GetResource("已初始化", "009004025512");
                case ProcessInstanceState.Running:
                    return HRResource.GetResource("运行中", "009004025513");
                case ProcessInstanceState.Suspended:
                    return HRResource.GetResource("已挂起", "009004025416");
                case ProcessInstanceState.Terminated:
                    return HRResource.GetResource("已终止", "009004025514");
                default:
                    throw new Exception("TODO");
            }
        }

        /// <summary>
        /// The integer is cast without a range check, so a number matching none of the enum's
        /// members falls through to the throwing default branch.
        /// </summary>
        public static string ToString(int state)
        {
            return ToString((ProcessInstanceState)state);
        }
    }
}
