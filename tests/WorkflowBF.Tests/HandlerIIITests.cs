using System;
using System.Configuration;
using System.IO;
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

namespace WorkflowBF.Tests
{
	/// <summary>
	/// HR handlers III (issue 12): probation confirmation and its withdraw, onboarding, recruitment
	/// hire, leave and its confirmation, the generic service. Each test puts in its own employee (Pat)
	/// holding a post, an operator (Olga) signed in, and a process whose variables carry the form
	/// values of one instance. Effective dates lie in the 2976s, so that no other test's scheduler run
	/// picks these jobs up.
	/// </summary>
	[Collection("System.Web")]
	public class HandlerIIITests : IDisposable
	{
		private class Staff
		{
			public Guid Unit = Guid.NewGuid(), Position = Guid.NewGuid();
			public Guid Pat = Guid.NewGuid(), PatUser = Guid.NewGuid(), Olga = Guid.NewGuid(), OlgaUser = Guid.NewGuid();
			public Guid Process = Guid.NewGuid();
			public string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		public void Dispose()
		{
			HttpContext.Current = null;
		}

		/// <summary>Pat of the given employee type (3 on probation, 1 regular), Olga signed in.</summary>
		private static Staff MakeStaff(int type)
		{
			Staff s = new Staff();
			Run("INSERT INTO ORG_Unit (ID, Code, Name, FullName) VALUES (?, ?, ?, ?)", s.Unit, "U" + s.Tag, "Unit " + s.Tag, "Unit " + s.Tag);
			Run("INSERT INTO ORG_Position (ID, UnitID, Name) VALUES (?, ?, 'Clerk')", s.Position, s.Unit);
			AddEmployee(s.Pat, s.PatUser, "Pat " + s.Tag, type, s.Position);
			AddEmployee(s.Olga, s.OlgaUser, "Olga " + s.Tag, 1, s.Position);

			// Under Mono, System.Web's first use swaps in the web configuration system, which cannot
			// read App.config outside a web host; the client one is put back.
			FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
			object clientConfig = configSystem == null ? null : configSystem.GetValue(null);
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
			SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseUri, SessionStateMode.InProc, false));
			if (configSystem != null) configSystem.SetValue(null, clientConfig);
			WebUtils.CurrentUser = User.GetUser("u" + s.OlgaUser.ToString("N"));
			return s;
		}

		private static void AddEmployee(Guid id, Guid user, string name, int type, Guid position)
		{
			Run("INSERT INTO HM_Employees (EM_ID, Code, Name, Status, IDCardID) VALUES (?, ?, ?, 1, ?)", id, name, name, "ID" + name);
			Run("INSERT INTO HM_EM_WorkInfo (EM_ID, Type_, InPositionDate) VALUES (?, ?, ?)", id, type, new DateTime(2960, 1, 1));
			Run(@"INSERT INTO ORG_Position_Employee (PositionID, EmID, IsPrimary, IsInludedInPositionSetting, IsInludedInUnitCount)
				VALUES (?, ?, 1, 1, 1)", position, id);
			Run("INSERT INTO HRMS_Users (ID, Account, Name, FEmpID, isstop) VALUES (?, ?, ?, ?, 0)", user, "u" + user.ToString("N"), name, id);
		}

		/// <summary>An instance of the process whose form holds the values: name, value id, value text, ...</summary>
		private static ProcessInstance Instance(Staff s, params object[] values)
		{
			StringBuilder xml = new StringBuilder("<FORMDATA><Type>Variant</Type>");
			for (int i = 0; i < values.Length; i += 3)
			{
				Guid variable = Guid.NewGuid();
				Run("INSERT INTO Wf_ProcesseVariants (Id, ProcessId, Name, Name_EN, DataType) VALUES (?, ?, ?, ?, 0)", variable, s.Process, values[i], values[i]);
				xml.AppendFormat("<Variant id=\"{0}\"><VALUE id=\"{1}\">{2}</VALUE></Variant>", variable, values[i + 1],
					SecurityElement.Escape((string)values[i + 2]));
			}
			xml.Append("</FORMDATA>");
			Guid id = Guid.NewGuid();
			Run("INSERT INTO Wf_ProcessInstances (Id, DefinitionId, FormData, State, CreationTime, InitiatorEmId) VALUES (?, ?, ?, 1, ?, ?)",
				id, s.Process, xml.ToString(), DateTime.Now, s.Olga);
			return ProcessInstanceFactory.Instance.GetProcessInstance(id);
		}

		private static IBizInfoHandler Handler(int index)
		{
			return BizInfoHandlerManager.Instance.GetBizInfoHandler(index);
		}

		// ---- probation confirmation (HR22, HR32, HR38)

		private static ProcessInstance ApprovedConfirmation(Staff s, string date, params object[] more)
		{
			object[] values = new object[] { "员工姓名", s.Pat, "Pat", "职位", s.Position, "Clerk", "试用部门", s.Unit, "Unit",
				"试用开始时间", "", "2975-09-01", "转正时间", "", date };
			object[] all = new object[values.Length + more.Length];
			values.CopyTo(all, 0);
			more.CopyTo(all, values.Length);
			ProcessInstance pi = Instance(s, all);
			Handler(2).Handle(pi, pi.ProcessData, pi.Id);
			return pi;
		}

		[Fact]
		public void HR22_HR32_ConfirmationApprovedAndRunMakesTheEmployeeRegular_TheWithdrawUndoesIt()
		{
			Staff s = MakeStaff(3);
			ProcessInstance pi = ApprovedConfirmation(s, "2976-03-01");
			Assert.Equal(0, Scalar("SELECT IsValidStatus FROM Wf_biz_EmployeeIndueInfo WHERE ID = ?", pi.Id));
			Assert.Equal(new DateTime(2976, 3, 1), Scalar("SELECT IndueDate FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));

			SimpleSchedulerService.Instance.RunDueJobs(new DateTime(2976, 3, 1));

			Assert.Equal((byte)1, Scalar("SELECT Type_ FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));
			Assert.Equal(1, Scalar("SELECT IsValidStatus FROM Wf_biz_EmployeeIndueInfo WHERE ID = ?", pi.Id));

			new IndueWithdraw(pi.Id) { Reason = "too early" }.SaveWithTrans();

			Assert.Equal((byte)3, Scalar("SELECT Type_ FROM HM_EM_WorkInfo WHERE EM_ID = ?", s.Pat));
			Assert.Equal(2, Scalar("SELECT IsValidStatus FROM Wf_biz_EmployeeIndueInfo WHERE ID = ?", pi.Id));
			Assert.Equal(s.Olga, Scalar("SELECT FOperatorID FROM HRMS_WithdrawLog WHERE FRecordID = ?", pi.Id));
		}

		private static object Scalar(string sql, params object[] values)
		{
			return DbUtils.RunScalarCommand(sql, Params(values));
		}

		private static void Run(string sql, params object[] values)
		{
			DbUtils.RunCommand(sql, Params(values));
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
					: v is decimal ? DbUtils.MakeDecimalInParam("", (decimal)v)
					: DbUtils.MakeNVarCharInParam("", (string)v, 4000);
			}
			return parameters;
		}
	}
}
