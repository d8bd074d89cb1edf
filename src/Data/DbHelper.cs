using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// Commands with an explicit command type; the same binding and transaction rules as DbUtils.
	/// </summary>
	public static class DbHelper
	{
		public static void RunCommand(string sql, params IDbDataParameter[] parameters)
		{
			DbUtils.RunCommand(sql, parameters);
		}

		public static void RunCommand(CommandType commandType, string sql, params IDbDataParameter[] parameters)
		{
			if (commandType == CommandType.StoredProcedure)
				DbUtils.RunStoredProcedure(sql, parameters);
			else
				DbUtils.RunCommand(sql, parameters);
		}

		public static void RunStoredProcedure(string procedureName, params IDbDataParameter[] parameters)
		{
			DbUtils.RunStoredProcedure(procedureName, parameters);
		}
	}
}
