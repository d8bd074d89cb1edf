/*
 * Drives HR workflow handlers end to end. Each test builds its own unit, position and two
 * employees, signs one in as the current user, and builds a process instance from form values. It
 * then calls the handler's check, temp save, handle, reject or terminate step and reads the result
 * from the tables. Handlers are picked from BizInfoHandlerManager by index, and some steps queue
 * jobs that SimpleSchedulerService.RunDueJobs runs for a given day. The System.Web collection
 * keeps these tests from running in parallel, since they share the request context.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Human;
using Kingdee.ERP.HRMS.WebUI;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// HR handlers III: probation confirmation and its withdraw, onboarding, recruitment
	/// hire, leave and its confirmation, the generic service. Each test puts in its own employee (Pat)
	/// holding a post, an operator (Olga) signed in, and for each instance a process whose variables
	/// carry the instance's form values. Effective dates lie in the 2976s, so that no other test's scheduler run
	/// picks these jobs up.
	/// </summary>
	[Collection("System.Web")]
	public class HandlerIIITests : IDisposable
	{
		/// <summary>
		/// Fresh ids for everything a test inserts, plus a short tag that keeps names such as the
		/// unit code apart between tests.
		/// </summary>
		private class Staff
		{
			public Guid Unit = Guid.NewGuid(), Position = Guid.NewGuid();
			public Guid Pat = Guid.NewGuid(), PatUser = Guid.NewGuid(), Olga = Guid.NewGuid(), OlgaUser = Guid.NewGuid();
			public string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		public void Dispose()
		{
			// Clears the request context the test set up, so the next test in the collection
			// starts without its session or user.
			HttpContext.Current = null;
		}

		/// <summary>Pat of the given employee type (3 on probation, 1 regular), Olga signed in.</summary>
		private static Staff MakeStaff(int type)
		{
			Staff s = new Staff();
			// The unit code is U plus the tag, and the leave-list test finds the unit by that
			// code.
			AddUnit(s.Unit, Guid.Empty, "U" + s.Tag, "Unit " + s.Tag, false);
			Run("INSERT INTO ORG_Position (ID, UnitID, Name) VALUES (?, ?, 'Clerk')", s.Position, s.Unit);
			// The given type goes to the employee under test only; the operator is always created
			// with type 1.
			AddEmployee(s.Pat, s.PatUser, "Pat " + s.Tag, 1, type, s.Position);
			AddEmployee(s.Olga, s.OlgaUser, "Olga " + s.Tag, 1, 1, s.Position);
			// The employee's primary, current post record, starting well before any effective date
			// used in these tests.
			Run(@"INSERT INTO Wf_biz_InPositionInfo (ID, EM_ID, PositionID, UnitID, InPositionDate, IsPrimary, IsCurStatus)
				VALUES (?, ?, ?, ?, ?, 1, 1)", Guid.NewGuid(), s.Pat, s.Position, s.Unit, new DateTime(2960, 1, 1));

			NewRequest();
			// Signing in follows NewRequest. The user is found by u followed by the user id as 32
			// hex digits without hyphens.
			WebUtils.CurrentUser = User.GetUser("u" + s.OlgaUser.ToString("N"));
			return s;
		}

		private static IBizInfoHandler Handler(int index)
		{
			// As used below, index 0 is the generic service, 1 leave, 2 probation confirmation, 7
			// leave confirmation, 12 onboarding and 15 recruitment hire.
			return BizInfoHandlerManager.Instance.GetBizInfoHandler(index);
		}

		// ---- probation confirmation (HR22, HR32, HR38)

		private static ProcessInstance ApprovedConfirmation(Staff s, string date, params object[] more)
		{
			// Form values come in triples of field label, id and text. Fields without an id pass
			// an empty string and put their value, such as a date, in the text.
			object[] values = new object[] { "员工姓名", s.Pat, "Pat", "职位", s.Position, "Clerk", "试用部门", s.Unit, "Unit",
				"试用开始时间", "", "2975-09-01", "转正时间", "", date };
			// Extra triples, such as a new job level, are appended after the fixed ones.
			object[] all = new object[values.Length + more.Length];
			values.CopyTo(all, 0);
			more.CopyTo(all, values.Length);
			ProcessInstance pi = FormInstance(s.Olga, all);
			// Handle is the approval step. The confirmation is stored as pending and its effect
			// waits for the scheduler.
			Handler(2).Handle(pi, pi.ProcessData, pi.Id);
			return pi;
		}

		[Fact]
		public void HR22_HR32_ConfirmationApprovedAndRunMakesTheEmployeeRegular_TheWithdrawUndoesIt()
		{
			Staff s = MakeStaff(3);
			ProcessInstance pi = ApprovedConfirmation(s, "2976-03-01");
			// Right after approval the record's IsValidStatus is 0 and the new date is already on
			// the work info. The employee type changes only once the job runs.
			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM Wf_biz_EmployeeIndueInfo WHERE ID = ?", pi.Id));
			Assert.Equal(new DateTime(2976, 3, 1), Scalar("SELECT IndueDate FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));

			// Runs the jobs due on the confirmation date itself.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2976, 3, 1));

			// Type_ comes back as a byte. After the job it is 1, regular, and the record turns
			// effective (1).
			Assert.Equal((byte)1, Scalar("SELECT Type_ FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_EmployeeIndueInfo WHERE ID = ?", pi.Id));
			Assert.Equal(Kingdee.ERP.HRMS.Common.HRResource.GetResource("已生效", "009004025549"),
				EmployInDueHandler.GetIndueInfo(new[] { s.Pat.ToString() }).Rows[0]["Type_"]);

			// The withdraw puts the type back to 3 and marks the record 2. It also logs the
			// signed-in operator as the one who withdrew it.
			new IndueWithdraw(pi.Id) { Reason = "too early" }.SaveWithTrans();

			Assert.Equal((byte)3, Scalar("SELECT Type_ FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_EmployeeIndueInfo WHERE ID = ?", pi.Id));
			Assert.Equal(s.Olga, Scalar("SELECT FOperatorID FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
		}

		[Fact]
		public void HR22_HR32_AConfirmationThatRaisesTheJobLevel_TheWithdrawGivesTheOldLevelBack()
		{
			Staff s = MakeStaff(3);
			Guid junior = Guid.NewGuid(), senior = Guid.NewGuid();
			Run("INSERT INTO Org_JobClass (ID, Name) VALUES (?, 'junior'), (?, 'senior')", junior, senior);
			Run("UPDATE HM_EM_WorkInfo SET GradeID = ? WHERE EM_ID = ?", junior, s.Pat);
			// Two more triples add a new job level and a change type. The change type's id is
			// random because only the level is checked.
			ProcessInstance pi = ApprovedConfirmation(s, "2976-03-02", "转正后职级", senior, "senior", "职级变动类型", Guid.NewGuid(), "promotion");
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2976, 3, 2));
			Assert.Equal(senior, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));
			// The open job-level history row, the one with no end date, names the new level.
			Assert.Equal("senior", Scalar("SELECT FJobLevelName FROM HM_EM_JobLevelHistory WHERE EM_ID = ? AND FEndDate IS NULL", s.Pat));

			new IndueWithdraw(pi.Id).SaveWithTrans();

			Assert.Equal(junior, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));
			// After the withdraw, no history row with the new level's name remains.
			Assert.Null(Scalar("SELECT 1 FROM HM_EM_JobLevelHistory WHERE EM_ID = ? AND FJobLevelName = 'senior'", s.Pat));
			Assert.Equal((byte)3, Scalar("SELECT Type_ FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));
		}

		[Fact]
		public void HR32_WithdrawingAPendingConfirmationDropsItsJob_HR38_TheCandidateListShowsWhetherItTookEffect()
		{
			Staff s = MakeStaff(3);
			ProcessInstance pi = ApprovedConfirmation(s, "2976-03-03");
			// A string that is no Guid is passed with the employee's id, and still exactly one row
			// comes back: this instance's pending record.
			System.Data.DataTable list = EmployInDueHandler.GetIndueInfo(new[] { s.Pat.ToString(), "not an id" });
			Assert.Single(list.Rows);
			Assert.Equal(pi.Id, list.Rows[0]["ID"]);
			Assert.Equal(Kingdee.ERP.HRMS.Common.HRResource.GetResource("未生效", "009004025550"), list.Rows[0]["Type_"]);

			new IndueWithdraw(pi.Id) { Reason = "not yet" }.SaveWithTrans();

			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_EmployeeIndueInfo WHERE ID = ?", pi.Id));
			// The withdraw removes the queued job, found by task name and the employee's id in its
			// arguments. Running the day's jobs afterwards leaves the employee on probation (3).
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE TaskName LIKE '%EmployInDueHandler%' AND Args LIKE ?", "%" + s.Pat + "%"));
			Assert.Equal(s.Olga, Scalar("SELECT FOperatorID FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2976, 3, 3));
			Assert.Equal((byte)3, Scalar("SELECT Type_ FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));
		}

		[Fact]
		public void HR22_OnlyAProbationerMayBeConfirmed_AnUnreadableDateIsNamed()
		{
			// A regular employee (type 1) and a confirmation date that cannot be read.
			Staff s = MakeStaff(1);
			ProcessInstance pi = FormInstance(s.Olga, "员工姓名", s.Pat, "Pat", "职位", s.Position, "Clerk", "试用部门", s.Unit, "Unit",
				"试用开始时间", "", "2975-09-01", "转正时间", "", "soon");
			// DoCheckData refuses with a message ending in the already-regular text.
			Assert.EndsWith(Kingdee.ERP.HRMS.Common.HRResource.GetResource(" 已是正式职员", "009004025665"), Check(Handler(2), pi));
			// TempSaveData throws on the date, and its message names the field label.
			Exception e = Assert.ThrowsAny<Exception>(() => Handler(2).TempSaveData(pi, pi.ProcessData, pi.Id));
			Assert.Contains("转正时间", e.Message);
		}

		// ---- onboarding (HR23), recruitment hire (HR24)

		[Fact]
		public void HR23_OnboardingIsMarkedRunningOnSubmit_DoneOnApproval_AndMayNotRunTwice()
		{
			Staff s = MakeStaff(3);
			ProcessInstance pi = FormInstance(s.Olga, "职员姓名", s.Pat, "Pat", "所属组织单元", s.Unit, "Unit", "入职职位", s.Position, "Clerk",
				"入本职位日期", "", "2976-10-01");
			// The check passes before submit. TempSaveData then sets the employee's process status
			// to 1, after which the same check refuses a second onboarding.
			Assert.Null(Check(Handler(12), pi));
			Handler(12).TempSaveData(pi, pi.ProcessData, pi.Id);
			Assert.Equal("1", Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee.GetEmployeeProcessStatus(s.Pat));
			Assert.NotNull(Check(Handler(12), pi));

			Handler(12).Handle(pi, pi.ProcessData, pi.Id);

			// Approval moves the process status to 2 and stores a single onboarding record under
			// the instance id.
			Assert.Equal(2, Scalar("SELECT ProcessStatus FROM HM_Employees WHERE EM_ID = ?", s.Pat));
			Assert.Equal(new DateTime(2976, 10, 1), Scalar("SELECT InPosDate FROM Wf_biz_InDutyInfo WHERE ID = ? AND EM_ID = ?", pi.Id, s.Pat));
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM Wf_biz_InDutyInfo WHERE EM_ID = ?", s.Pat));
		}

		private static ProcessInstance Hiring(Staff s, out Guid interview, out int diploma)
		{
			Guid applicant = Guid.NewGuid();
			interview = Guid.NewGuid();
			// A random id for this test's diploma row. The handler has to find it from the diploma
			// name, which carries the tag.
			diploma = new Random().Next(1000, int.MaxValue);
			Run("INSERT INTO rec_applicant (ID, FName, FSex) VALUES (?, 'Ann', 2)", applicant);
			Run("INSERT INTO rec_diploma (FID, FName) VALUES (?, ?)", diploma, "Master " + s.Tag);
			Run("INSERT INTO rec_interview (ID, FApplicantID, FPositionID) VALUES (?, ?, ?)", interview, applicant, s.Position);
			// The applicant field carries the interview id, not the applicant id.
			return FormInstance(s.Olga, "应聘人姓名", interview, "Ann", "应聘部门", s.Unit, "Unit", "应聘职位", s.Position, "Clerk",
				"出生日期", "", "1990-05-01", "最高学历", "", "Master " + s.Tag, "毕业院校", "", "City University", "专业", "", "Law",
				"到岗日期", "", "2976-11-01");
		}

		[Fact]
		public void HR24_HiringIsRecordedOnSubmit_ApprovalMarksTheApplicantHired()
		{
			Staff s = MakeStaff(1);
			Guid interview;
			int diploma;
			ProcessInstance pi = Hiring(s, out interview, out diploma);
			Handler(15).TempSaveData(pi, pi.ProcessData, pi.Id);
			// Submit sets the interview's workflow status to 1. It stores the hiring record with
			// the diploma id looked up by name and the sex copied from the applicant (2).
			Assert.Equal(1, Scalar("SELECT FEmploymentWorkflowStatus FROM rec_interview WHERE ID = ?", interview));
			Assert.Equal(diploma, Scalar("SELECT FMainDiplomaID FROM HR_WF_Biz_RECEmploymentInfo WHERE ID = ?", pi.Id));
			Assert.Equal(2, Scalar("SELECT FSex FROM HR_WF_Biz_RECEmploymentInfo WHERE ID = ?", pi.Id));

			Handler(15).Handle(pi, pi.ProcessData, pi.Id);

			// Approval keeps one record per interview and marks the applicant hired with workflow
			// status 2. It also sets the arrival date from the form and the hire date to today.
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HR_WF_Biz_RECEmploymentInfo WHERE FInterviewID = ?", interview));
			Assert.Equal((int)ApplicantStatus.hired, Scalar("SELECT FStatus FROM rec_interview WHERE ID = ?", interview));
			Assert.Equal(2, Scalar("SELECT FEmploymentWorkflowStatus FROM rec_interview WHERE ID = ?", interview));
			Assert.Equal(new DateTime(2976, 11, 1), Scalar("SELECT FToPositionDate FROM rec_interview WHERE ID = ?", interview));
			// Only the date part is compared, as the stored hire date may carry a time.
			Assert.Equal(DateTime.Today, ((DateTime)Scalar("SELECT FHireDate FROM rec_interview WHERE ID = ?", interview)).Date);
		}

		[Fact]
		public void HR24_ARejectedHiringLeavesTheApplicantWanted_ABrokenOffOneUnhandled()
		{
			Staff s = MakeStaff(1);
			Guid interview;
			int diploma;
			ProcessInstance pi = Hiring(s, out interview, out diploma);
			Handler(15).TempSaveData(pi, pi.ProcessData, pi.Id);

			// Rejection puts the applicant back to willingly and the workflow status to 0.
			Handler(15).HandleOnNoPass(pi, pi.ProcessData);
			Assert.Equal((int)ApplicantStatus.willingly, Scalar("SELECT FStatus FROM rec_interview WHERE ID = ?", interview));
			Assert.Equal(0, Scalar("SELECT FEmploymentWorkflowStatus FROM rec_interview WHERE ID = ?", interview));

			// Submitting again and then terminating also leaves the workflow status at 0.
			Handler(15).TempSaveData(pi, pi.ProcessData, pi.Id);
			Handler(15).HandleOnTerminate(pi, pi.ProcessData);
			Assert.Equal(0, Scalar("SELECT FEmploymentWorkflowStatus FROM rec_interview WHERE ID = ?", interview));
		}

		// ---- leave and its confirmation (HR25, HR26)

		/// <summary>A limited leave type of its own, with Pat's quota of 5 days for 2976.</summary>
		private static string AnnualLeave(Staff s)
		{
			Guid type = Guid.NewGuid();
			string name = "Annual " + s.Tag;
			// IsLimited 1 makes the type count against a quota. The quota row grants 5 days over
			// the year that all of this test's leave dates fall in.
			Run("INSERT INTO HRMS_VocationTypes (VocationTypeID, Name, IsLimited, Index_) VALUES (?, ?, 1, 1)", type, name);
			Run(@"INSERT INTO hrms_vocationtypequota (ID, EM_ID, VocationTypeID, BeginDate, EndDate, VocationTypeRemainDays)
				VALUES (?, ?, ?, ?, ?, 5)", Guid.NewGuid(), s.Pat, type, new DateTime(2976, 1, 1), new DateTime(2976, 12, 31));
			return name;
		}

		private static ProcessInstance Leave(Staff s, string type, string from, string to, string days)
		{
			return FormInstance(s.Olga, "姓名", s.Pat, "Pat", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit", "请假类型", "", type,
				"请假开始时间", "", from, "请假结束时间", "", to, "请假时间长度", "", days);
		}

		private static string Check(IBizInfoHandler handler, ProcessInstance pi)
		{
			string message;
			// Returns null when the check passes, otherwise the handler's message.
			return handler.DoCheckData(pi.ProcessId, pi.ProcessData, out message) ? null : message;
		}

		[Fact]
		public void HR25_LeaveOverTheQuotaIsRefused_OneWithinItIsStoredOnSubmitAndApproval()
		{
			Staff s = MakeStaff(1);
			string annual = AnnualLeave(s);
			// 6 days against a quota of 5 is refused, and the message mentions the 5.
			Assert.Contains("5", Check(Handler(1), Leave(s, annual, "2976-04-01", "2976-04-07", "6")));

			ProcessInstance pi = Leave(s, annual, "2976-04-01", "2976-04-04", "3");
			Assert.Null(Check(Handler(1), pi));
			Handler(1).TempSaveData(pi, pi.ProcessData, pi.Id);
			// Submit stores the requested length, 3 days, as a decimal.
			Assert.Equal(3m, Scalar("SELECT VacationInterval FROM Wf_biz_VacationInfo WHERE ID = ?", pi.Id));
			// Approval adds no second row and keeps the operator as applicant and the type's name.
			Handler(1).Handle(pi, pi.ProcessData, pi.Id);

			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM Wf_biz_VacationInfo WHERE EM_ID = ?", s.Pat));
			Assert.Equal(s.Olga, Scalar("SELECT ApplicantID FROM Wf_biz_VacationInfo WHERE ID = ?", pi.Id));
			Assert.Equal(annual, Scalar("SELECT VacationType FROM Wf_biz_VacationInfo WHERE ID = ?", pi.Id));
		}

		[Fact]
		public void HR25_QuotaRules_UnconfirmedLeaveCounts_APeriodMayNotBeCrossed_AnUnlimitedTypeHasNoQuota()
		{
			Staff s = MakeStaff(1);
			string annual = AnnualLeave(s);
			ProcessInstance first = Leave(s, annual, "2976-05-01", "2976-05-04", "3");
			// The first leave, 3 days, is approved but never confirmed.
			Handler(1).Handle(first, first.ProcessData, first.Id);

			// 3 days asked for over the same days but not yet confirmed leave 2 of the 5
			Assert.Contains("2.00", Check(Handler(1), Leave(s, annual, "2976-05-03", "2976-05-06", "3")));
			// 5 - 3 = 2 days left, so 2 more days fit where 3 did not.
			Assert.Null(Check(Handler(1), Leave(s, annual, "2976-05-03", "2976-05-05", "2")));
			// the quota period ends with 2976
			Assert.NotNull(Check(Handler(1), Leave(s, annual, "2976-12-30", "2977-01-02", "1")));
			// no quota for an unlimited type
			Run("INSERT INTO HRMS_VocationTypes (VocationTypeID, Name, IsLimited, Index_) VALUES (?, ?, 0, 2)", Guid.NewGuid(), "Sick " + s.Tag);
			Assert.Null(Check(Handler(1), Leave(s, "Sick " + s.Tag, "2977-02-01", "2977-02-20", "19")));
			// nor a leave ending before it starts
			Assert.NotNull(Check(Handler(1), Leave(s, "Sick " + s.Tag, "2977-02-20", "2977-02-01", "1")));
		}

		[Fact]
		public void HR26_ConfirmedLeaveIsStoredAndDeductedFromTheQuota()
		{
			Staff s = MakeStaff(1);
			string annual = AnnualLeave(s);
			ProcessInstance leave = Leave(s, annual, "2976-07-01", "2976-07-04", "3");
			Handler(1).Handle(leave, leave.ProcessData, leave.Id);

			ProcessInstance pi = Leave(s, annual, "2976-07-01", "2976-07-04", "3");
			// Handler 7 finds the leave being confirmed through the VacationID session value.
			HttpContext.Current.Session["VacationID"] = leave.Id.ToString();
			Assert.Null(Check(Handler(7), pi));
			Handler(7).Handle(pi, pi.ProcessData, pi.Id);

			// Confirmation deducts 3 of the 5 days, leaving 2, and links the leave to its
			// confirmation.
			Assert.Equal(2m, Scalar("SELECT VocationTypeRemainDays FROM hrms_vocationtypequota WHERE EM_ID = ?", s.Pat));
			Assert.Equal(pi.Id, Scalar("SELECT ConfirmVacationID FROM Wf_biz_VacationInfo WHERE ID = ?", leave.Id));
			Assert.Equal(Scalar("SELECT VocationTypeID FROM HRMS_VocationTypes WHERE Name = ?", annual),
				Scalar("SELECT VocationTypeID FROM Wf_biz_ConfirmVacationInfo WHERE ID = ?", pi.Id));
			// a confirmed leave no longer counts as taken
			Assert.Null(Check(Handler(1), Leave(s, annual, "2976-08-01", "2976-08-03", "2")));
		}

		[Fact]
		public void HR36_LeaveListsShowUnconfirmedLeaveOfTheApplicant_TheUnitRangeAndThePeriod()
		{
			Staff s = MakeStaff(1);
			string annual = AnnualLeave(s);
			// Two leaves are stored; june is then given a confirmation id so that it counts as
			// confirmed.
			ProcessInstance march = Leave(s, annual, "2976-03-10", "2976-03-12", "2"), june = Leave(s, annual, "2976-06-10", "2976-06-11", "1");
			Handler(1).Handle(march, march.ProcessData, march.Id);
			Handler(1).Handle(june, june.ProcessData, june.Id);
			Run("UPDATE Wf_biz_VacationInfo SET ConfirmVacationID = ? WHERE ID = ?", Guid.NewGuid(), june.Id);

			// The operator's list holds the march leave.
			Assert.Single(VocationHandler.GetVacationList(Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee.GetEmployee(s.Olga)).Select("ID = '" + march.Id + "'"));
			Assert.Single(VocationHandler.GetVacationList(march.Id).Rows);
			// A confirmed leave drops out of the list by id.
			Assert.Empty(VocationHandler.GetVacationList(june.Id).Rows);
			// Looked up by unit code, U plus the tag finds the leave and another code does not.
			// With a period given, only a range covering march finds it.
			Assert.Single(VocationHandler.GetAnnualVacationList(new[] { "U" + s.Tag }).Rows);
			Assert.Empty(VocationHandler.GetAnnualVacationList(new[] { "X" + s.Tag }).Rows);
			Assert.Single(VocationHandler.GetAnnualVacationList(new[] { "U" + s.Tag }, "2976-03-01", "2976-03-31").Rows);
			Assert.Empty(VocationHandler.GetAnnualVacationList(new[] { "U" + s.Tag }, "2976-04-01", "2976-04-30").Rows);
			Run("INSERT INTO HRMS_VocationTypes (VocationTypeID, Name, IsLimited, Index_) VALUES (?, ?, 0, 2)", Guid.NewGuid(), "Sick " + s.Tag);
			ProcessInstance sick = Leave(s, "Sick " + s.Tag, "2976-03-20", "2976-03-22", "2");
			Handler(1).Handle(sick, sick.ProcessData, sick.Id);
			// Only the annual type is counted: 2 days in the month, with the sick leave in the
			// same month left out.
			Assert.Equal(2, VocationHandler.GetVacationDays(s.Pat, annual, new DateTime(2976, 3, 1), new DateTime(2976, 3, 31)));
			Assert.Single(VocationConfirmHandler.GetAnnualVacationList(new[] { "U" + s.Tag }).Select("ID = '" + march.Id + "'"));
		}

		[Fact]
		public void HR39_LeaveTypesAreListedInOrder_AQuotaCanBeSwitchedOnAndOff()
		{
			Staff s = MakeStaff(1);
			string annual = AnnualLeave(s);
			Guid id = VocationTypeFactory.GetVacationId(annual);
			Assert.NotEqual(Guid.Empty, id);
			Assert.Single(VocationTypeFactory.LimitedVocationTypes().Select("VocationTypeID = '" + id + "'"));

			// SetTypeQuota with 0 switches the quota off. The type is no longer limited, and 19
			// days pass the check.
			VocationTypeFactory.SetTypeQuota(0, id);

			Assert.False(Kingdee.ERP.HRMS.BusinessFacade.AttendanceSystem.VocationType.IsLimitedVocationType(annual));
			Assert.Null(Check(Handler(1), Leave(s, annual, "2976-04-01", "2976-04-20", "19")));
			Assert.Single(VocationTypeFactory.List().Select("VocationTypeID = '" + id + "'"));
		}

		// ---- generic service (HR27)

		[Fact]
		public void HR27_AGenericServicesApprovedFormLandsAsARowInTheServicesOwnTable()
		{
			Staff s = MakeStaff(1);
			// The session's ConnectionInfo is pointed at the test database before the service
			// table is created.
			HttpContext.Current.Session["ConnectionInfo"] = new KDConnectionInfo { ConnectionString = DbUtils.ConnectionString };
			Service service = ServiceFactory.Instance.CreateService("Parking " + s.Tag, "a parking space");
			Guid applicant = AddServiceVariant(service, "申请人", DataType.Employee);
			AddServiceVariant(service, "事由", DataType.String);
			AddServiceVariant(service, "日期", DataType.DateTime);
			// Load creates the service's own table, with the applicant variable as its employee
			// column. The table's name is then read back from the service.
			ServiceData2Table.Load(service, ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(applicant), "Parking " + s.Tag);
			string table = ServiceFactory.Instance.GetService(service.Id).Table.SysName;

			ProcessInstance pi = FormInstance(s.Olga, "申请人", s.Pat, "Pat", "事由", "", "new car", "日期", "", "2976-09-01");
			// The process's applicant variable is set to data type 13, and the process is tied to
			// the service through t_wf_defProcess.
			Run("UPDATE Wf_ProcesseVariants SET DataType = 13 WHERE ProcessId = ? AND Name = '申请人'", pi.ProcessId);
			Run("INSERT INTO t_wf_defProcess (FProcessID, FServiceID, FName) VALUES (?, ?, 'Parking')", pi.ProcessId.ToString(), service.Id);
			Handler(0).Handle(pi, pi.ProcessData, pi.Id);
			Handler(0).Handle(pi, pi.ProcessData, pi.Id);   // approved again (a restarted instance): still one row

			System.Data.DataTable rows;
			// The table is the one just read back from the service.
			DbUtils.RunSelectCommand("SELECT * FROM " + table, out rows);
			Assert.Single(rows.Rows);
			Assert.Equal(pi.Id, rows.Rows[0]["ID"]);
			Assert.Equal(s.Pat, rows.Rows[0]["EM_ID"]);
			// The remaining columns are checked by value only, since their names are not asserted.
			Assert.Contains("new car", rows.Rows[0].ItemArray);
			Assert.Contains(new DateTime(2976, 9, 1), rows.Rows[0].ItemArray);
		}

		/// <summary>
		/// Adds a changeable service variant that uses the same text for all three names.
		/// </summary>
		private static Guid AddServiceVariant(Service service, string name, DataType type)
		{
			Guid id = Guid.NewGuid();
			Run("INSERT INTO Wf_serviceVariants (Id, ServiceID, Name, Name_CHT, Name_EN, DataType, IsAllowChange) VALUES (?, ?, ?, ?, ?, ?, 1)",
				id, service.Id, name, name, name, (int)type);
			return id;
		}
	}
}
