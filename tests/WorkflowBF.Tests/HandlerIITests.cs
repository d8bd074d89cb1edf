/*
 * Tests the workflow business handlers for staff movements end to end against a test database.
 * Each test seeds its own units, posts, job levels and two employees through MakeStaff, builds a
 * process instance whose form variables carry the request, and passes it to a handler looked up by
 * index. The assertions check the pending business record and the reserved position counts, run
 * the scheduler's due jobs at the effective date, and then check the employee, position and
 * change-record rows the job wrote. Withdraw tests then call SaveWithTrans on a withdraw object
 * and check that the rows were restored and the queued job was removed. MakeStaff must run first
 * in each test because it also creates the signed-in request, and Dispose clears that request
 * afterwards.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WebUI;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// HR handlers II: redeployment, in to not in service and back, secondment out and back,
	/// job-level change, and the withdraws of redeployment and job-level change. Each test puts in its
	/// own employee (Ed) on a counted post of one unit, a second unit with the post he moves to, an
	/// operator (Olga) signed in, and a process whose variables hold the form values. Effective dates
	/// lie in the 2980s, away from the other tests' scheduler runs.
	/// </summary>
	[Collection("System.Web")]   // the tests build an HttpContext (see SystemWebCollection)
	public class HandlerIITests : IDisposable
	{
		/// <summary>
		/// Holds the ids for one test's fixture. Every field gets a new Guid when a Staff is built,
		/// so rows written by different tests don't collide on keys.
		/// </summary>
		private class Staff
		{
			/// <summary>
			/// Position is the counted post in Unit that the employee starts on. NewPosition
			/// belongs to Unit2 and is the post each movement request targets.
			/// </summary>
			public Guid Unit = Guid.NewGuid(), Unit2 = Guid.NewGuid(), Position = Guid.NewGuid(), NewPosition = Guid.NewGuid();
			/// <summary>
			/// Level is the grade the employee holds after setup, and NewLevel is the grade the
			/// requests ask for. The withdraw tests expect GradeID to go back to Level.
			/// </summary>
			public Guid Level = Guid.NewGuid(), NewLevel = Guid.NewGuid();
			/// <summary>
			/// Each person has an employee id and a separate user id. The employee under test
			/// carries the requests, and the operator's user is the one signed in, whose employee
			/// id the withdraw log is expected to record.
			/// </summary>
			public Guid Ed = Guid.NewGuid(), EdUser = Guid.NewGuid(), Olga = Guid.NewGuid(), OlgaUser = Guid.NewGuid();
			/// <summary>
			/// Process is the field HR20 swaps for a fresh id so that its second request is built
			/// on a different process than the secondment it takes back.
			/// </summary>
			public Guid Process = Guid.NewGuid();
		}

		/// <summary>
		/// xUnit runs this after each test. Clearing HttpContext.Current keeps one test's signed-in
		/// request from carrying over to the next test in the shared System.Web collection.
		/// </summary>
		public void Dispose()
		{
			HttpContext.Current = null;
		}

		/// <summary>
		/// Seeds one fixture and signs the operator in. Every test calls it first, because the
		/// handlers and withdraws are checked against these rows and this user.
		/// </summary>
		private static Staff MakeStaff()
		{
			Staff s = new Staff();
			// The first eight hex characters of a new Guid keep unit codes and names distinct per
			// test, so "U" + tag and "V" + tag don't clash with earlier runs.
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			AddUnit(s.Unit, Guid.Empty, "U" + tag, "Sales " + tag, false);
			AddUnit(s.Unit2, Guid.Empty, "V" + tag, "Audit " + tag, false);
			// Position is placed in Unit and NewPosition in Unit2. HR16 relies on this split when
			// it expects the current in-position row to move to Unit2.
			Run("INSERT INTO ORG_Position (ID, UnitID, Name) VALUES (?, ?, 'Clerk'), (?, ?, 'Auditor')", s.Position, s.Unit, s.NewPosition, s.Unit2);
			Run("INSERT INTO Org_JobClass (ID, Name) VALUES (?, 'L1'), (?, 'L2')", s.Level, s.NewLevel);
			// Both people start on the same post. Only the first one's rows are changed by the
			// requests, and the second acts as the operator.
			AddEmployee(s.Ed, s.EdUser, "Ed " + tag, 1, 1, s.Position);
			AddEmployee(s.Olga, s.OlgaUser, "Olga " + tag, 1, 1, s.Position);
			Run("UPDATE HM_Employees SET Sex = 1 WHERE EM_ID IN (?, ?)", s.Ed, s.Olga);
			// Only the employee under test gets Level as GradeID. That value is what the
			// redeployment and job-level withdraws are expected to restore.
			Run("UPDATE HM_EM_WorkInfo SET GradeID = ? WHERE EM_ID = ?", s.Level, s.Ed);
			// A current, primary in-position row on the old post, dated well before any request.
			// HR30 expects HM_EM_WorkInfo.InPositionDate to come back to this same date after the
			// withdraw.
			Run(@"INSERT INTO Wf_biz_InPositionInfo (ID, EM_ID, PositionID, UnitID, InPositionDate, IsPrimary, IsCurStatus)
				VALUES (?, ?, ?, ?, ?, 1, 1)", Guid.NewGuid(), s.Ed, s.Position, s.Unit, new DateTime(2960, 1, 1));

			// a signed-in request
			NewRequest();
			// The user is looked up by "u" followed by the operator's user id in N format, that is
			// 32 hex digits without hyphens. The withdraw tests then expect this operator's
			// employee id in HRMS_WithdrawLog.FOperatorID.
			WebUtils.CurrentUser = User.GetUser("u" + s.OlgaUser.ToString("N"));
			return s;
		}

		/// <summary>An instance of the process whose form holds the values: name, value id, value text, ...</summary>
		private static ProcessInstance Instance(Staff s, params object[] values)
		{
			// Every instance is started on the fixture's Process by the operator, with a fixed
			// application-date variable. HR19 and HR20 expect that date to appear as
			// ApplicationDate. The values come in triples of name, id and text, so a variable with
			// no id passes "" as its middle item.
			return FormInstance(s.Process, s.Olga, "<TempVariant><Variant name=\"申请日期\" value=\"2980-01-02\" /></TempVariant>", values);
		}

		private static IBizInfoHandler Handler(int index)
		{
			// Handlers are picked by integer index. The tables asserted after each call show what
			// each index writes: 4 writes Wf_biz_RedployInfo, 8 writes
			// wf_biz_inunactivatedserviceinfo, 9 writes wf_biz_inActiveServiceInfo, 10 writes
			// Wf_biz_TransferOutInfo, 11 writes Wf_biz_TransferInInfo and 14 writes
			// HR_Wf_biz_RankChangeInfo.
			return BizInfoHandlerManager.Instance.GetBizInfoHandler(index);
		}

		private static ProcessInstance ApprovedRedeployment(Staff s, string date)
		{
			// The date fills both the department-entry variable and the planned-effective
			// variable. HR16 then expects the job to be queued at that date and EnterDeptDate to
			// equal it after the run.
			ProcessInstance pi = Instance(s, "异动对象", s.Ed, "Ed", "异动类型", Guid.NewGuid(), "transfer",
				"异动对象异动前的职位", s.Position, "Clerk", "异动对象异动后的职位", s.NewPosition, "Auditor",
				"异动对象异动前的职级", s.Level, "L1", "异动对象异动后的职级", s.NewLevel, "L2",
				"入司日期", "", "2960-01-01", "入部门日期", "", date, "拟生效日期", "", date, "具体原因", "", "needed there");
			// The instance id is passed as the third argument, and every later query finds the
			// business record and its scheduler job by pi.Id.
			Handler(4).Handle(pi, pi.ProcessData, pi.Id);
			return pi;
		}

		[Fact]
		public void HR16_RedeploymentApprovedQueuesItsJob_TheRunMovesTheEmployee()
		{
			Staff s = MakeStaff();
			ProcessInstance pi = ApprovedRedeployment(s, "2981-03-01");

			// On approval the record stays pending (0) and each post reserves one move: an
			// outgoing one on the old post and an incoming one on the new post.
			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM Wf_biz_RedployInfo WHERE ID = ?", pi.Id));
			Assert.Equal(1, Scalar("SELECT redployOutOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(1, Scalar("SELECT redployInOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));
			// Exactly one job is expected, keyed by the handler's type name and the effective
			// date, with the instance id somewhere in its Args.
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE TaskName = ? AND StartAtTime = ? AND Args LIKE ?",
				"Kingdee.ERP.HRMS.Base.Workflow.RedeployHandler,WorkflowBF", new DateTime(2981, 3, 1), "%" + pi.Id + "%"));

			// Running the due jobs at the effective date is what fires the queued redeployment
			// job.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2981, 3, 1));

			// After the run the record is effective (1), and primary post, grade, department date
			// and current unit have all moved to the new values.
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_RedployInfo WHERE ID = ?", pi.Id));
			Assert.Equal(s.NewPosition, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 1", s.Ed));
			Assert.Equal(s.NewLevel, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(new DateTime(2981, 3, 1), Scalar("SELECT EnterDeptDate FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(s.Unit2, Scalar("SELECT UnitID FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			Assert.Equal("ChangePosition", Scalar("SELECT FChangeType FROM HM_EM_ChangeRecord WHERE EM_ID = ?", s.Ed));
			// Both reservations are released once the move is real, and a salary synchronisation
			// job carrying the instance id has been queued.
			Assert.Equal(0, Scalar("SELECT redployOutOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(0, Scalar("SELECT redployInOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE TaskName = ? AND Args LIKE ?",
				"Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade", "%" + pi.Id + "%"));
		}

		[Fact]
		public void HR30_WithdrawingAnEffectiveRedeploymentPutsTheEmployeeBack()
		{
			Staff s = MakeStaff();
			ProcessInstance pi = ApprovedRedeployment(s, "2981-04-01");
			// The job is run first, so this withdraw undoes a redeployment that has already taken
			// effect.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2981, 4, 1));

			// The second argument is 1 here, matching the record's effective status, and 0 in the
			// pending test below.
			new RedeployWithdraw(pi.Id, 1, "not needed").SaveWithTrans();

			// The old post, grade and in-position date are restored from the fixture. Exactly one
			// current in-position row must remain, so the row opened by the move has to be closed
			// again.
			Assert.Equal(s.Position, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 1", s.Ed));
			Assert.Equal(s.Level, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(new DateTime(2960, 1, 1), Scalar("SELECT InPositionDate FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(s.Position, Scalar("SELECT PositionID FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			// A withdrawn record ends at status 2, and no scheduler job may still mention the
			// instance id.
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_RedployInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%"));
			Assert.Equal(s.Olga, Scalar("SELECT FOperatorID FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
		}

		[Fact]
		public void HR30_WithdrawingAPendingRedeploymentGivesBothCountsBackAndDropsItsJob()
		{
			Staff s = MakeStaff();
			ProcessInstance pi = ApprovedRedeployment(s, "2981-05-01");

			// The withdraw is made before any run, so only the reservations and the queued job
			// have to be undone.
			new RedeployWithdraw(pi.Id, 0, "wrong post").SaveWithTrans();

			Assert.Equal(0, Scalar("SELECT redployOutOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(0, Scalar("SELECT redployInOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_RedployInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%"));
			Assert.Equal(s.Olga, Scalar("SELECT FOperatorID FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
			// The primary post is unchanged because the move never ran.
			Assert.Equal(s.Position, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 1", s.Ed));
		}

		/// <summary>
		/// The job id must already exist in ORG_Job, which is why each caller inserts it first. The
		/// date is the planned effective date of the level change.
		/// </summary>
		private static ProcessInstance ApprovedRankChange(Staff s, Guid job, string date)
		{
			ProcessInstance pi = Instance(s, "职员", s.Ed, "Ed", "职位", s.Position, "Clerk", "组织单元", s.Unit, "Sales",
				"职务", job, "Clerk", "变动前职级", s.Level, "L1", "变动后职级", s.NewLevel, "L2", "变动类型", Guid.NewGuid(), "promotion",
				"申请日期", "", "2981-01-02", "生效日期", "", date, "原因", "", "good work");
			// Handler 14 leaves the HR_Wf_biz_RankChangeInfo row pending (FIsValidStatus 0) until
			// its job runs.
			Handler(14).Handle(pi, pi.ProcessData, pi.Id);
			return pi;
		}

		[Fact]
		public void HR21_HR31_JobLevelChangeRunsOnItsDate_WithdrawingItGivesTheOldLevelBack()
		{
			Staff s = MakeStaff();
			Guid job = Guid.NewGuid();
			Run("INSERT INTO ORG_Job (ID, Name) VALUES (?, 'Clerk')", job);
			// An open history row for L1 with an earlier start date. After the withdraw the test
			// expects L1 to be the open row again and FInJobLevelDate to equal this start date.
			Run("INSERT INTO HM_EM_JobLevelHistory (ID, EM_ID, FJobLevelName, FStartDate) VALUES (?, ?, 'L1', ?)", Guid.NewGuid(), s.Ed, new DateTime(2970, 1, 1));
			ProcessInstance pi = ApprovedRankChange(s, job, "2981-06-01");
			Assert.Equal(0, Scalar("SELECT FIsValidStatus FROM HR_Wf_biz_RankChangeInfo WHERE ID = ?", pi.Id));

			// The run makes the change effective: GradeID becomes NewLevel and L2 becomes the only
			// open history row.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2981, 6, 1));

			Assert.Equal(1, Scalar("SELECT FIsValidStatus FROM HR_Wf_biz_RankChangeInfo WHERE ID = ?", pi.Id));
			Assert.Equal(s.NewLevel, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal("L2", Scalar("SELECT FJobLevelName FROM HM_EM_JobLevelHistory WHERE EM_ID = ? AND FEndDate IS NULL", s.Ed));

			// Reason is set through the initializer and is expected back in
			// HRMS_WithdrawLog.FReason.
			new RankChangeWithdraw(pi.Id) { Reason = "too early" }.SaveWithTrans();

			Assert.Equal(2, Scalar("SELECT FIsValidStatus FROM HR_Wf_biz_RankChangeInfo WHERE ID = ?", pi.Id));
			Assert.Equal(s.Level, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(new DateTime(2970, 1, 1), Scalar("SELECT FInJobLevelDate FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal("L1", Scalar("SELECT FJobLevelName FROM HM_EM_JobLevelHistory WHERE EM_ID = ? AND FEndDate IS NULL", s.Ed));
			Assert.Equal("too early", Scalar("SELECT FReason FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
		}

		[Fact]
		public void HR31_WithdrawingAPendingJobLevelChangeDropsItsJob()
		{
			Staff s = MakeStaff();
			Guid job = Guid.NewGuid();
			Run("INSERT INTO ORG_Job (ID, Name) VALUES (?, 'Clerk')", job);
			ProcessInstance pi = ApprovedRankChange(s, job, "2981-07-01");

			// Withdrawn before its date, so the test only expects status 2, no job left for the
			// instance, and the operator recorded in the log.
			new RankChangeWithdraw(pi.Id) { Reason = "no budget" }.SaveWithTrans();

			Assert.Equal(2, Scalar("SELECT FIsValidStatus FROM HR_Wf_biz_RankChangeInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%"));
			Assert.Equal(s.Olga, Scalar("SELECT FOperatorID FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
		}

		[Fact]
		public void HR17_InToNotInServiceApproved_TheRunTakesTheEmployeeOutOfService()
		{
			Staff s = MakeStaff();
			// Employee type 77, which the form passes as text, is counted in position numbers
			// (InPositionNumber 1).
			WorkType(77, 1);
			ProcessInstance pi = Instance(s, "不在职对象", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Sales",
				"不在职开始日期", "", "2982-03-01", "不在职通知日期", "", "2982-02-01", "不在职类别", "2", "long leave",
				"不在职原因", Guid.NewGuid(), "study", "在职转不在职后管理部门", s.Unit2, "Audit", "职员类型", "77", "on leave",
				"备注", "", "back in a year");
			// The remark variable is expected to end up as Description on the pending record.
			Handler(8).Handle(pi, pi.ProcessData, pi.Id);

			Assert.Equal("back in a year", Scalar("SELECT Description FROM wf_biz_inunactivatedserviceinfo WHERE ID = ? AND IsValidStatus = 0", pi.Id));
			// The old post reserves one in-to-not-in-service move until the job runs.
			Assert.Equal(1, Scalar("SELECT inToUnActOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2982, 3, 1));

			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM wf_biz_inunactivatedserviceinfo WHERE ID = ?", pi.Id));
			// After the run the employee's Status is 4 and the login is stopped. The position row
			// stays for position setting but drops out of the unit count (IsInludedInUnitCount 0).
			Assert.Equal(4, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(true, Scalar("SELECT isstop FROM HRMS_Users WHERE ID = ?", s.EdUser));
			Assert.Equal(77, Convert.ToInt32(Scalar("SELECT Type_ FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed)));
			Assert.Equal(true, Scalar("SELECT IsInludedInPositionSetting FROM ORG_Position_Employee WHERE EmID = ? AND PositionID = ? AND IsInludedInUnitCount = 0", s.Ed, s.Position));
			Assert.Equal(0, Scalar("SELECT inToUnActOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			// The management unit picked on the form (Unit2) becomes the current out-of-position
			// management unit, and an OuterCompany change record is written.
			Assert.Equal(s.Unit2, Scalar("SELECT ManageUnitID FROM hm_em_outofpositionmanageunit WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			Assert.Equal("OuterCompany", Scalar("SELECT FChangeType FROM HM_EM_ChangeRecord WHERE EM_ID = ?", s.Ed));
		}

		[Fact]
		public void HR17_TheInHouseEnginesApprovalKeepsTheRemarkToo()
		{
			Staff s = MakeStaff();
			// A published process row is inserted for this test's process before approval.
			Run("INSERT INTO Wf_Processes (Id, Name, PublicationStatus, Version) VALUES (?, 'out of service', 1, 1)", s.Process);
			ProcessInstance pi = Instance(s, "不在职对象", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Sales",
				"不在职开始日期", "", "2982-04-01", "不在职通知日期", "", "2982-03-01", "不在职类别", "2", "long leave",
				"不在职原因", Guid.NewGuid(), "study", "在职转不在职后管理部门", s.Unit2, "Audit", "职员类型", "77", "on leave",
				"备注", "", "sabbatical");
			// The two-argument Handle passes no instance id, yet the record is still found by
			// pi.Id with the remark stored.
			Handler(8).Handle(pi, pi.ProcessData);

			Assert.Equal("sabbatical", Scalar("SELECT Description FROM wf_biz_inunactivatedserviceinfo WHERE ID = ? AND IsValidStatus = 0", pi.Id));
		}

		[Fact]
		public void HR18_BackInServiceApproved_TheRunPutsTheEmployeeOnHisNewPost()
		{
			Staff s = MakeStaff();
			WorkType(78, 1);
			// These three updates reproduce the state the not-in-service run leaves behind, so the
			// back-in-service request starts from it.
			Run("UPDATE HM_Employees SET Status = 4 WHERE EM_ID = ?", s.Ed);
			Run("UPDATE HRMS_Users SET isstop = 1 WHERE ID = ?", s.EdUser);
			Run("UPDATE ORG_Position_Employee SET IsInludedInUnitCount = 0 WHERE EmID = ?", s.Ed);
			ProcessInstance pi = Instance(s, "不在职转在职对象", s.Ed, "Ed", "不在职转在职类型", Guid.NewGuid(), "return",
				"不在职转在职前的职位", s.Position, "Clerk", "不在职转在职后的职位", s.NewPosition, "Auditor",
				"不在职转在职后的职级", s.NewLevel, "L2", "职员类型", "78", "regular",
				"拟生效日期", "", "2983-03-01", "不在职转在职原因", "", "study finished");
			// The reservation falls on NewPosition, the post the employee returns to, not on the
			// post he was out from.
			Handler(9).Handle(pi, pi.ProcessData, pi.Id);

			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM wf_biz_inActiveServiceInfo WHERE ID = ?", pi.Id));
			Assert.Equal(1, Scalar("SELECT unToInActOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2983, 3, 1));

			// After the run the employee is active again (Status 1) with the login unstopped, type
			// 78, grade NewLevel, and NewPosition counted in the unit and current.
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM wf_biz_inActiveServiceInfo WHERE ID = ?", pi.Id));
			Assert.Equal(1, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(false, Scalar("SELECT isstop FROM HRMS_Users WHERE ID = ?", s.EdUser));
			Assert.Equal(78, Convert.ToInt32(Scalar("SELECT Type_ FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed)));
			Assert.Equal(s.NewLevel, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(s.NewPosition, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 1 AND IsInludedInUnitCount = 1", s.Ed));
			Assert.Equal(s.NewPosition, Scalar("SELECT PositionID FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			Assert.Equal(0, Scalar("SELECT unToInActOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));
			Assert.Equal("ReEnterCompany", Scalar("SELECT FChangeType FROM HM_EM_ChangeRecord WHERE EM_ID = ?", s.Ed));
		}

		private static ProcessInstance ApprovedSecondmentOut(Staff s, string date)
		{
			// The three "1" values are passed as text for the secondment's unit and headcount
			// options. The date fills both the planned effective date and the report date.
			ProcessInstance pi = Instance(s, "借调对象", s.Ed, "Ed", "借调前的职位", s.Position, "Clerk", "借调后的职位", s.NewPosition, "Auditor",
				"借调后的职级", s.NewLevel, "L2", "借调后从属组织单元", "", "1", "是否占非所属组织单元人数", "", "1",
				"是否占非所属组织单元职位编制", "", "1", "借调类型", Guid.NewGuid(), "project", "借调原因", "", "audit season",
				"拟生效日期", "", date, "拟报到日期", "", date);
			Handler(10).Handle(pi, pi.ProcessData, pi.Id);
			return pi;
		}

		[Fact]
		public void HR19_SecondmentOutApproved_TheRunSecondsTheEmployeeToTheOtherPost()
		{
			Staff s = MakeStaff();
			ProcessInstance pi = ApprovedSecondmentOut(s, "2984-03-01");

			// ApplicationDate is taken from the instance's fixed application-date variable, and
			// ReckonDate from the date passed in.
			Assert.Equal(new DateTime(2980, 1, 2), Scalar("SELECT ApplicationDate FROM Wf_biz_TransferOutInfo WHERE ID = ? AND IsValidStatus = 0", pi.Id));
			Assert.Equal(new DateTime(2984, 3, 1), Scalar("SELECT ReckonDate FROM Wf_biz_TransferOutInfo WHERE ID = ?", pi.Id));
			Assert.Equal(1, Scalar("SELECT tempTransInOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2984, 3, 1));

			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_TransferOutInfo WHERE ID = ?", pi.Id));
			// After the run the employee holds two position rows: NewPosition as primary with
			// tempTransfertype 1, and the old post kept as non-primary with 0.
			Assert.Equal(s.NewPosition, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 1 AND tempTransfertype = 1", s.Ed));
			Assert.Equal(s.Position, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 0 AND tempTransfertype = 0", s.Ed));
			Assert.Equal(new DateTime(2980, 1, 2), Scalar("SELECT ApplicationDate FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND PositionID = ? AND IsCurStatus = 1", s.Ed, s.NewPosition));
			Assert.Equal(s.NewPosition, Scalar("SELECT PositionID FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND IsCurStatus = 1 AND IsPrimary = 1", s.Ed));
			// The in-position date and the grade take the secondment's effective date and level,
			// and the change record type is ChangeTransferPosition.
			Assert.Equal(new DateTime(2984, 3, 1), Scalar("SELECT InPositionDate FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(s.NewLevel, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(0, Scalar("SELECT tempTransInOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));
			Assert.Equal("ChangeTransferPosition", Scalar("SELECT FChangeType FROM HM_EM_ChangeRecord WHERE EM_ID = ?", s.Ed));
		}

		[Fact]
		public void HR20_HR37_SecondmentBackApproved_TheRunPutsTheEmployeeBackOnHisPost()
		{
			Staff s = MakeStaff();
			Guid type = Guid.NewGuid();
			// A secondment type whose FName_EN is 'project'. The list asserted below expects
			// "project" in transfertypename.
			Run("INSERT INTO hr_base_publiccode (FID, FName, FName_EN) VALUES (?, '项目借调', 'project')", type);
			ProcessInstance outPi = ApprovedSecondmentOut(s, "2985-03-01");
			// Points the secondment-out record at this type, because the handler stored a random
			// type id.
			Run("UPDATE Wf_biz_TransferOutInfo SET TransferOutType = ? WHERE ID = ?", type, outPi.Id);
			// The secondment has to be effective before it appears in the lists that offer it to
			// be taken back.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2985, 3, 1));
			// the secondment lists offer the secondment to take back
			Assert.Equal("project", TransferInHandler.GetTransferOutListByEmid(s.Ed).Rows[0]["transfertypename"]);
			Assert.Equal(1, TransferInHandler.GetTransferOutList(outPi.Id).Rows.Count);

			// A fresh process id means the back request is a separate instance with its own record
			// id.
			s.Process = Guid.NewGuid();
			// The secondment-out record id variable links this request to outPi, whose
			// IsTransferIn the run is expected to set.
			ProcessInstance pi = Instance(s, "借调对象", s.Ed, "Ed", "借调调出ID", outPi.Id, "", "借调后调回的职位", s.Position, "Clerk",
				"借调后调回的职级", s.Level, "L1", "借调调回类型", Guid.NewGuid(), "back", "拟生效日期", "", "2985-09-01",
				"借调期工作总结", "", "audit done");
			Handler(11).Handle(pi, pi.ProcessData, pi.Id);

			Assert.Equal(new DateTime(2980, 1, 2), Scalar("SELECT ApplicationDate FROM Wf_biz_TransferInInfo WHERE ID = ? AND IsValidStatus = 0", pi.Id));
			// The take-back reserves an outgoing move on NewPosition, the post the employee was
			// seconded to.
			Assert.Equal(1, Scalar("SELECT tempTransBackOutOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2985, 9, 1));

			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_TransferInInfo WHERE ID = ?", pi.Id));
			Assert.Equal(1, Scalar("SELECT IsTransferIn FROM Wf_biz_TransferOutInfo WHERE ID = ?", outPi.Id));
			// After the run only one position row is left: the old post, primary, with
			// tempTransfertype NULL. The secondment no longer shows in the employee's list.
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM ORG_Position_Employee WHERE EmID = ?", s.Ed));
			Assert.Equal(s.Position, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 1 AND tempTransfertype IS NULL", s.Ed));
			Assert.Equal(new DateTime(2980, 1, 2), Scalar("SELECT ApplicationDate FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			Assert.Equal(s.Level, Scalar("SELECT GradeID FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(0, Scalar("SELECT tempTransBackOutOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));
			Assert.Equal(0, TransferInHandler.GetTransferOutListByEmid(s.Ed).Rows.Count);
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HM_EM_ChangeRecord WHERE EM_ID = ? AND FChangeType = 'ChangeEndTransferPosition'", s.Ed));
		}

		[Fact]
		public void HR33_ARedeploymentShowsAsTheLastRecordAndOtherPendingBusinessIsListed()
		{
			Staff s = MakeStaff();
			ProcessInstance pi = ApprovedRedeployment(s, "2986-03-01");
			Guid type = Guid.NewGuid();
			// The type row and the RedeployID link below let the last-record query show the
			// redeployment with a named type.
			Run("INSERT INTO Wf_biz_RedeployType (ID, Name) VALUES (?, 'transfer')", type);
			Run("UPDATE Wf_biz_RedployInfo SET RedeployID = ? WHERE ID = ?", type, pi.Id);
			// A pending job-level change for the same employee, so each withdraw has another
			// pending business to list.
			Run("INSERT INTO HR_Wf_biz_RankChangeInfo (ID, EM_ID, FEmployeeName, FIsValidStatus) VALUES (?, ?, 'Ed', 0)", Guid.NewGuid(), s.Ed);

			System.Data.DataTable last = new RedeployWithdraw().GetEmpLastRecord(s.Ed);
			Assert.Equal(pi.Id, last.Rows[0]["ID"]);
			// RedeployDate comes back as text in year-month-day form, and Status as the resource
			// string under that key.
			Assert.Equal("2986-03-01", last.Rows[0]["RedeployDate"]);
			Assert.Equal(HRResource.GetResource("未生效", "009004025550"), last.Rows[0]["Status"]);
			System.Data.DataTable other = new RedeployWithdraw().GetOtherStatusOfWorkflowByEmpId(s.Ed);
			// Seen from the redeployment, the pending job-level change is the one other row, with
			// Type "8". Seen from the job-level change, the redeployment is listed with Type "4".
			Assert.Equal("8", other.Rows[0]["Type"]);
			Assert.Equal(1, other.Rows.Count);
			Assert.Equal("4", new RankChangeWithdraw().GetOtherStatusOfWorkflowByEmpId(s.Ed).Rows[0]["Type"]);
		}

		[Fact]
		public void HR34_ARedeploymentWhoseJobFailedIsFoundLost()
		{
			Staff s = MakeStaff();
			ProcessInstance pi = ApprovedRedeployment(s, "2986-04-01");
			// Not lost while the record is still pending and its job hasn't run.
			Assert.False(Redeploy.IsLost(s.Ed, s.Position, new DateTime(2986, 4, 1)));
			// the record is gone from the pending ones (a withdraw that left the job behind): the job fails
			Run("UPDATE Wf_biz_RedployInfo SET IsValidStatus = 2 WHERE ID = ?", pi.Id);
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2986, 4, 1));

			// After the failed run the redeployment counts as lost for that post and date, and the
			// employee's primary post is unchanged.
			Assert.True(Redeploy.IsLost(s.Ed, s.Position, new DateTime(2986, 4, 1)));
			Assert.Equal(s.Position, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 1", s.Ed));
		}

		[Fact]
		public void HR35_BusinessRecordsLoadSaveAndGoByTheirIds()
		{
			Staff s = MakeStaff();
			ProcessInstance pi = ApprovedRedeployment(s, "2986-05-01");
			// Loading by id reads back the form's type text as RedeployType.
			Redeploy redeploy = new Redeploy(pi.Id);
			Assert.Equal("transfer", redeploy.RedeployType);
			redeploy.RedeployType = "promotion";
			redeploy.RedeployDate = new DateTime(2986, 6, 1);
			redeploy.SaveWithTrans();
			// The property is saved to the RedployType column, spelled as it stands.
			Assert.Equal("promotion", Scalar("SELECT RedployType FROM Wf_biz_RedployInfo WHERE ID = ?", pi.Id));
			Assert.Equal(new DateTime(2986, 6, 1), new Redeploy(pi.Id).RedeployDate);
			// The field names and values are parallel arrays, with the values given as strings.
			Assert.True(Redeploy.Exist(new[] { "EM_ID", "IsValidStatus" }, new[] { s.Ed.ToString(), "0" }));

			// The new record gets only ID, EM_ID and B_Salary. The first Save must insert the row
			// and the second must update that same row, which the reads back by id confirm.
			Redeploy copy = new Redeploy();
			copy.ID = Guid.NewGuid();
			copy.EM_ID = s.Ed;
			// 1200.5 and 1300.5 are exact in float, so the equality checks aren't affected by
			// rounding.
			copy.B_Salary = 1200.5f;
			copy.Save();
			Assert.Equal(1200.5f, new Redeploy(copy.ID).B_Salary);
			copy.B_Salary = 1300.5f;
			copy.Save();
			Assert.Equal(1300.5f, new Redeploy(copy.ID).B_Salary);
			new Redeploy(copy.ID).Delete();
			Assert.False(Redeploy.Exist("ID", copy.ID.ToString()));

			Guid inToUn = Guid.NewGuid(), unToIn = Guid.NewGuid(), transOut = Guid.NewGuid(), transIn = Guid.NewGuid();
			// The minimal rows below are read back through the collection classes. transIn points
			// to transOut through TransferOutID.
			Run("INSERT INTO wf_biz_inunactivatedserviceinfo (ID, EM_ID, EmpType, Position) VALUES (?, ?, 3, 'Clerk')", inToUn, s.Ed);
			Run("INSERT INTO wf_biz_inActiveServiceInfo (ID, EM_ID, EmpType, A_PositionID) VALUES (?, ?, 3, ?)", unToIn, s.Ed, s.NewPosition);
			Run("INSERT INTO Wf_biz_TransferOutInfo (ID, EM_ID, B_PositionID, TransferOutUnit) VALUES (?, ?, ?, 1)", transOut, s.Ed, s.NewPosition);
			Run("INSERT INTO Wf_biz_TransferInInfo (ID, EM_ID, TransferOutID) VALUES (?, ?, ?)", transIn, s.Ed, transOut);
			Assert.Equal("Clerk", new InToUnCollection(Ids(inToUn))[0].Position);
			Assert.Equal(s.NewPosition, new UnToInCollection(Ids(unToIn))[0].A_PositionID);
			Assert.Equal(1, new TransferOutCollection(Ids(transOut))[0].TransferOutUnit);
			Assert.Equal(transOut, new TransferInCollection(Ids(transIn))[0].TransferOutID);
			// Reloads the take-back record by id, changes PaEffectiveDate, saves, and expects a
			// fresh load to return the new date.
			TransferIn transferIn = new TransferIn(transIn);
			transferIn.PaEffectiveDate = new DateTime(2986, 8, 1);
			transferIn.Save();
			Assert.Equal(new DateTime(2986, 8, 1), new TransferIn(transIn).PaEffectiveDate);
		}

		[Fact]
		public void HR38_JobLevelChangesAreListedForWithdrawWithTheirStatus()
		{
			Staff s = MakeStaff();
			Guid job = Guid.NewGuid();
			Run("INSERT INTO ORG_Job (ID, Name) VALUES (?, 'Clerk')", job);
			ProcessInstance pi = ApprovedRankChange(s, job, "2986-07-01");

			// The second search value is empty, and the result is expected to hold only this
			// employee's one pending change, with its status shown as text and its new level name.
			System.Data.DataTable list = RankChangeHandler.GetRankChangeInfo(new[] { s.Ed.ToString(), "" });
			Assert.Equal(1, list.Rows.Count);
			Assert.Equal(pi.Id, list.Rows[0]["ID"]);
			Assert.Equal(HRResource.GetResource("未生效", "009004025550"), list.Rows[0]["FISVALIDSTATUS"]);
			Assert.Equal("L2", list.Rows[0]["FNewJobLevelName"]);
		}

		[Fact]
		public void HR39_RedeploymentAndOutOfServiceTypesAreListed()
		{
			// The redeployment type list is expected to already contain a row with this name. No
			// row is seeded for it here.
			Assert.Contains(RedeployTypeFactory.List().Rows.Cast<System.Data.DataRow>(), r => (string)r["Name"] == "职位移动");
			// Deleting id 79 first lets the insert run again against a database that already has
			// it.
			Run("DELETE FROM wf_biz_InUnActivatedServiceType WHERE ID = 79");
			Run("INSERT INTO wf_biz_InUnActivatedServiceType (ID, Name) VALUES (79, 'long leave')");
			Assert.Contains(InToUnTypeFactory.List().Rows.Cast<System.Data.DataRow>(), r => (string)r["Name"] == "long leave");
		}

		/// <summary>
		/// Builds a one-row table with a Guid "ID" column, the shape the collection constructors
		/// above are given.
		/// </summary>
		private static System.Data.DataTable Ids(Guid id)
		{
			System.Data.DataTable table = new System.Data.DataTable();
			table.Columns.Add("ID", typeof(Guid));
			table.Rows.Add(id);
			return table;
		}

		/// <summary>An employee type of this file's own (ids 77 to 79), counted in the headcount or not.</summary>
		private static void WorkType(int id, int inPositionNumber)
		{
			// Deleting first makes the insert repeatable across runs. The types are written with
			// FInPosition 0 and the headcount flag given by the caller.
			Run("DELETE FROM hm_em_worktype WHERE ID = ?", id);
			Run("INSERT INTO hm_em_worktype (ID, InPositionNumber, FInPosition) VALUES (?, ?, 0)", id, inPositionNumber);
		}
	}
}
