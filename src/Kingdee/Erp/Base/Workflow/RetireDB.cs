using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>The retirement records (Wf_biz_RetireInfo); see BizRecordDB.</summary>
	public class RetireDB : BizRecordDB
	{
		private static readonly RetireDB instance = new RetireDB();

		private RetireDB() : base("Wf_biz_RetireInfo")
		{
		}

		public static RetireDB Instance
		{
			get { return instance; }
		}

		/// <summary>The date the employee retired (his latest effective retirement), DateTime.MinValue if he has not.</summary>
		public static DateTime GetEmployeeReitreDate(Guid emid)
		{
			return DbUtils.GetDateTimeValue(DbUtils.RunScalarCommand(
				"SELECT MAX(RetireDate) FROM Wf_biz_RetireInfo WHERE EM_ID = ? AND IsValidStatus = 1", DbUtils.MakeGuidInParam("", emid)));
		}
	}
}
