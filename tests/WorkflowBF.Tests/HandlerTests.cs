using System;
using System.IO;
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

namespace WorkflowBF.Tests
{
	/// <summary>
	/// HR handlers I (issue 10): resignation, dismissal, retirement, re-engagement. Each test puts in
	/// its own employee (Ed) holding a post counted in the headcount, with an account, and an operator
	/// (Olga) signed in; a process whose variables are the service's key data, and an instance of it
	/// holding the form values. Effective dates lie in the 2970s, so that no other test's scheduler
	/// run picks these jobs up.
	/// </summary>
	public class HandlerTests : IDisposable
	{
		private class Staff
		{
			public Guid Unit = Guid.NewGuid(), Position = Guid.NewGuid(), NewPosition = Guid.NewGuid();
			public Guid Ed = Guid.NewGuid(), EdUser = Guid.NewGuid(), Olga = Guid.NewGuid(), OlgaUser = Guid.NewGuid();
			public Guid Process = Guid.NewGuid();
		}

		public void Dispose()
		{
			HttpContext.Current = null;
		}

		private static Staff MakeStaff(int status)
		{
			Staff s = new Staff();
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			Run("INSERT INTO ORG_Unit (ID, Code, Name, FullName) VALUES (?, ?, ?, ?)", s.Unit, "U" + tag, "Unit " + tag, "Unit " + tag);
			Run("INSERT INTO ORG_Position (ID, UnitID, Name) VALUES (?, ?, ?), (?, ?, ?)", s.Position, s.Unit, "Clerk", s.NewPosition, s.Unit, "Adviser");
			AddEmployee(s.Ed, s.EdUser, "Ed " + tag, status, s.Position);
			AddEmployee(s.Olga, s.OlgaUser, "Olga " + tag, 1, s.Position);
			Run(@"INSERT INTO Wf_biz_InPositionInfo (ID, EM_ID, PositionID, UnitID, InPositionDate, IsPrimary, IsCurStatus)
				VALUES (?, ?, ?, ?, ?, 1, ?)", Guid.NewGuid(), s.Ed, s.Position, s.Unit, new DateTime(2960, 1, 1), status == 1 ? 1 : 0);

			string account = "u" + s.OlgaUser.ToString("N");
			string connectionString = DbUtils.ConnectionString;   // read before System.Web starts (see DbUtils)
			HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
			SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			HttpContext.Current = context;
			WebUtils.CurrentUser = User.GetUser(account);
			return s;
		}

		private static void AddEmployee(Guid id, Guid user, string name, int status, Guid position)
		{
			Run("INSERT INTO HM_Employees (EM_ID, Code, Name, Status, IDCardID) VALUES (?, ?, ?, ?, ?)", id, name, name, status, "ID" + name);
			Run("INSERT INTO HM_EM_WorkInfo (EM_ID, Type_, InPositionDate) VALUES (?, 1, ?)", id, new DateTime(2960, 1, 1));
			Run(@"INSERT INTO ORG_Position_Employee (PositionID, EmID, IsPrimary, IsInludedInPositionSetting, IsInludedInUnitCount)
				VALUES (?, ?, 1, 1, 1)", position, id);
			Run("INSERT INTO HRMS_Users (ID, Account, Name, FEmpID, isstop) VALUES (?, ?, ?, ?, ?)", user, "u" + user.ToString("N"), name, id, status == 1 ? 0 : 1);
		}

		/// <summary>An instance of the process whose form holds the values: name, value id, value text, ...</summary>
		private static ProcessInstance Instance(Staff s, params object[] values)
		{
			StringBuilder xml = new StringBuilder("<FORMDATA><Type>Variant</Type>");
			for (int i = 0; i < values.Length; i += 3)
			{
				Guid variable = Guid.NewGuid();
				Run("INSERT INTO Wf_ProcesseVariants (Id, ProcessId, Name, DataType) VALUES (?, ?, ?, 0)", variable, s.Process, values[i]);
				xml.AppendFormat("<Variant id=\"{0}\"><VALUE id=\"{1}\">{2}</VALUE></Variant>", variable, values[i + 1],
					SecurityElement.Escape((string)values[i + 2]));
			}
			xml.Append("</FORMDATA>");
			Guid id = Guid.NewGuid();
			Run("INSERT INTO Wf_ProcessInstances (Id, DefinitionId, FormData, State, CreationTime, InitiatorEmId) VALUES (?, ?, ?, 1, ?, ?)",
				id, s.Process, xml.ToString(), DateTime.Now, s.Olga);
			return ProcessInstanceFactory.Instance.GetProcessInstance(id);
		}

		private static IBizInfoHandler Handler(string serviceId)
		{
			return ServiceFactory.Instance.GetService(new Guid(serviceId)).BizInfoHandler;
		}

		private static ProcessInstance ApprovedResignation(Staff s, string date)
		{
			ProcessInstance pi = Instance(s, "姓名", s.Ed, "Ed", "职位", s.Position, "Clerk", "部门", s.Unit, "Unit",
				"拟离职日期", "", date, "离职原因", Guid.Empty, "", "辞职类别", Guid.Empty, "",
				"辞职后管理部门", s.Unit, "Unit", "备注", "", "moving away");
			Handler("859816B9-5CB7-4B6D-9D06-63E61AF0F06D").Handle(pi, pi.ProcessData, pi.Id);
			return pi;
		}

		[Fact]
		public void HR1_HR11_ResignationApprovedQueuesItsJob_TheRunMarksTheEmployeeLeft()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedResignation(s, "2971-03-01");

			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(1, Scalar("SELECT dimissionOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE TaskName = ? AND StartAtTime = ? AND Args LIKE ?",
				"Kingdee.ERP.HRMS.Base.Workflow.DimissionHandler,WorkflowBF", new DateTime(2971, 3, 1), "%" + pi.Id + "%"));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2971, 3, 1));

			Assert.Equal(2, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(true, Scalar("SELECT isstop FROM HRMS_Users WHERE ID = ?", s.EdUser));
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT dimissionOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(new DateTime(2971, 3, 1), Scalar("SELECT DimissionDate FROM Wf_biz_InPositionInfo WHERE EM_ID = ? AND IsCurStatus = 0", s.Ed));
			Assert.Equal(s.Unit, Scalar("SELECT ManageUnitID FROM hm_em_outofpositionmanageunit WHERE EM_ID = ? AND IsCurStatus = 1", s.Ed));
			Assert.Equal("OuterCompany", Scalar("SELECT FChangeType FROM HM_EM_ChangeRecord WHERE EM_ID = ?", s.Ed));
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
			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2971, 4, 1));

			new DimissionWithdraw(pi.Id, 1, "changed his mind").SaveWithTrans();

			Assert.Equal(1, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
			Assert.Equal(false, Scalar("SELECT isstop FROM HRMS_Users WHERE ID = ?", s.EdUser));
			Assert.Equal(1, Scalar("SELECT IsCurStatus FROM Wf_biz_InPositionInfo WHERE EM_ID = ?", s.Ed));
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%"));
			Assert.Equal("changed his mind", Scalar("SELECT FReason FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
		}

		[Fact]
		public void HR28_WithdrawingAPendingResignationGivesTheCountBackAndDropsItsJob()
		{
			Staff s = MakeStaff(1);
			ProcessInstance pi = ApprovedResignation(s, "2971-05-01");

			new DimissionWithdraw(pi.Id, 0, "wrong person").SaveWithTrans();

			Assert.Equal(0, Scalar("SELECT dimissionOwner FROM ORG_Position_EmpCountChangeInfo WHERE PositionID = ?", s.Position));
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_DimissionInfo WHERE ID = ?", pi.Id));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + pi.Id + "%"));
			Assert.Equal(1, Scalar("SELECT Status FROM HM_Employees WHERE EM_ID = ?", s.Ed));
		}

		private static void Run(string sql, params object[] values)
		{
			DbUtils.RunCommand(sql, Params(values));
		}

		private static object Scalar(string sql, params object[] values)
		{
			return DbUtils.RunScalarCommand(sql, Params(values));
		}

		private static System.Data.IDbDataParameter[] Params(object[] values)
		{
			System.Data.IDbDataParameter[] parameters = new System.Data.IDbDataParameter[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				object v = values[i];
				parameters[i] = v is Guid ? DbUtils.MakeGuidInParam("", (Guid)v)
					: v is DateTime ? DbUtils.MakeDateTimeInParam("", (DateTime)v)
					: v is int ? DbUtils.MakeInt32InParam("", (int)v)
					: DbUtils.MakeNVarCharInParam("", (string)v, 4000);
			}
			return parameters;
		}
	}
}
