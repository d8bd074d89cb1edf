/*
 * Maps each activity instance state to a localized display name through resource lookups.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;

    using Kingdee.ERP.HRMS.Common;
    using Kingdee.ERP.HRMS.Common.Utils;

	/// <summary>
	/// 步骤实例状态处理工具
	/// </summary>
	public class ActivityInstanceStateUtils
	{
		/// <summary>
		/// 获取步骤实例状态名称
		/// </summary>
		public static string GetActivityInstanceStateName(ActivityInstanceState state)
		{
			// Every named state has a case, so only a value cast from an undefined integer, such
			// as (ActivityInstanceState)7, reaches default and throws.
			switch (state)
			{
				case ActivityInstanceState.Active:
                    // Each case passes display text and a resource key to HRResource.GetResource.
                    return HRResource.GetResource("激活中", "009004025413");

                case ActivityInstanceState.Completed:
                    return HRResource.GetResource("已完成", "009004025414");

                case ActivityInstanceState.Inactive:
                    return HRResource.GetResource("未激活", "009004025415");

                case ActivityInstanceState.Suspended:
                    return HRResource.GetResource("已挂起", "009004025416");

				default:
					throw (new Exception("TODO"));
			}
		}
	}
}
