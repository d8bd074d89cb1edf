/*
 * Runs DimissionWithdraw.GetEmpLastRecord against resignations inserted for one new employee,
 * checking the MariaDB form of its query. It must return only the newest pending or effective
 * record, with dates as yyyy-MM-dd text and the status as localized text.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Data;
using Xunit;

namespace WorkflowBF.Tests
{
	public class DataLayerTests
	{
		/// <summary>
		/// Stores a resignation with the given status and an approval date three days before the
		/// leaving date. For example, a leaving date on the fifth of a month gives an approval on
		/// the second.
		/// </summary>
		private static Guid AddResignation(Guid employee, int status, DateTime dimissionDate)
		{
			Guid id = Guid.NewGuid();
			// The placeholders are positional, so the parameter names are left empty.
			DbUtils.RunCommand("INSERT INTO Wf_Biz_DimissionInfo (ID, EM_ID, IsValidStatus, DimissionDate, ApproveDate) VALUES (?,?,?,?,?)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeGuidInParam("", employee), DbUtils.MakeInt32InParam("", status),
				DbUtils.MakeDateTimeInParam("", dimissionDate), DbUtils.MakeDateTimeInParam("", dimissionDate.AddDays(-3)));
			return id;
		}

		// SELECT TOP 1, CONVERT(char(10), date, 21) and 'Status' = CASE ... END, rewritten for MariaDB
		[Fact]
		public void HR33_ResignationWithdrawShowsTheNewestPendingOrEffectiveRecord()
		{
			Guid employee = Guid.NewGuid();
			AddResignation(employee, 1, new DateTime(2024, 1, 10));
			// Status 0 is pending and newer than the effective one (status 1), so this row is the
			// one expected back.
			Guid newest = AddResignation(employee, 0, new DateTime(2024, 3, 5));
			AddResignation(employee, 2, new DateTime(2024, 6, 1)); // withdrawn: not shown

			CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
			// With the en-US UI culture the status text comes out as Not effective. The culture is
			// put back in finally, before the asserts.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
			DataTable record;
			try
			{
				record = new DimissionWithdraw().GetEmpLastRecord(employee);
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = saved;
			}

			DataRow row = Assert.Single(record.Rows.Cast<DataRow>());
			Assert.Equal(newest, (Guid)row["ID"]);
			Assert.Equal("2024-03-05", row["DimissionDate"]);
			Assert.Equal("2024-03-02", row["ApproveDate"]);
			Assert.Equal("Not effective", row["Status"]);
		}
	}
}
