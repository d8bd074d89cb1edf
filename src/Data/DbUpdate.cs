using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// Commands through an instance: the same binding and transaction rules as DbUtils.
	/// </summary>
	public class DbUpdate
	{
		public void RunCommand(string sql, params IDbDataParameter[] parameters)
		{
			DbUtils.RunCommand(sql, parameters);
		}
	}
}
