// Stand-in for Kingdee.Erp.Base.Workflow.Enactment.WfBusinessManager of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Kingdee.Erp.Base.Workflow.Enactment
{
	public class WfBusinessManager
	{
		/// <summary>
		/// The first tool activities after startActivity: its transitions are followed through route
		/// activities (start, branches) up to the first activities that are work for someone.
		/// </summary>
		public static void GetFirstToolActivity(Kingdee.Erp.Base.Workflow.Model.Activity startActivity, out ArrayList toolTyoeActivities)
		{
			toolTyoeActivities = new ArrayList();
			List<Model.Activity> seen = new List<Model.Activity>();
			Queue<Model.Activity> queue = new Queue<Model.Activity>(startActivity.Next);
			while (queue.Count > 0)
			{
				Model.Activity activity = queue.Dequeue();
				if (seen.Contains(activity))
					continue;
				seen.Add(activity);
				if (activity.IsTool)
					toolTyoeActivities.Add(activity);
				else
					foreach (Model.Activity next in activity.Next)
						queue.Enqueue(next);
			}
		}
	}
}
