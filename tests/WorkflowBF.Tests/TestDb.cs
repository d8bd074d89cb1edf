using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace WorkflowBF.Tests
{
	/// <summary>Helpers the test files share (use with <c>using static WorkflowBF.Tests.TestDb;</c>).</summary>
	internal static class TestDb
	{
		/// <summary>The values as positional parameters, each typed by its value (DbUtils.MakeInParam).</summary>
		internal static IDbDataParameter[] Params(object[] values)
		{
			return Array.ConvertAll(values, v => DbUtils.MakeInParam("", v));
		}

		internal static void Run(string sql, params object[] values)
		{
			DbUtils.RunCommand(sql, Params(values));
		}

		/// <summary>The first column of the first row: null for no row, DBNull for a NULL.</summary>
		internal static object Scalar(string sql, params object[] values)
		{
			return DbUtils.RunScalarCommand(sql, Params(values));
		}
	}
}
