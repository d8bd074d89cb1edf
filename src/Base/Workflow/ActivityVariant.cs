/*
 * Adds an activity id, read from the row's ActivityId column, to the row-backed Variant base.
 */
using System;
using System.Data;

using Kingdee.ERP.HRMS.Data;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ActivityVariant:Variant
    {
        public Guid ActivityId;

        public ActivityVariant(DataRow dataRow)
            :base(dataRow)
        {
            DbUtils.GetValue(dataRow, "ActivityId", out this.ActivityId);

        }
        public Activity Activity
        {
            get
            {
                // Looks the activity up through the ActivityFactory singleton on every access, and
                // nothing is cached here.
                return Kingdee.ERP.HRMS.Base.Workflow.ActivityFactory.Instance.GetActivity(ActivityId);
            }
        }

    }
}
