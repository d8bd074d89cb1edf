/*
 * Event arguments for process-instance events; Empty builds a new instance on each access.
 */
using System;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ProcessInstanceEventArgs:EventArgs
	{
		public ProcessInstanceEventArgs()
		{
		}

		public static ProcessInstanceEventArgs Empty
		{
			get { return new ProcessInstanceEventArgs(); }
		}
	}
}
