using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// Queries through an instance: the same binding and transaction rules as DbUtils.
	/// </summary>
	public class DbInfo
	{
		public void RunSelectCommand(string sql, out DataTable table, params IDbDataParameter[] parameters)
		{
			DbUtils.RunSelectCommand(sql, out table, parameters);
		}

		public object RunScalarCommand(string sql, params IDbDataParameter[] parameters)
		{
			return DbUtils.RunScalarCommand(sql, parameters);
		}
	}
}
