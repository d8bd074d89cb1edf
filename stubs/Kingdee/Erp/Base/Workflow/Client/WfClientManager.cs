// Stand-in for Kingdee.Erp.Base.Workflow.Client.WfClientManager of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Client
{
	public class WfClientManager
	{
		private readonly WfClient _client = new WfClient();

		public WfClient Client { get { return _client; } }
	}
}
