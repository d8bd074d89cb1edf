/*
 * Reads a condition's Guid id and its expression text from a row's Id and Express columns through
 * DbUtils.GetValue, and keeps both in private fields that no other member reads.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class Condition
	{
        #region 字段
        private Guid _id;
        private string _express;
        #endregion

        public Condition(DataRow dataRow)
		{
			DbUtils.GetValue(dataRow,"Id",out this._id);
			DbUtils.GetValue(dataRow,"Express",out this._express);
        }
    }
}
