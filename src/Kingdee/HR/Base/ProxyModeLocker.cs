/*
 * Runs workflow operations as a delegate. The constructor loads the proxy record by id, builds a
 * WfProxyInfo from its agent and principal ids plus the assignment id, takes a lock shared by all
 * instances, and puts that proxy into WorkflowRuntime.WfProxy. Dispose clears the runtime proxy
 * and releases the lock. Used in a using block, this allows only one proxy mode at a time across
 * all instances.
 */
using System;
using System.Transactions;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.Erp.Base.Workflow;
using Kingdee.Erp.Base.Workflow.Common;
using Kingdee.ERP.HRMS.Data.OleDbWF;
using Kingdee.ERP.HRMS.Base.Workflow.Enactment;

namespace Kingdee.HR.Base
{
	public class ProxyModeLocker : IDisposable
	{
		#region init sync root
		private static readonly object SyncRoot = new object();	
		#endregion 
		IWfProxy wfProxy;

		public ProxyModeLocker(string proxyID,string assignmentID)
		{
			Kingdee.ERP.HRMS.Base.Workflow.Proxy proxy = new Kingdee.ERP.HRMS.Base.Workflow.Proxy();
			WfProxyInfo wfProxy = new WfProxyInfo();
			this.proxy = proxy.GetProxyInfo(new Guid(proxyID));         

			// Thrown before the lock is taken, so a missing proxy leaves nothing to release.
			if (this.proxy == null)
			{
				throw new Exception("Can not find proxy : " + proxyID);
			}

			wfProxy.AgentID=this.proxy.AgentID.ToString();
			wfProxy.PrincipalID=this.proxy.PrincipalID.ToString();
			wfProxy.AssignmentID=assignmentID;
			this.wfProxy = wfProxy;
           
			// Held from here until Dispose, so any other ProxyModeLocker blocks here until then.
			// Monitor requires Dispose to run on the same thread that entered.
			System.Threading.Monitor.Enter(SyncRoot);
			WorkflowRuntime.WfProxy=this.wfProxy;
        }
        public IWfProxy WFProxy
        {
            get
            {
                return wfProxy;
            }
        }

        private ProxyInfo proxy;
        public ProxyInfo Proxy
        {
            get { return proxy; }
        }

        #region IDisposable 成员

        public void Dispose()
        {
			// Cleared while the lock is still held, so the next holder starts without this proxy
			// in place.
			WorkflowRuntime.WfProxy=null;
			System.Threading.Monitor.Exit(SyncRoot);
        }

        #endregion
    }
}
