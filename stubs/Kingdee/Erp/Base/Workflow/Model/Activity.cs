// Stand-in for Kingdee.Erp.Base.Workflow.Model.Activity of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Collections.Generic;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>An activity of an XPDL process: a tool (manual) activity, or a route (start, end, branch).</summary>
	public class Activity
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public ParticipantCollection Performers { get; set; }
		/// <summary>Implemented by a tool (Implementation/Tool): work for its performers.</summary>
		internal bool IsTool;
		/// <summary>The activities its transitions lead to.</summary>
		internal List<Activity> Next = new List<Activity>();
	}
}
