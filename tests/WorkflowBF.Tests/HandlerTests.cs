/*
 * Checks the business handlers behind the resignation, dismissal, retirement and re-engagement
 * services against a real database, using the TestDb helpers. Each test calls MakeStaff first. It
 * inserts a unit, two posts and two employees, then signs Olga in on a new request, so it must run
 * before anything reads WebUtils.CurrentUser or HttpContext.Current; Dispose clears that context
 * afterwards. Form values travel as flat triples (key-data name, value id, value text) through
 * Instance or BuiltInData into a process instance. A service's handler stores the application,
 * SimpleSchedulerService.RunDueJobs on the effective date applies it, and Scalar reads the tables
 * back.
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
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Human;
using Kingdee.ERP.HRMS.WebUI;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// HR handlers I: resignation, dismissal, retirement, re-engagement. Each test puts in
	/// its own employee (Ed) holding a post counted in the headcount, with an account, and an operator
	/// (Olga) signed in; a process whose variables are the service's key data, and an instance of it
	/// holding the form values. Effective dates lie in the 2970s, so that no other test's scheduler
	/// run picks these jobs up.
	/// </summary>
	[Collection("System.Web")]   // the tests build an HttpContext (see SystemWebCollection)
	public class HandlerTests : IDisposable
	{
		/// <summary>
		/// Fresh ids for every object of one test, so tests sharing the database do not meet on the
		/// same rows.
		/// </summary>
		private class Staff
		{
			/// <summary>
			/// Unit holds both posts. Position is the post of both Ed and Olga; NewPosition serves
			/// as the re-engagement target and as a post with no failed job in HR34.
			/// </summary>
			public Guid Unit = Guid.NewGuid(), Position = Guid.NewGuid(), NewPosition = Guid.NewGuid();
			/// <summary>
			/// Each employee has a separate user id: isstop checks read EdUser, while OlgaUser is
			/// the signed-in account and the approver in the engine test.
			/// </summary>
			public Guid Ed = Guid.NewGuid(), EdUser = Guid.NewGuid(), Olga = Guid.NewGuid(), OlgaUser = Guid.NewGuid();
			/// <summary>
			/// Instance passes this to FormInstance. Tests that need a second instance with other
			/// key data assign a new Guid here first.
			/// </summary>
			public Guid Process = Guid.NewGuid();
		}

		/// <summary>
		/// Runs after each test in the System.Web collection.
		/// </summary>
		public void Dispose()
		{
			// Drops the request NewRequest built in MakeStaff, so the next test does not start
			// with Olga still signed in.
			HttpContext.Current = null;
		}

		/// <summary>
		/// status is written to Ed's employee row, and only status 1 makes his in-position record
		/// current. For example, MakeStaff(3) in the re-engagement test gives IsCurStatus 0. Olga
		/// is created with status 1 on the same post.
		/// </summary>
		private static Staff MakeStaff(int status)
		{
			Staff s = new Staff();
			// The first 8 hex digits of a new Guid keep unit and employee names distinct between
			// tests.
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			AddUnit(s.Unit, Guid.Empty, "U" + tag, "Unit " + tag, false);
			// Both posts go in one statement, with parameters bound in order, three per row.
			Run("INSERT INTO ORG_Position (ID, UnitID, Name) VALUES (?, ?, ?), (?, ?, ?)", s.Position, s.Unit, "Clerk", s.NewPosition, s.Unit, "Adviser");
			AddEmployee(s.Ed, s.EdUser, "Ed " + tag, status, 1, s.Position);
			AddEmployee(s.Olga, s.OlgaUser, "Olga " + tag, 1, 1, s.Position);
			// Ed's post record starts in 2960, before every effective date used here, so later
			// records follow it.
			Run(@"INSERT INTO Wf_biz_InPositionInfo (ID, EM_ID, PositionID, UnitID, InPositionDate, IsPrimary, IsCurStatus)
				VALUES (?, ?, ?, ?, ?, 1, ?)", Guid.NewGuid(), s.Ed, s.Position, s.Unit, new DateTime(2960, 1, 1), status == 1 ? 1 : 0);

			// The account name is "u" plus OlgaUser in the 32-digit N format; User.GetUser looks
			// Olga up by it.
			string account = "u" + s.OlgaUser.ToString("N");
			// NewRequest comes before the CurrentUser assignment so the user is set on the request
			// the test then uses; HR5_XB8 also writes into this request's Session.
			NewRequest();
			WebUtils.CurrentUser = User.GetUser(account);
			return s;
		}

		/// <summary>An instance of the process whose form holds the values: name, value id, value text, ...</summary>
		private static ProcessInstance Instance(Staff s, params object[] values)
		{
			// Olga is the initiator, and the empty string goes to FormInstance with the triples;
			// the process is whatever s.Process holds at the call.
			return FormInstance(s.Process, s.Olga, "", values);
		}

		private static IBizInfoHandler Handler(string serviceId)
		{
			// Parses the id string, looks the service up, and returns its business handler, so the
			// tests call IBizInfoHandler members directly without running a workflow.
			return ServiceFactory.Instance.GetService(new Guid(serviceId)).BizInfoHandler;
		}

		private static ProcessInstance ApprovedResignation(Staff s, string date)
		{
			// Employee, post and unit carry ids; the date carries only text; type and reason carry
			// the empty Guid and no text.
			ProcessInstance pi = Instance(s, "姓名", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit",
				"拟离职日期", "", date, "离职原因", Guid.Empty, "", "辞职类别", Guid.Empty, "",
				"辞职后管理部门", s.Unit, "Unit", "备注", "", "moving away");
			// Handle stores the approved resignation under pi.Id and queues a scheduler job for
			// the date, as HR1 asserts; the employee is not changed until that job runs.
			Handler("859816B9-5CB7-4B6D-9D06-63E61AF0F06D").Handle(pi, pi.ProcessData, pi.Id);
			return pi;
		}

		/// <summary>The values (name, value id, value text, ...) of the key data of the service's built-in definition, as a draft holds them.</summary>
		private static IProcessData BuiltInData(Service service, params object[] values)
		{
			// The definition id is taken from the service's own process, so the draft uses the
			// built-in key data rather than s.Process.
			Guid process = new Guid(new ServiceOperation(service).GetProcessId());
			Guid draft = Guid.NewGuid();
			// State 0 and a fresh id make a draft row whose FormData is built from that
			// definition's key data, so the loaded ProcessData holds the values.
			Run("INSERT INTO Wf_ProcessInstances (Id, DefinitionId, FormData, State, CreationTime) VALUES (?, ?, ?, 0, ?)", draft, process, KeyDataFormData(process, values), DateTime.Now);
			return ProcessInstanceFactory.Instance.GetProcessInstance(draft).ProcessData;
		}

		/// <summary>The form data holding the values (name, value id, value text, ...) of the process's key data.</summary>
		private static string KeyDataFormData(Guid process, object[] values)
		{
			// Turns the triples into form XML. values.Length must be a multiple of three, or
			// values[i + 1] or values[i + 2] throws IndexOutOfRangeException.
			StringBuilder xml = new StringBuilder("<FORMDATA><Type>Variant</Type>");
			for (int i = 0; i < values.Length; i += 3)
			{
				// Each triple becomes one Variant keyed by the ID of the key data of that name on
				// the process. For example, ("部门", s.Unit, "Unit") gives <Variant id="key
				// id"><VALUE id="unit guid">Unit</VALUE></Variant>.
				xml.AppendFormat("<Variant id=\"{0}\"><VALUE id=\"{1}\">{2}</VALUE></Variant>", ProcessFormKeyData.GetInstance(process, (string)values[i]).ID, values[i + 1], values[i + 2]);
			}
			return xml.Append("</FORMDATA>").ToString();
		}

		// The built-in definitions the database brings: a resignation and a leave of Ed, submitted by Olga, are
		// stored pending and go to the principal of Ed's unit (Pat).
		[Fact]
		public void HR5_XB8_SubmittedResignationAndLeaveArePendingWithThePrincipalOfTheUnit()
		{
			Staff s = MakeStaff(1);
			Guid principal = Guid.NewGuid(), pat = Guid.NewGuid();
			// A principal post in Ed's unit, with Pat holding it, gives the built-in definitions
			// someone to route both cases to.
			Run("INSERT INTO ORG_Position (ID, UnitID, Name, IsPrincipal) VALUES (?, ?, 'Head', 1)", principal, s.Unit);
			AddEmployee(pat, Guid.NewGuid(), "Pat " + s.Ed.ToString("N").Substring(0, 8), 1, 1, principal);
			// The session gets Olga's connection info from XpdlTests.Conn before either
			// submission.
			HttpContext.Current.Session["ConnectionInfo"] = XpdlTests.Conn(s.OlgaUser, "Olga");
			Service resignation = ServiceFactory.Instance.GetService(new Guid("859816B9-5CB7-4B6D-9D06-63E61AF0F06D"));
			Service leave = ServiceFactory.Instance.GetService(new Guid("F0BE0253-9325-49BD-810F-7D81A5FAFD55"));
			// The first three triples are shared by both forms; each Submit appends the service's
			// own fields.
			object[] employee = { "姓名", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit" };

			ServiceOperation.Submit(BuiltInData(resignation, employee.Concat(new object[] {
				"拟离职日期", "", "2971-06-01", "辞职后管理部门", s.Unit, "Unit" }).ToArray()), resignation);
			ServiceOperation.Submit(BuiltInData(leave, employee.Concat(new object[] {
				"请假类型", "", "事假", "请假开始时间", "", "2971-05-02", "请假结束时间", "", "2971-05-03", "请假时间长度", "", "1" }).ToArray()), leave);

			// The resignation row is found as pending (IsValidStatus 0) and as its own process
			// instance (ProcessInsID equal to ID); its ID is then the instance id used below.
			object dimission = Scalar("SELECT ID FROM Wf_biz_DimissionInfo WHERE EM_ID = ? AND ProcessInsID = ID AND IsValidStatus = 0", s.Ed);
			Assert.Equal(new DateTime(2971, 6, 1), Scalar("SELECT DimissionDate FROM Wf_biz_DimissionInfo WHERE ID = ?", dimission));
			object vacation = Scalar("SELECT ID FROM Wf_biz_VacationInfo WHERE EM_ID = ? AND VacationType = '事假'", s.Ed);
			foreach (object instance in new[] { dimission, vacation })
			{
				// Each instance's run assignment must name Pat as resource, compared as a string.
				Assert.Equal(pat.ToString(), Scalar("SELECT FResourceID FROM t_wf_runassignment WHERE FProcessInstID = ?", instance));
			}
		}

		[Fact]
		public void HR5_DismissalAndRetirementApplicationsAreStoredPending()
		{
			Staff s = MakeStaff(1);
			ProcessInstance fire = Instance(s, "辞退对象", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit",
				"辞退日期", "", "2972-06-01", "辞退通知日期", "", "2972-05-01", "辞退后管理部门", s.Unit, "Unit");
			// TempSaveData stores the dismissal without approval; the assert below expects the row
			// pending with IsValidStatus 0.
			Handler("E0C8A753-D8E6-4224-AF80-9751D09A2120").TempSaveData(fire, fire.ProcessData, fire.Id);
			// A new process id, so the retirement instance is built on its own process with its
			// own key data.
			s.Process = Guid.NewGuid();
			ProcessInstance retire = Instance(s, "离退休人员", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit",
				"离退日期", "", "2973-06-01", "离退休后管理部门", s.Unit, "Unit");
			Handler("01BE7EE3-81FA-4542-BB1C-82C2477F428C").TempSaveData(retire, retire.ProcessData, retire.Id);

			Assert.Equal("Clerk", Scalar("SELECT Position FROM Wf_biz_FireInfo WHERE ID = ? AND IsValidStatus = 0", fire.Id));
			Assert.Equal(new DateTime(2973, 6, 1), Scalar("SELECT RetireDate FROM Wf_biz_RetireInfo WHERE ID = ? AND IsValidStatus = 0", retire.Id));
		}

		[Fact]
		public void HR1_HR11_ResignationApprovedQueuesItsJob_TheRunMarksTheEmployeeLeft()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedResignation(s, "2971-03-01");

			// Before the run, the record is pending (0) and the post's dimissionOwner counter
			// holds 1.
			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(1, Scalar("SELECT dimissionOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			// Exactly one job of the dimission handler is queued at the resignation date with
			// pi.Id in its Args.
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE TaskName = ? AND StartAtTime = ? AND Args LIKE ?",
				"Kingdee.ERP.HRMS.Base.Workflow.DimissionHandler,WorkflowBF", new DateTime(2971, 3, 1), "%" + pi.Id + "%"));

			// Running the jobs due on that date applies the resignation. The record turns valid
			// (1), the counter goes back to 0, Ed leaves with status 2 and an OuterCompany change,
			// and his user is stopped.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2971, 3, 1));

			Assert.Equal(2, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(true, Scalar("SELECT isstop FROM HRMS_Users WHERE ID = ?", s.EdUser));
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT dimissionOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(new DateTime(2971, 3, 1), Scalar("SELECT DimissionDate FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND IsCurStatus = 0", s.Ed));
			Assert.Equal(s.Unit, Scalar("SELECT ManageUnitID FROM hm_em_outofpositionmanageunit WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			Assert.Equal("OuterCompany", Scalar("SELECT FChangeType FROM HM_EM_ChangeRecord WHERE EM_ID = ?", s.Ed));
			// The run also queues a salary-sync job whose Args begin with the instance id and Ed's
			// id.
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE TaskName = ? AND Args LIKE ?",
				"Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.SynchronizeSalaryAffair,Kingdee.ERP.HRMS.BusinessFacade", pi.Id + "," + s.Ed + ",%"));

			// the salary job, queued under the payroll's name, runs too
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2971, 3, 1));
			Assert.Equal("SalaryDimission", Scalar("SELECT FOpType FROM HR_PA_AffairSync WHERE FAffairID = ?", pi.Id));
		}

		[Fact]
		public void HR28_WithdrawingAnEffectiveResignationPutsTheEmployeeBackAndDropsTheSalaryJob()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedResignation(s, "2971-04-01");
			// The run makes the resignation effective first, so this withdrawal undoes a case
			// already applied.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2971, 4, 1));

			// The second argument is 1 here, after the run, and 0 in the pending test below. Both
			// set the record to 2 and leave no job mentioning pi.Id, including the salary one.
			new DimissionWithdraw(pi.Id, 1, "changed his mind").SaveWithTrans();

			Assert.Equal(1, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(false, Scalar("SELECT isstop FROM HRMS_Users WHERE ID = ?", s.EdUser));
			Assert.Equal(true, Scalar("SELECT IsCurStatus FROM Wf_biz_InPositionInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%"));
			Assert.Equal("changed his mind", Scalar("SELECT FReason FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
		}

		[Fact]
		public void HR28_WithdrawingAPendingResignationGivesTheCountBackAndDropsItsJob()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedResignation(s, "2971-05-01");

			// Withdrawing before the run gives the post counter back and leaves Ed's status at 1,
			// which was never changed.
			new DimissionWithdraw(pi.Id, 0, "wrong person").SaveWithTrans();

			Assert.Equal(0, Scalar("SELECT dimissionOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%"));
			Assert.Equal(1, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
		}

		/// <summary>
		/// Same shape as ApprovedResignation for the dismissal service, with the notice date equal
		/// to the dismissal date.
		/// </summary>
		private static ProcessInstance ApprovedDismissal(Staff s, string date)
		{
			ProcessInstance pi = Instance(s, "辞退对象", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit",
				"辞退日期", "", date, "辞退通知日期", "", date, "辞退类别", Guid.Empty, "", "辞退原因", Guid.Empty, "",
				"辞退后管理部门", s.Unit, "Unit", "备注", "", "");
			Handler("E0C8A753-D8E6-4224-AF80-9751D09A2120").Handle(pi, pi.ProcessData, pi.Id);
			return pi;
		}

		[Fact]
		public void HR10_HR12_DismissalApprovedAndRunMarksTheEmployeeLeftUnderTheUnitThatManagesHimNow()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedDismissal(s, "2972-03-01");
			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM Wf_biz_FireInfo WHERE ID = ?", pi.Id));
			// fireInNumberOwner is the dismissal's counter on the post, 1 while the case is
			// pending.
			Assert.Equal(1, Scalar("SELECT fireInNumberOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2972, 3, 1));

			Assert.Equal(2, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_FireInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT fireInNumberOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			// The out-of-position row is compared with the text "3", as the column returns it.
			Assert.Equal("3", Scalar("SELECT OutOfPositionType FROM hm_em_outofpositionmanageunit WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			// One history row of the fire type is written for Ed by the run.
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_BizHistory WHERE EM_ID = ? AND FTypeID = ?", s.Ed,
				Kingdee.ERP.HRMS.BusinessFacade.HistorySystem.HistoryControl.FireType));
		}

		[Fact]
		public void HR29_WithdrawingAnEffectiveDismissalPutsTheEmployeeBack()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedDismissal(s, "2972-04-01");
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2972, 4, 1));

			// Withdrawing with 1 after the run puts Ed back on his post and removes his
			// out-of-position row and any job of the case.
			new FireWithdraw(pi.Id, 1, "court ruling").SaveWithTrans();

			Assert.Equal(1, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(true, Scalar("SELECT IsCurStatus FROM Wf_biz_InPositionInfo WHERE EM_ID = ?", s.Ed));
			Assert.Null(Scalar("SELECT 1 FROM hm_em_outofpositionmanageunit WHERE EM_ID = ?", s.Ed));
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_FireInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%"));
		}

		[Fact]
		public void HR13_RetirementApprovedAndRunRetiresTheEmployee()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = Instance(s, "离退休人员", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit",
				"离退日期", "", "2973-03-01", "离退原因", Guid.Empty, "", "离退类别", Guid.Empty, "",
				"离退休后管理部门", s.Unit, "Unit", "备注", "", "");
			// Retirement has its own handler and its own counter, retireOwner, raised on the post
			// while pending.
			Handler("01BE7EE3-81FA-4542-BB1C-82C2477F428C").Handle(pi, pi.ProcessData, pi.Id);
			Assert.Equal(1, Scalar("SELECT retireOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2973, 3, 1));

			// After the run, Ed's status is 3, and RetirementDate and his post record follow the
			// effective date.
			Assert.Equal(3, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(new DateTime(2973, 3, 1), Scalar("SELECT RetirementDate FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_RetireInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT retireOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(false, Scalar("SELECT IsCurStatus FROM Wf_biz_InPositionInfo WHERE EM_ID = ?", s.Ed));
			// RetireDB reads the same date back, so the employee row and this reader agree.
			Assert.Equal(new DateTime(2973, 3, 1), Kingdee.Erp.Base.Workflow.RetireDB.GetEmployeeReitreDate(s.Ed));
		}

		[Fact]
		public void HR14_ReEngagementApprovedAndRunBringsTheRetireeBackOnTheNewPost()
		{
			// Ed starts with status 3, so his post record is not current, the state a
			// re-engagement starts from.
			Staff s = MakeStaff(3);
			// Next(100, 256) yields 100 to 255, within TINYINT. INSERT IGNORE keeps an existing
			// row of that id, so two tests drawing the same number do not fail.
			int empType = new Random().Next(100, 256);   // an employee type (HM_EM_WorkType.ID is a TINYINT)
			Run("INSERT IGNORE INTO HM_EM_WorkType (ID, InPositionNumber, FInPosition) VALUES (?, 1, 0)", empType);
			// The post after re-engagement is NewPosition and the post before is Position; the
			// employee type is passed as its id string.
			ProcessInstance pi = Instance(s, "返聘对象", s.Ed, "Ed", "返聘后的职位", s.NewPosition, "Adviser",
				"离退休前的职位", s.Position, "Clerk", "返聘类型", Guid.NewGuid(), "part time", "返聘后职员类型", empType.ToString(), "retiree",
				"返聘原因", "", "experience", "返聘开始日期", "", "2974-03-01", "返聘结束日期", "", "2975-03-01",
				"是否为返聘续聘", "0", "no", "离退休日期", "", "2970-01-01", "申请日期", "", "2974-01-15");
			Handler("ED63DF0B-AF91-4AE2-8A4C-0C3852DEF212").Handle(pi, pi.ProcessData, pi.Id);
			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM wf_biz_reengageinfo WHERE ID = ?", pi.Id));
			// The pending counter is kept on the new post, not the old one.
			Assert.Equal(1, Scalar("SELECT reengageOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2974, 3, 1));

			Assert.Equal(1, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(false, Scalar("SELECT isstop FROM HRMS_Users WHERE ID = ?", s.EdUser));
			// After the run, Ed's primary post is NewPosition, and a current post record starts on
			// the re-engagement start date.
			Assert.Equal(s.NewPosition, Scalar("SELECT PositionID FROM ORG_Position_Employee WHERE EmID = ? AND IsPrimary = 1", s.Ed));
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM wf_biz_reengageinfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT reengageOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.NewPosition));
			Assert.Equal(new DateTime(2974, 3, 1), Scalar(
				"SELECT InPositionDate FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND PositionID = ? AND IsCurStatus = 1", s.Ed, s.NewPosition));
			Assert.Equal("ReEnterCompany", Scalar("SELECT FChangeType FROM HM_EM_ChangeRecord WHERE EM_ID = ?", s.Ed));
		}

		[Fact]
		public void HR15_EndingAReEngagementRetiresTheEmployeeAgain()
		{
			Staff s = MakeStaff(1);
			// EngagerType 2 and a past RetirementDate set up a re-engaged employee directly,
			// without a re-engagement form.
			Run("UPDATE HM_Employees SET EngagerType = 2, RetirementDate = ? WHERE EM_ID = ?", new DateTime(2970, 1, 1), s.Ed);

			// EndReEngage takes only the employee id, and the asserts show it keeps the stored
			// RetirementDate rather than setting a new one.
			ReEngage.EndReEngage(s.Ed);

			Assert.Equal(3, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(1, Scalar("SELECT EngagerType FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(new DateTime(2970, 1, 1), Scalar("SELECT RetirementDate FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(true, Scalar("SELECT isstop FROM HRMS_Users WHERE ID = ?", s.EdUser));
			Assert.Equal("OuterCompany", Scalar("SELECT FChangeType FROM HM_EM_ChangeRecord WHERE EM_ID = ?", s.Ed));
		}

		// A process of the in-house engine: Olga's resignation form for Ed (Apply), then her approval (Approve, done
		// by the user {1}); its key data as variables.
		private const string TwoSteps = @"<Process><Header><Id/><Name>{0}</Name><Description/>
			<StartActivity>Apply</StartActivity><PublicationStatus>0</PublicationStatus><IsCrossCompany>false</IsCrossCompany><Version>1</Version>
			<Participant><Id/><Name>Applicant</Name><Description/><ParticipantType>5</ParticipantType><ParticipantId>2AEC7433-2597-4394-8DF5-417F739F1013</ParticipantId></Participant>
			<Participant><Id/><Name>Approver</Name><Description/><ParticipantType>2</ParticipantType><ParticipantId>{1}</ParticipantId></Participant>
			{2}</Header><Body><Activity><Id/><Name>Apply</Name><StartMode>0</StartMode><FinishMode>1</FinishMode><InstanceMode>1</InstanceMode>
			<Participant><Name>Applicant</Name><Description/></Participant></Activity>
			<Activity><Id/><Name>Approve</Name><StartMode>0</StartMode><FinishMode>1</FinishMode><InstanceMode>1</InstanceMode>
			<Participant><Name>Approver</Name><Description/></Participant></Activity>
			<Transition><Id/><Name>Submit</Name><IsBackTransition>false</IsBackTransition><From>Apply</From><To>Approve</To></Transition></Body></Process>";

		/// <summary>The resignation service's process (an owner of the service), approved by the user.</summary>
		private static Process ResignationProcess(Staff s, Guid approver, StringBuilder variables)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// {0} gets a unique name, {1} the approver's user id and {2} the Variant elements; the
			// refused case passes a new Guid that matches no user.
			doc.LoadXml(string.Format(TwoSteps, "Resign " + Guid.NewGuid().ToString("N").Substring(0, 8), approver, variables));
			Process process = ProcessFactory.Instance.CreateProcess(doc);
			// Release must return true before the process can be linked and used.
			Assert.True(process.Release());
			// Links the new process to the resignation service with s.Position as owner; the
			// handler asserts later in the engine test read through this link.
			Run("INSERT INTO HRMS_ServiceProcesses (ServiceID, ProcessId, OwnerId, OwnerType) VALUES (?, ?, ?, 14)",
				new Guid("859816B9-5CB7-4B6D-9D06-63E61AF0F06D"), process.Id, s.Position);
			// Reloaded from the factory, so the caller gets the stored process rather than the one
			// built from XML.
			return ProcessFactory.Instance.GetProcess(process.Id);
		}

		// The in-house engine's run facade calls the service's handler: the approver's task once the form is
		// sent on, the approval archived once the instance completes; a process nobody can approve is refused.
		[Fact]
		public void HR6_HR11_TheInHouseEngineTellsTheApproverAndArchivesTheApprovedResignation()
		{
			Staff s = MakeStaff(1);
			object[] values = { "姓名", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit", "拟离职日期", "", "2971-11-01",
				"离职原因", Guid.Empty, "", "辞职类别", Guid.Empty, "", "辞职后管理部门", s.Unit, "Unit", "备注", "", "" };
			StringBuilder variables = new StringBuilder();
			for (int i = 0; i < values.Length; i += 3)
			{
				// Each key-data name becomes a process variable with DataType 3; the values
				// themselves go into the form data later.
				variables.AppendFormat("<Variant><Id/><Name>{0}</Name><DataType>3</DataType></Variant>", values[i]);
			}
			WorkflowExecuteServiceProvider provider = new WorkflowExecuteServiceProvider();
			// An approver id that matches no user makes CreateProcessInstance throw, and the
			// message is the resource for a step with no handler.
			WorkflowException refused = Assert.Throws<WorkflowException>(() => provider.CreateProcessInstance(ResignationProcess(s, Guid.NewGuid(), variables)));
			Assert.Equal(Kingdee.ERP.HRMS.Common.HRResource.GetResource("流程某节点无相应处理人", "009004025624"), refused.Message);

			Process process = ResignationProcess(s, s.OlgaUser, variables);
			ProcessInstance pi = provider.CreateProcessInstance(process);
			// The order matters: Initiate, then form data, then start, and only then the start
			// activity is created, given Olga as actor and completed before Trans.
			pi.Initiate();
			pi.FormDataString = KeyDataFormData(process.Id, values);
			provider.StartProcessInstance(pi);
			ActivityInstance apply = pi.CreateStartActivityInstance();
			apply.Init();
			apply.AddActor(User.GetUser(s.OlgaUser));
			apply.Complete();

			// Trans on the finished Apply step sends Olga, the approver, a task message but stores
			// no resignation row yet.
			provider.Trans(apply);
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_Messages WHERE FReceiverID = ? AND FKind = 'task'", s.OlgaUser));
			Assert.Null(Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));

			// The active activity is read from a reloaded instance, so it reflects the transition
			// just made.
			ActivityInstance approve = ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).GetActiveActivityInstance();
			approve.AddActor(User.GetUser(s.OlgaUser));
			approve.Complete();
			// Trans on the completed approval finishes the instance. Olga gets a message, the
			// resignation is stored pending, and the post counter is raised.
			provider.Trans(approve);

			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_Messages WHERE FReceiverID = ? AND FKind = 'message'", s.OlgaUser));
			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(1, Scalar("SELECT dimissionOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			// The queued job is removed, since this test does not run it and it would otherwise
			// stay due.
			Run("DELETE FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%");
		}

		[Fact]
		public void HR8_FormFieldsEditedInTheStepAreCopiedToTheEmployee()
		{
			Staff s = MakeStaff(1);
			Guid form = Guid.NewGuid(), mobile = Guid.NewGuid(), email = Guid.NewGuid();
			Run("INSERT INTO Frm_Forms (Id) VALUES (?)", form);
			// Two input items mapped to HM_Employees.Mobile and Email; only the mobile item has a
			// SystemRefObject. The asserts show the mobile goes to Ed and the email to Olga, the
			// initiator.
			Run(@"INSERT INTO Frm_FormItems (Id, FormId, Sequence, FormItemType, Name, TagName, SystemTableField, SystemRefObject)
				VALUES (?, ?, 1, ?, 'txtMobile', 'input', 'HM_Employees.Mobile', ?), (?, ?, 2, ?, 'txtEmail', 'input', 'HM_Employees.Email', NULL)",
				mobile, form, (int)Kingdee.ERP.HRMS.Form.FormItemType.FormItemType_HtmlInputText, Guid.NewGuid(),
				email, form, (int)Kingdee.ERP.HRMS.Form.FormItemType.FormItemType_HtmlInputText);
			// Each item may be read and edited in an activity of its own, with random activity
			// ids.
			Run("INSERT INTO Frm_FormItemActivities (FormItemId, ActivityId, AllowRead, AllowEdit) VALUES (?, ?, 1, 1), (?, ?, 1, 1)",
				mobile, Guid.NewGuid(), email, Guid.NewGuid());
			// Ties the form to s.Process, the process id later passed to SaveRefEmpInfo.
			Run("INSERT INTO t_Wf_DefProcess (FProcessID, FormId) VALUES (?, ?)", s.Process.ToString(), form);
			// An instance with no values; only its id is used here.
			ProcessInstance pi = Instance(s);
			Kingdee.ERP.HRMS.Form.Form stored = Kingdee.ERP.HRMS.Form.FormFactory.Instance.GetForm(form);
			ProcessFormData data = new ProcessFormData(stored);
			foreach (Kingdee.ERP.HRMS.Form.FormItem item in stored.AllItems)
			{
				// The mobile item gets the number and every other item gets the address.
				data.SetValue(item, item.Id == mobile ? "139 0000" : "olga@example.org");
			}

			((DefaultHandler)Handler("859816B9-5CB7-4B6D-9D06-63E61AF0F06D")).SaveRefEmpInfo(s.Ed, s.Process, pi.Id, data);

			Assert.Equal("139 0000", Scalar("SELECT Mobile FROM HM_Employees WHERE EM_ID = ?", s.Ed));   // the case's employee
			Assert.Equal("olga@example.org", Scalar("SELECT Email FROM HM_Employees WHERE EM_ID = ?", s.Olga));   // the initiator
		}

		[Fact]
		public void HR2_HR3_TheServicesKeyDataBecomeTheProcessVariables_OptionalOnesAreNotNeeded()
		{
			Staff s = MakeStaff(1);
			// A process with PublicationStatus 0 that the service is bound to below.
			Run("INSERT INTO Wf_Processes (Id, Name, PublicationStatus, Version) VALUES (?, 'p', 0, 1)", s.Process);
			Service service = ServiceFactory.Instance.GetService(new Guid("E0C8A753-D8E6-4224-AF80-9751D09A2120"));

			// Binding the service to the process, with s.Position as owner, gives the process the
			// service's key data, which the loop then finds by name.
			ServiceFactory.Instance.SetServiceProcess(service, ProcessFactory.Instance.GetProcess(s.Process),
				Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Position.GetPosition(s.Position));

			foreach (string name in new[] { "辞退对象", "职位", "部门", "辞退日期", "辞退通知日期", "辞退类别", "辞退原因", "辞退后管理部门", "备注", "同步工资生效日期" })
			{
				Assert.NotNull(ProcessFormKeyData.GetInstance(s.Process, name));
			}
			// The dismissal date is typed DateTime and required, while the salary-sync date exists
			// but is optional.
			ProcessFormKeyData fireDate = ProcessFormKeyData.GetInstance(s.Process, "辞退日期");
			Assert.Equal(DataType.DateTime, fireDate.DataType);
			Assert.True(service.BizInfoHandler.IsNeededKeyData(fireDate));
			Assert.False(service.BizInfoHandler.IsNeededKeyData(ProcessFormKeyData.GetInstance(s.Process, "同步工资生效日期")));
		}

		[Fact]
		public void HR4_AResignationNeedsItsDateAndNoEarlierSalaryDate()
		{
			Staff s = MakeStaff(1);
			IBizInfoHandler handler = Handler("859816B9-5CB7-4B6D-9D06-63E61AF0F06D");
			string message;
			// A resignation date with empty text fails the check and sets a message.
			ProcessInstance noDate = Instance(s, "拟离职日期", "", "");
			Assert.False(handler.DoCheckData(s.Process, noDate.ProcessData, out message));
			Assert.NotNull(message);

			// Each case gets its own process, since the key data, and so the form, belongs to one
			// process.
			s.Process = Guid.NewGuid();
			// A salary date one day before the resignation date fails.
			ProcessInstance early = Instance(s, "拟离职日期", "", "2971-07-01", "同步工资生效日期", "", "2971-06-30");
			Assert.False(handler.DoCheckData(s.Process, early.ProcessData, out message));

			s.Process = Guid.NewGuid();
			// Equal dates pass, so the salary date may match the resignation date.
			ProcessInstance good = Instance(s, "拟离职日期", "", "2971-07-01", "同步工资生效日期", "", "2971-07-01");
			Assert.True(handler.DoCheckData(s.Process, good.ProcessData, out message));
		}

		[Fact]
		public void HR7_HR9_TheCaseIsDescribedByItsEmployee_ItsRecordIsFoundAndDeletedById()
		{
			Staff s = MakeStaff(1);
			// A published process row (status 1) for s.Process, read by the handler calls below.
			Run("INSERT INTO Wf_Processes (Id, Name, PublicationStatus, Version) VALUES (?, 'p', 1, 1)", s.Process);
			ProcessInstance pi = ApprovedResignation(s, "2971-08-01");
			IBizInfoHandler handler = Handler("859816B9-5CB7-4B6D-9D06-63E61AF0F06D");

			string name, unit, position;
			handler.GetHandleEmpInfo(pi, pi.ProcessData, out name, out unit, out position);
			Assert.Equal(new[] { "Ed", "Unit", "Clerk" }, new[] { name, unit, position });
			Assert.Equal(s.Ed, handler.GetProcessEmpID(s.Process, pi.ProcessData));
			// GetBizObject gives Ed's user, not his employee id.
			Assert.Equal(s.EdUser, handler.GetBizObject(pi).ID);

			Assert.True(handler.IsExistBusinissDataById(pi.Id));
			handler.DeleteBusinissData(pi.Id);
			Assert.False(handler.IsExistBusinissDataById(pi.Id));
			// The case's queued job is removed, since this test never runs it.
			Run("DELETE FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%");
		}

		[Fact]
		public void HR33_PendingBusinessOfTheEmployeeIsListed_TheLatestDismissalShown()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedDismissal(s, "2972-05-01");

			System.Data.DataTable pending = Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee.GetStatusOfWorkflowByEmpId(s.Ed);
			// Ed's dismissal is listed with Type "2", and the next line checks it is his only
			// pending entry.
			Assert.Equal("2", pending.Select("ID = '" + pi.Id + "'")[0]["Type"]);
			Assert.Empty(pending.Select("ID <> '" + pi.Id + "'"));
			Assert.Equal("2", new DimissionWithdraw().GetOtherStatusOfWorkflowByEmpId(s.Ed).Rows[0]["Type"]);
			System.Data.DataRow last = new FireWithdraw().GetEmpLastRecord(s.Ed).Rows[0];
			Assert.Equal(pi.Id, last["ID"]);
			// FireDate is compared as text in yyyy-MM-dd form.
			Assert.Equal("2972-05-01", last["FireDate"]);
			Run("DELETE FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%");
		}

		[Fact]
		public void HR34_AJobThatFailsIsRolledBackAndFoundLost()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedResignation(s, "2971-09-01");
			Run("DELETE FROM ORG_Position_Employee WHERE EmID = ?", s.Ed);   // the counters find no post: the job throws

			// The job throws because Ed has no post left, and the run goes on.
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2971, 9, 1));

			// IsLost is true for the post whose job failed and false for another post on the same
			// date. Ed's status and the record stay as before, so the job's changes were rolled
			// back.
			Assert.True(Dimission.IsLost(s.Ed, s.Position, new DateTime(2971, 9, 1)));
			Assert.False(Dimission.IsLost(s.Ed, s.NewPosition, new DateTime(2971, 9, 1)));
			Assert.Equal(1, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
		}

		[Fact]
		public void HR35_ARecordIsLoadedChangedSavedFoundAndDeleted()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedResignation(s, "2971-10-01");

			Dimission record = new Dimission(pi.Id);
			Assert.Equal(new DateTime(2971, 10, 1), record.DimissionDate);
			record.Description = "family";
			// Save writes the changed Description, which a fresh load then reads back.
			record.Save();
			Assert.Equal("family", new Dimission(pi.Id).Description);
			// Exist takes either parallel arrays of columns and values, or one column and one
			// value, all as strings.
			Assert.True(Dimission.Exist(new[] { "EM_ID", "IsValidStatus" }, new[] { s.Ed.ToString(), "0" }));
			Assert.False(Dimission.Exist("EM_ID", s.Olga.ToString()));

			record.Delete();
			// Once the row is deleted, loading it by id throws ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => new Dimission(pi.Id));
			Run("DELETE FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%");
		}

		[Fact]
		public void HR39_TypeAndReasonTablesAreListed()
		{
			// One id serves as the type in all three type tables, since they are separate tables.
			Guid type = Guid.NewGuid(), reason = Guid.NewGuid();
			foreach (string table in new[] { "Wf_biz_DemissionType", "Wf_biz_FireType", "Wf_biz_RetireType" })
			{
				Run("INSERT INTO " + table + " (ID, Name) VALUES (?, ?)", type, "type " + type);
			}
			// Code is the reason's own id as a string, so it differs on each run.
			Run("INSERT INTO HM_EM_Code_DimmissionReason (ID, Code, Name, Index_, IsNeverUse) VALUES (?, ?, 'better pay', 1, 0)", reason, reason.ToString());

			Assert.Single(DimissionTypeFactory.List().Select("ID = '" + type + "'"));
			Assert.Single(FireTypeFactory.List().Select("ID = '" + type + "'"));
			Assert.Single(RetireTypeFactory.List().Select("ID = '" + type + "'"));
			Assert.Equal("better pay", DimissionReason.GetDimissionReason(reason).Name);
			// SetNeverUse writes the flag to the reason's row, checked directly below.
			DimissionReason.SetNeverUse(reason, true);
			Assert.Equal(true, Scalar("SELECT IsNeverUse FROM HM_EM_Code_DimmissionReason WHERE ID = ?", reason));
		}
	}
}
