/*
 * Runs the headcount check in a handler's DoCheckData against units, positions and employees that
 * each test inserts into the test database. Check gets a handler by number (2, 4, 9 or 10), builds
 * a form from (name, value id, value text) triples and gives null on a pass or the refusal message
 * otherwise. Confirmation and Redeployment fill in the fields those two handlers read. The
 * constructor runs before every test and sets the counting flag of types 1, 74 and 75, so each
 * test sees the same settings whatever rows the table already held.
 */
using System;
using System.Security;
using System.Text;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// The headcount checks (ORG_Position.PositionSetting) the handlers' DoCheckData make before an
	/// application is submitted (HR4). Each test puts in its own unit and positions; employee types
	/// 74 (counted in the headcount) and 75 (not counted) are this file's own, type 1 (regular) counts.
	/// </summary>
	public class HeadcountTests
	{
		private const int Counted = 74, NotCounted = 75;
		/// <summary>
		/// The expected refusal is looked up through HRResource by its key rather than written out,
		/// so the assertions compare against the text in the current language.
		/// </summary>
		private static readonly string Overfilled = HRResource.GetResource("该操作引起职员所任职位在编人数大于职位编制，操作失败！", "009004025667");

		public HeadcountTests()
		{
			// INSERT IGNORE leaves rows that already exist untouched, so the two UPDATEs that
			// follow set InPositionNumber to what these tests need: 1 for types 1 and 74, 0 for
			// 75.
			Run("INSERT IGNORE INTO HM_EM_WorkType (ID, InPositionNumber, FInPosition) VALUES (1, 1, 1), (?, 1, 1), (?, 0, 1)", Counted, NotCounted);
			Run("UPDATE HM_EM_WorkType SET InPositionNumber = 1 WHERE ID IN (1, ?)", Counted);
			Run("UPDATE HM_EM_WorkType SET InPositionNumber = 0 WHERE ID = ?", NotCounted);
		}

		/// <summary>A position of a unit of its own with this headcount (null: no limit).</summary>
		private static Guid AddPosition(int? headcount)
		{
			// Each position gets a fresh unit of its own, so holders and pending changes from
			// other tests never fall under the same unit.
			Guid unit = Guid.NewGuid(), position = Guid.NewGuid();
			AddUnit(unit, Guid.Empty, "U" + unit.ToString("N"), "Unit", false);
			Run("INSERT INTO ORG_Position (ID, UnitID, Name) VALUES (?, ?, 'Clerk')", position, unit);
			// With no headcount given, PositionSetting is not written and the position has no
			// limit; the redeployment tests use such positions as the side that is left.
			if (headcount != null)
			{
				Run("UPDATE ORG_Position SET PositionSetting = ? WHERE ID = ?", headcount.Value, position);
			}
			return position;
		}

		/// <summary>An employee of this type holding the position, counted in its headcount as his type is.</summary>
		private static Guid AddEmployee(Guid position, int type)
		{
			Guid id = Guid.NewGuid();
			Run("INSERT INTO HM_Employees (EM_ID, Code, Name, Status) VALUES (?, ?, 'Pat', 1)", id, id.ToString("N"));
			// Type_ is what decides whether the holder counts; the two dates only fill the
			// work-info columns.
			Run("INSERT INTO HM_EM_WorkInfo (EM_ID, Type_, InPositionDate, EnterGroupDate) VALUES (?, ?, ?, ?)",
				id, type, new DateTime(2960, 1, 1), new DateTime(2960, 1, 1));
			// IsInludedInPositionSetting follows the type, 0 for type 75 and 1 for any other, so
			// the holder link agrees with the work-type table.
			Run(@"INSERT INTO ORG_Position_Employee (PositionID, EmID, IsPrimary, IsInludedInPositionSetting, IsInludedInUnitCount)
				VALUES (?, ?, 1, ?, 1)", position, id, type == NotCounted ? 0 : 1);
			return id;
		}

		/// <summary>
		/// The message of the handler's check of an application whose form holds the values (name, value
		/// id, value text, ...), null when it passes.
		/// </summary>
		private static string Check(int handler, params object[] values)
		{
			ProcessInstance pi = FormInstance(Guid.Empty, values);
			string message;
			// DoCheckData returns true when the application may be submitted; the out message is
			// only returned when it refuses.
			return BizInfoHandlerManager.Instance.GetBizInfoHandler(handler).DoCheckData(pi.ProcessId, pi.ProcessData, out message) ? null : message;
		}

		private static string Confirmation(Guid employee)
		{
			// The employee field carries both the id and the name; the date field has an empty
			// value id and only its text.
			return Check(2, "员工姓名", employee, "Pat", "转正时间", "", "2976-03-01");
		}

		private static string Redeployment(Guid employee, Guid from, Guid to)
		{
			// The from and to positions each carry an id and the name 'Clerk'; the change type
			// field is given id 1.
			return Check(4, "异动对象", employee, "Pat", "异动对象异动前的职位", from, "Clerk", "异动对象异动后的职位", to, "Clerk",
				"异动类型", "1", "职位移动", "拟生效日期", "", "2976-03-01");
		}

		[Fact]
		public void HR4_ProbationConfirmationIntoACountedTypeNeedsAFreePlace_ATypeCountedAlreadyTakesNone()
		{
			// The single place of this position goes to the type-1 holder, so confirming a type-75
			// probationer into a counted type would put two people on a headcount of 1.
			Guid full = AddPosition(1);
			AddEmployee(full, 1);
			Guid probationer = AddEmployee(full, NotCounted);
			Assert.Equal(Overfilled, Confirmation(probationer));

			// With a headcount of 2 one place is still free, so the same confirmation passes.
			Guid roomy = AddPosition(2);
			AddEmployee(roomy, 1);
			Assert.Null(Confirmation(AddEmployee(roomy, NotCounted)));

			// A type-74 holder is already counted in the full position, so confirming him adds no
			// one and passes.
			Assert.Null(Confirmation(AddEmployee(full, Counted)));
		}

		[Fact]
		public void HR4_RedeploymentOntoAFullPositionIsRefused_UnlessTheEmployeesTypeIsOutsideTheHeadcount()
		{
			Guid from = AddPosition(null), full = AddPosition(1);
			AddEmployee(full, 1);
			// EndsWith because the redeployment message can carry text before the refusal; a
			// counted employee moving onto the full position would be one too many.
			Assert.EndsWith(Overfilled, Redeployment(AddEmployee(from, Counted), from, full));
			Assert.Null(Redeployment(AddEmployee(from, NotCounted), from, full));
		}

		[Fact]
		public void HR4_PendingArrivalsTakePlaces_PendingDeparturesFreeThem_NoHeadcountMeansNoLimit()
		{
			Guid from = AddPosition(null), to = AddPosition(2);
			AddEmployee(to, 1);
			Guid pat = AddEmployee(from, Counted);
			// A pending arrival recorded against the target takes its second place, so with the
			// type-1 holder there is no room left for this move.
			Run("INSERT INTO ORG_Position_EmpCountChangeInfo (ID, PositionID, redployInInNumberOwner) VALUES (?, ?, 1)", Guid.NewGuid(), to);
			Assert.EndsWith(Overfilled, Redeployment(pat, from, to));

			// A pending departure on the same row frees a place again, so the very same move now
			// passes.
			Run("UPDATE ORG_Position_EmpCountChangeInfo SET dimissionInNumberOwner = 1 WHERE PositionID = ?", to);
			Assert.Null(Redeployment(pat, from, to));

			// Moving back onto the source, which has no headcount, passes even though it now has a
			// counted holder.
			AddEmployee(from, 1);
			Assert.Null(Redeployment(AddEmployee(to, Counted), to, from));
		}

		[Fact]
		public void HR4_BackInServiceIntoACountedTypeNeedsAFreePlace_OnTheSamePositionItTakesNone()
		{
			Guid full = AddPosition(1), other = AddPosition(null);
			AddEmployee(full, 1);
			Guid pat = AddEmployee(full, NotCounted);
			// Only the position before changes between calls; the position after is always the
			// full one and the new type is the counted 74.
			Func<Guid, string> backInService = before => Check(9, "不在职转在职对象", pat, "Pat", "不在职转在职前的职位", before, "Clerk",
				"不在职转在职后的职位", full, "Clerk", "职员类型", Counted.ToString(), "counted", "不在职转在职类型", "1", "back",
				"拟生效日期", "", "2976-03-01");
			Assert.EndsWith(Overfilled, backInService(other));
			// When before and after are the same position the employee already holds a place
			// there, so the move adds no one.
			Assert.Null(backInService(full));
		}

		[Fact]
		public void HR4_ASecondmentTakesAPlaceOfTheOtherUnitsPositionOnlyWhenTheFormSaysSo()
		{
			Guid from = AddPosition(null), full = AddPosition(1);
			AddEmployee(full, 1);
			Guid pat = AddEmployee(from, Counted);
			// Only the form field for taking a place in the other unit's position headcount
			// changes between the two calls; the secondment's unit field and the unit-count field
			// stay at 0.
			Func<string, string> secondment = takesPlace => Check(10, "借调对象", pat, "Pat", "借调前的职位", from, "Clerk", "借调后的职位", full, "Clerk",
				"借调后从属组织单元", "", "0", "是否占非所属组织单元人数", "", "0", "是否占非所属组织单元职位编制", "", takesPlace,
				"借调类型", "1", "loan", "拟生效日期", "", "2976-03-01");
			Assert.EndsWith(Overfilled, secondment("1"));
			Assert.Null(secondment("0"));
		}
	}
}
