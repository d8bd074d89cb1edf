/*
 * Drives WorkflowWebUtils.OnServiceProcessComplete and OnServiceProcessBreak for built-in
 * planning, recruitment, training, salary and attendance services, and checks the status each bill
 * is left with. Each test seeds rows with TestDb.Run, fires a completion through Complete or a
 * break-off directly, and reads the result back through Scalar. Most bills move from their seeded
 * status to 2 on completion and 3 on break-off; salary bills take 4 and 3, and attendance lines
 * take 5 and 6 with their HR_WF_Bill row going to 2 or 3. The attendance tests build their data
 * with NewBill and SubBill.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Human;
using MySqlConnector;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	// XB16: what another module's bill looks like after its workflow completes or breaks off.
	public class ServiceProcessEndTests
	{
		/// <summary>TestDb.Scalar, with null for a NULL too.</summary>
		private static object Scalar(string sql, params object[] values)
		{
			return DbUtils.GetValue(TestDb.Scalar(sql, values));
		}

		private static void Complete(string serviceId, Guid dataId)
		{
			// A new Guid and the text "agreed" fill the remaining arguments. The tests check only
			// the bill's own data, not anything stored for these values.
			WorkflowWebUtils.OnServiceProcessComplete(serviceId, dataId, Guid.NewGuid(), "agreed");
		}

		[Fact]
		public void XB16_Planning_AYearlyHRPlanAndItsPositionsAreApprovedOrRejected()
		{
			Guid approved = Guid.NewGuid(), broken = Guid.NewGuid(), position = Guid.NewGuid();
			foreach (Guid plan in new[] { approved, broken })
				Run("INSERT INTO RC_HRPlan (ID, ApproveStatus) VALUES (?, 1)", plan);
			Run("INSERT INTO RC_HRPlanPosition (ID, PlanID, ApproveStatus) VALUES (?, ?, 1)", position, approved);
			Run("INSERT INTO RC_HRPlanPosition (ID, PlanID, ApproveStatus) VALUES (?, ?, 1)", Guid.NewGuid(), approved);

			// Lower-casing the service id checks that completion still reaches the plan's handler.
			// The break-off uses the id as given.
			Complete(BuildInService.HRPlan.ToLower(), approved);
			WorkflowWebUtils.OnServiceProcessBreak(BuildInService.HRPlan, broken);

			Assert.Equal(2, Scalar("SELECT ApproveStatus FROM RC_HRPlan WHERE ID = ?", approved));
			// An approval is expected to stamp ApproveDate with the current time, while a
			// break-off leaves it NULL.
			Assert.True((DateTime)Scalar("SELECT ApproveDate FROM RC_HRPlan WHERE ID = ?", approved) > DateTime.Now.AddMinutes(-5));
			Assert.Equal(2, Scalar("SELECT COUNT(*) FROM RC_HRPlanPosition WHERE PlanID = ? AND ApproveStatus = 2", approved));
			Assert.Equal(3, Scalar("SELECT ApproveStatus FROM RC_HRPlan WHERE ID = ?", broken));
			Assert.Null(Scalar("SELECT ApproveDate FROM RC_HRPlan WHERE ID = ?", broken));
		}

		[Fact]
		public void XB16_Planning_NextYearsPlanOfAUnitIsCheckedForItsPositionsAndThoseBelow()
		{
			// A random 12-character code keeps the prefix match below confined to this test's
			// units.
			string code = Guid.NewGuid().ToString("N").Substring(0, 12);
			Guid unit = Guid.NewGuid(), subUnit = Guid.NewGuid(), otherUnit = Guid.NewGuid();
			Run("INSERT INTO ORG_Unit (ID, Code, Name) VALUES (?, ?, 'planned')", unit, code);
			// The sub-unit's code starts with the unit's code, while the other unit's code only
			// contains it. So completion on unit is expected to set positions 0 and 1 to 2 and
			// leave position 2 at 1.
			Run("INSERT INTO ORG_Unit (ID, Code, Name) VALUES (?, ?, 'below')", subUnit, code + "01");
			Run("INSERT INTO ORG_Unit (ID, Code, Name) VALUES (?, ?, 'other')", otherUnit, "X" + code);
			Guid[] positions = { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
			Guid[] units = { unit, subUnit, otherUnit };
			for (int i = 0; i < 3; i++)
			{
				Run("INSERT INTO ORG_Position (ID, UnitID, Name) VALUES (?, ?, 'p')", positions[i], units[i]);
				Run("INSERT INTO ORG_PositionPlan (PositionID, CheckStatus) VALUES (?, 1)", positions[i]);
			}
			const string NextYearPlan = "753AC3D9-0190-4C87-8020-8933F78F62E9";

			Complete(NextYearPlan, unit);
			Assert.Equal(2, Scalar("SELECT CheckStatus FROM ORG_PositionPlan WHERE PositionID = ?", positions[0]));
			Assert.Equal(2, Scalar("SELECT CheckStatus FROM ORG_PositionPlan WHERE PositionID = ?", positions[1]));
			Assert.Equal(1, Scalar("SELECT CheckStatus FROM ORG_PositionPlan WHERE PositionID = ?", positions[2]));

			// A break-off on the sub-unit is expected to set only its own position to 3, leaving
			// the unit's position at 2.
			WorkflowWebUtils.OnServiceProcessBreak(NextYearPlan, subUnit);
			Assert.Equal(2, Scalar("SELECT CheckStatus FROM ORG_PositionPlan WHERE PositionID = ?", positions[0]));
			Assert.Equal(3, Scalar("SELECT CheckStatus FROM ORG_PositionPlan WHERE PositionID = ?", positions[1]));
		}

		[Fact]
		public void XB16_Recruitment_TalentRequestsAndRecruitPlansAreApprovedOrRejected()
		{
			Guid request = Guid.NewGuid(), rejected = Guid.NewGuid(), plan = Guid.NewGuid(), brokenPlan = Guid.NewGuid();
			foreach (Guid r in new[] { request, rejected })
			{
				Run("INSERT INTO RC_ReqApplication (ID, Status) VALUES (?, 0)", r);
				Run("INSERT INTO RC_ReqApplicationPosition (ID, ReqAppID, Status) VALUES (?, ?, 0)", Guid.NewGuid(), r);
			}
			foreach (Guid p in new[] { plan, brokenPlan })
				Run("INSERT INTO RC_RecruitPlan (ID, ApproveStatus) VALUES (?, 1)", p);

			Complete(BuildInService.RequireApplicantion, request);
			WorkflowWebUtils.OnServiceProcessBreak(BuildInService.RequireApplicantion, rejected);
			Complete(BuildInService.RecruitPlan, plan);
			WorkflowWebUtils.OnServiceProcessBreak(BuildInService.RecruitPlan, brokenPlan);

			// A talent request goes from 0 to 1 on completion, and so do its position lines; a
			// break-off sets both to 3.
			Assert.Equal(1, Scalar("SELECT Status FROM RC_ReqApplication WHERE ID = ?", request));
			Assert.Equal(1, Scalar("SELECT Status FROM RC_ReqApplicationPosition WHERE ReqAppID = ?", request));
			Assert.Equal(3, Scalar("SELECT Status FROM RC_ReqApplication WHERE ID = ?", rejected));
			Assert.Equal(3, Scalar("SELECT Status FROM RC_ReqApplicationPosition WHERE ReqAppID = ?", rejected));
			// A completed recruit plan must get both status 2 and an ApproveDate, and the WHERE
			// clause checks both in one query.
			Assert.Equal(2, Scalar("SELECT ApproveStatus FROM RC_RecruitPlan WHERE ID = ? AND ApproveDate IS NOT NULL", plan));
			Assert.Equal(3, Scalar("SELECT ApproveStatus FROM RC_RecruitPlan WHERE ID = ?", brokenPlan));
		}

		[Fact]
		public void XB16_Training_ApplicationsSummariesPlansAndNoticesGetTheirStatus()
		{
			var bills = new[] {
				new { Service = BuildInService.TrainApplication, Table = "TR_TrainApplication" },
				new { Service = BuildInService.TrainSummary, Table = "TR_ActivitySummary" },
				new { Service = BuildInService.TrainPlan, Table = "TR_TrainPlan" } };
			foreach (var bill in bills)
			{
				Guid done = Guid.NewGuid(), broken = Guid.NewGuid();
				Run("INSERT INTO " + bill.Table + " (ID, Status) VALUES (?, 1)", done);
				Run("INSERT INTO " + bill.Table + " (ID, Status) VALUES (?, 1)", broken);
				Complete(bill.Service, done);
				WorkflowWebUtils.OnServiceProcessBreak(bill.Service, broken);
				Assert.Equal(2, Scalar("SELECT Status FROM " + bill.Table + " WHERE ID = ?", done));
				Assert.Equal(3, Scalar("SELECT Status FROM " + bill.Table + " WHERE ID = ?", broken));
			}

			Guid notice = Guid.NewGuid();
			Run("INSERT INTO TR_TrainActivity (ID, RunStatus) VALUES (?, 1)", notice);
			// The training notice is only broken off here. Its completion is tested separately
			// because it also writes training records.
			WorkflowWebUtils.OnServiceProcessBreak(BuildInService.TrainActivity, notice);
			Assert.Equal(3, Scalar("SELECT RunStatus FROM TR_TrainActivity WHERE ID = ?", notice));
		}

		[Fact]
		public void XB16_Training_AnApprovedNoticeGivesEachParticipantATrainingRecord()
		{
			Guid activity = Guid.NewGuid(), cls = Guid.NewGuid(), course = Guid.NewGuid(), teacher = Guid.NewGuid(), channel = Guid.NewGuid();
			Guid emp1 = Guid.NewGuid(), emp2 = Guid.NewGuid();
			DateTime start = new DateTime(2024, 3, 4, 9, 0, 0);
			Run("INSERT INTO TR_TrainActivity (ID, RunStatus) VALUES (?, 1)", activity);
			// ClassId holds the course, which the record should take as its ClassID.
			// ClassCharacter and TrainCharacter should become ClassType and TrainType, and because
			// PlanEndDate is NULL the record's EndDate must stay NULL.
			Run(@"INSERT INTO TR_TrainActivityClass (Id, ActivityId, ClassId, PlanStartDate, PlanEndDate, ClassCharacter, TrainCharacter,
				PlanHours, TrainPlace, HasCertificate, HasContract) VALUES (?, ?, ?, ?, NULL, 2, 5, ?, ?, 1, 0)",
				cls, activity, course, start, 12.5m, new string('x', 60));
			Run("INSERT INTO TR_ClassParticipator (ID, ActivityClassID, EmployeeID) VALUES (?, ?, ?)", Guid.NewGuid(), cls, emp1);
			Run("INSERT INTO TR_ClassParticipator (ID, ActivityClassID, EmployeeID) VALUES (?, ?, ?)", Guid.NewGuid(), cls, emp2);
			// Of the two teachers, only the one with IsMain = 1 is expected to end up on the
			// record.
			Run("INSERT INTO TR_ClassTeacher (ClassID, TeacherID, IsMain) VALUES (?, ?, 0)", cls, Guid.NewGuid());
			Run("INSERT INTO TR_ClassTeacher (ClassID, TeacherID, IsMain) VALUES (?, ?, 1)", cls, teacher);
			Run("INSERT INTO TR_ClassChannel (ClassID, ChannelID, IsMain) VALUES (?, ?, 1)", cls, channel);

			Complete(BuildInService.TrainActivity, activity);

			Assert.Equal(2, Scalar("SELECT RunStatus FROM TR_TrainActivity WHERE ID = ? AND ApproveDate IS NOT NULL", activity));
			DataTable notes;
			// Both participants get a record. Ordering by EmployeeID fixes which one is Rows[0],
			// and the fields checked come from the class, so they match for either employee.
			DbUtils.RunSelectCommand("SELECT * FROM TR_EmpTrainNote WHERE ActivityID = ? ORDER BY EmployeeID", out notes, DbUtils.MakeGuidInParam("", activity));
			Assert.Equal(2, notes.Rows.Count);
			DataRow note = notes.Rows[0];
			Assert.Equal(course, note["ClassID"]);
			Assert.Equal(start, note["StartDate"]);
			Assert.Equal(DBNull.Value, note["EndDate"]);
			Assert.Equal(2, note["ClassType"]);
			Assert.Equal(5, note["TrainType"]);
			Assert.Equal(12.5m, note["ClassHours"]);
			Assert.Equal(50, ((string)note["TrainPlace"]).Length);
			Assert.Equal(1, note["HasCertificate"]);
			Assert.Equal(0, note["HasContract"]);
			// A new record starts with IsPass set to -1.
			Assert.Equal(-1, note["IsPass"]);
			Assert.Equal(teacher, note["TeacherID"]);
			Assert.Equal(channel, note["ChannelID"]);
		}

		[Fact]
		public void XB16_Training_ANoticeWhoseRecordsFailLeavesNothingBehind()
		{
			Guid activity = Guid.NewGuid(), emp = Guid.NewGuid();
			// classes come in Id order: the good one's records are written before the second one fails
			Guid good = new Guid("0" + Guid.NewGuid().ToString().Substring(1)), bad = new Guid("f" + Guid.NewGuid().ToString().Substring(1));
			Run("INSERT INTO TR_TrainActivity (ID, RunStatus) VALUES (?, 1)", activity);
			Run("INSERT INTO TR_TrainActivityClass (Id, ActivityId, ClassId, TrainPlace) VALUES (?, ?, ?, 'room')", good, activity, Guid.NewGuid());
			// The NULL ClassId on the second class is what should make the record step throw the
			// FormatException expected below.
			Run("INSERT INTO TR_TrainActivityClass (Id, ActivityId, ClassId, TrainPlace) VALUES (?, ?, NULL, 'room')", bad, activity);
			Run("INSERT INTO TR_ClassParticipator (ID, ActivityClassID, EmployeeID) VALUES (?, ?, ?)", Guid.NewGuid(), good, emp);

			Assert.Throws<FormatException>(() => Complete(BuildInService.TrainActivity, activity));

			// The good class's records and the status change are both expected to be undone when
			// the second class fails.
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM TR_EmpTrainNote WHERE ActivityID = ?", activity));
			Assert.Equal(1, Scalar("SELECT RunStatus FROM TR_TrainActivity WHERE ID = ?", activity));
		}

		[Fact]
		public void XB16_Salary_SalaryBillsAndTheirLayoutAmountsGetTheBillStatus()
		{
			Guid wage = Guid.NewGuid(), adjustment = Guid.NewGuid();
			foreach (Guid bill in new[] { wage, adjustment })
			{
				Run("INSERT INTO HR_PL_WfSalaryBill (ID, FState) VALUES (?, 1)", bill);
				Run("INSERT INTO HR_PL_SalaryLayout_DefAmount (FBillID, FStatus) VALUES (?, 1)", bill);
				Run("INSERT INTO HR_PL_SalaryLayout_DefAmount (FBillID, FStatus) VALUES (?, 1)", bill);
			}

			Complete(BuildInService.WAGEAPPLY, wage);
			WorkflowWebUtils.OnServiceProcessBreak(BuildInService.ADJUSTMENTAPPLY, adjustment);

			// Approved salary bills take status 4, and the bill's layout amount lines are expected
			// to carry the same status as the bill.
			Assert.Equal(4, Scalar("SELECT FState FROM HR_PL_WfSalaryBill WHERE ID = ?", wage));
			Assert.Equal(2, Scalar("SELECT COUNT(*) FROM HR_PL_SalaryLayout_DefAmount WHERE FBillID = ? AND FStatus = 4", wage));
			Assert.Equal(3, Scalar("SELECT FState FROM HR_PL_WfSalaryBill WHERE ID = ?", adjustment));
			Assert.Equal(2, Scalar("SELECT COUNT(*) FROM HR_PL_SalaryLayout_DefAmount WHERE FBillID = ? AND FStatus = 3", adjustment));
		}

		// A sub bill of an attendance bill with one line per employee: {employee, agreed (1/0)}.
		private static Guid SubBill(string table, string idColumn, string dateColumn, Guid bill, DateTime day, params object[][] lines)
		{
			Guid sub = Guid.NewGuid();
			string end = table == "HR_ATS_EmpEditAttend" ? "" : ", FEndTime";
			foreach (object[] line in lines)
				Run("INSERT INTO " + table + " (" + idColumn + ", FBillID, FSubBillID, FEmpID, FIsAgree, FStatus, " + dateColumn + end + ") VALUES (?, ?, ?, ?, ?, 1, ?"
					+ (end.Length > 0 ? ", ?)" : ")"), Guid.NewGuid(), bill, sub, line[0], line[1], day, day.AddHours(8));
			return sub;
		}

		private static Guid NewBill()
		{
			Guid bill = Guid.NewGuid();
			// This is the HR_WF_Bill row that the sub-bill lines point to, and it starts at status
			// 1.
			Run("INSERT INTO HR_WF_Bill (FBillID, FStatus) VALUES (?, 1)", bill);
			return bill;
		}

		[Fact]
		public void XB16_Attendance_LeaveBillsSetLineAndBillStatusPostAgreedLinesAndRecalculateHolidayLimits()
		{
			Guid emp1 = Guid.NewGuid(), emp2 = Guid.NewGuid(), locked = Guid.NewGuid();
			DateTime day = new DateTime(2024, 5, 6, 9, 0, 0);
			Guid bill1 = NewBill(), bill2 = NewBill();
			// The approved sub-bill mixes an agreed line, a line not agreed, and an agreed line of
			// the locked employee. Their expected results are 5, 6 and 4 respectively.
			Guid approved = SubBill("HR_ATS_Holiday", "FHolidayID", "FLeaveDate", bill1, day, new object[] { emp1, 1 }, new object[] { emp2, 0 }, new object[] { locked, 1 });
			Guid broken = SubBill("HR_ATS_Holiday", "FHolidayID", "FLeaveDate", bill2, day, new object[] { emp1, 1 }, new object[] { emp2, 1 });
			// the locked employee's attendance of that day is already calculated and closed
			Run("INSERT INTO HR_ATS_EmpCalcAttend (FEmpID, FAttendDay, FStatus) VALUES (?, ?, 2)", locked, day.AddHours(1));

			// the holiday-limit formula: a procedure that records the arguments it gets
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 12);
			// A random id of at least 1000000 keeps the formula and its parameter rows (formula -
			// 1 to formula - 3) apart from other data.
			int formula = new Random().Next(1000000, int.MaxValue);
			using (MySqlConnection connection = new MySqlConnection(DbUtils.ConnectionString))
			{
				connection.Open();
				new MySqlCommand("CREATE TABLE calls_" + suffix + " (b DATETIME, e DATETIME, emps LONGTEXT)", connection).ExecuteNonQuery();
				// The procedure takes three arguments and writes one row per call into the calls
				// table, so the test can see what each call passed.
				new MySqlCommand("CREATE PROCEDURE limit_" + suffix + "(b DATETIME, e DATETIME, emps LONGTEXT) INSERT INTO calls_" + suffix + " VALUES (b, e, emps)", connection).ExecuteNonQuery();
			}
			try
			{
				Run("INSERT INTO HR_ATS_Formula (FID, FName, FProcName) VALUES (?, 'holiday limits', ?)", formula, "limit_" + suffix);
				for (int i = 1; i <= 3; i++)
					Run("INSERT INTO HR_ATS_FormulaParameter (FID, FFormulaID, FIndex) VALUES (?, ?, ?)", formula - i, formula, i);
				// Clearing the key first leaves a single HolidayLimitFormula row pointing at this
				// test's formula. The finally block clears it again so it does not outlive the
				// test.
				Run("DELETE FROM HR_ATS_SysParam WHERE FKey = 'HolidayLimitFormula'");
				Run("INSERT INTO HR_ATS_SysParam (FKey, FValue) VALUES ('HolidayLimitFormula', ?)", formula.ToString());

				Complete(BuildInService.ATSHOLIDAY, approved);
				WorkflowWebUtils.OnServiceProcessBreak(BuildInService.ATSHOLIDAY, broken);
			}
			finally
			{
				Run("DELETE FROM HR_ATS_SysParam WHERE FKey = 'HolidayLimitFormula'");
				using (MySqlConnection connection = new MySqlConnection(DbUtils.ConnectionString))
				{
					connection.Open();
					// The procedure is dropped even when a call throws, while the calls table is
					// dropped only after it has been read below.
					new MySqlCommand("DROP PROCEDURE limit_" + suffix, connection).ExecuteNonQuery();
				}
			}

			string line = "SELECT FStatus FROM HR_ATS_Holiday WHERE FSubBillID = ? AND FEmpID = ?";
			Assert.Equal(5, Scalar(line, approved, emp1));
			Assert.Equal(6, Scalar(line, approved, emp2));
			Assert.Equal(4, Scalar(line, approved, locked));
			Assert.Equal(6, Scalar(line, broken, emp1));
			// a bill with a locked line keeps its status; the broken-off one is rejected
			Assert.Equal(1, Scalar("SELECT FStatus FROM HR_WF_Bill WHERE FBillID = ?", bill1));
			Assert.Equal(3, Scalar("SELECT FStatus FROM HR_WF_Bill WHERE FBillID = ?", bill2));
			// Two balance rows of bill type 1 are expected for the approved sub-bill among
			// employees other than emp2, and none for the broken one.
			Assert.Equal(2, Scalar("SELECT COUNT(*) FROM HR_ATS_BalanceDetail WHERE FSubBillID = ? AND FBillType = 1 AND FEmpID <> ?", approved, emp2));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HR_ATS_BalanceDetail WHERE FSubBillID = ?", broken));

			DataTable calls;
			// Ordering by the length of emps puts the single-employee approval call first and the
			// two-employee break-off call second.
			DbUtils.RunSelectCommand("SELECT b, e, emps FROM calls_" + suffix + " ORDER BY LENGTH(emps)", out calls);
			Run("DROP TABLE calls_" + suffix);
			Assert.Equal(2, calls.Rows.Count);
			// after an approval only the employees whose line was not agreed; after a break-off all of them
			Assert.Equal(emp2.ToString(), ((string)calls.Rows[0]["emps"]).ToLower());
			// Limits are recalculated from the first day of last year to the last day of next
			// year. In year Y that runs from January 1 of Y-1 to December 31 of Y+1.
			Assert.Equal(new DateTime(DateTime.Now.Year - 1, 1, 1), calls.Rows[0]["b"]);
			Assert.Equal(new DateTime(DateTime.Now.Year + 1, 12, 31), calls.Rows[0]["e"]);
			// The break-off call passes both employees as one comma-separated list.
			Assert.Equal(2, ((string)calls.Rows[1]["emps"]).Split(',').Length);
		}

		[Fact]
		public void XB16_Attendance_TripOvertimeAndAttendanceEditBillsAreApprovedOrRejected()
		{
			var kinds = new[] {
				new { Service = BuildInService.ATSTRIP, Table = "HR_ATS_Trip", Id = "FTripID", Date = "FTripDate" },
				new { Service = BuildInService.ATSOVERTIME, Table = "HR_ATS_OvertimeInfo", Id = "FOverTimeID", Date = "FDateTime" },
				new { Service = BuildInService.ATSEDITATTEND, Table = "HR_ATS_EmpEditAttend", Id = "FID", Date = "FAttendDay" } };
			DateTime day = new DateTime(2024, 7, 1);
			foreach (var kind in kinds)
			{
				Guid emp = Guid.NewGuid(), bill1 = NewBill(), bill2 = NewBill();
				Guid approved = SubBill(kind.Table, kind.Id, kind.Date, bill1, day, new object[] { emp, 1 });
				Guid broken = SubBill(kind.Table, kind.Id, kind.Date, bill2, day, new object[] { emp, 1 });

				Complete(kind.Service, approved);
				WorkflowWebUtils.OnServiceProcessBreak(kind.Service, broken);

				// Each kind has a single agreed line and no locked employee, so the approved bill
				// goes to 2, unlike the leave bill in the test above.
				Assert.Equal(5, Scalar("SELECT FStatus FROM " + kind.Table + " WHERE FSubBillID = ?", approved));
				Assert.Equal(6, Scalar("SELECT FStatus FROM " + kind.Table + " WHERE FSubBillID = ?", broken));
				Assert.Equal(2, Scalar("SELECT FStatus FROM HR_WF_Bill WHERE FBillID = ?", bill1));
				Assert.Equal(3, Scalar("SELECT FStatus FROM HR_WF_Bill WHERE FBillID = ?", bill2));
				// only an approved trip is posted to the balance
				Assert.Equal(kind.Table == "HR_ATS_Trip" ? 1 : 0, Scalar("SELECT COUNT(*) FROM HR_ATS_BalanceDetail WHERE FSubBillID = ? AND FEmpID = ?", approved, emp));
			}
		}
	}
}
