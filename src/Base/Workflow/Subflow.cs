/*
 * A Subflow activity that reports ActivityType.Subflow as its type and carries a public
 * ExcutionType field.
 */
using System;

using Kingdee.ERP.HRMS.Base.Workflow;

namespace Kingdee.ERP.HRMS.Base.Workflow{
	public class Subflow : Activity {
		public ExcutionType ExcutionType;
    
		public Subflow() {
			throw new WorkflowException("To be supplied.");
		}

		public override ActivityType Type {
			get {
				return ActivityType.Subflow;
			}
		}
	}
}
