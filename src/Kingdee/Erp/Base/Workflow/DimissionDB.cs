/*
 * Gives one shared BizRecordDB instance bound to the Wf_biz_DimissionInfo table; the private
 * constructor keeps it the only one.
 */
using System;
using System.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>The Dimission records (Wf_biz_DimissionInfo); see BizRecordDB.</summary>
	public class DimissionDB : BizRecordDB
	{
		private static readonly DimissionDB instance = new DimissionDB();

		private DimissionDB() : base("Wf_biz_DimissionInfo")
		{
		}

		public static DimissionDB Instance
		{
			get { return instance; }
		}
	}
}
