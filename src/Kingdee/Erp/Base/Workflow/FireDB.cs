/*
 * Holds the single FireDB, a BizRecordDB on Wf_biz_FireInfo, built once in a static field and
 * reached through Instance.
 */
using System;
using System.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>The Fire records (Wf_biz_FireInfo); see BizRecordDB.</summary>
	public class FireDB : BizRecordDB
	{
		private static readonly FireDB instance = new FireDB();

		private FireDB() : base("Wf_biz_FireInfo")
		{
		}

		public static FireDB Instance
		{
			get { return instance; }
		}
	}
}
