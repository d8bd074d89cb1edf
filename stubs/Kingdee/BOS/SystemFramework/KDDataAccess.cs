// Stand-in for the platform's data-access layer (Kingdee.BOS.SystemFramework): queries on the connection a
// KDConnectionInfo names, through the module's data layer (the same database and SQL Server rewriter).
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.BOS.SystemFramework
{
	public class KDDataAccess
	{
		public static DataTable GetTable(KDConnectionInfo connectionInfo, string sql)
		{
			return DbUtils.Select(connectionInfo.ConnectionString, Isolation.None, sql, new IDbDataParameter[0]);
		}

		/// <summary>The parameter binds by its name (@Name in the SQL).</summary>
		public static DataTable GetTable(KDConnectionInfo connectionInfo, string sql, KDParameter parameter)
		{
			return DbUtils.Select(connectionInfo.ConnectionString, Isolation.None, sql, new IDbDataParameter[] { parameter.Parameter }, true);
		}
	}
}
