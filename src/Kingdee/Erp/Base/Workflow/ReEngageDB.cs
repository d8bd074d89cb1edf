/*
 * One shared object, reached through Instance, serves these records.
 */
using System;
using System.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>The ReEngage records (wf_biz_reengageinfo); see BizRecordDB.</summary>
	public class ReEngageDB : BizRecordDB
	{
		private static readonly ReEngageDB instance = new ReEngageDB();

		/// <summary>
		/// Private, so instance stays the only object of this class.
		/// </summary>
		private ReEngageDB() : base("wf_biz_reengageinfo")
		{
		}

		public static ReEngageDB Instance
		{
			get { return instance; }
		}
	}
}
