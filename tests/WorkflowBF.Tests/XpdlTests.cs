using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Kingdee.BOS.SystemFramework;
using Kingdee.Erp.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Data;
using Xunit;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// The bridge to the XPDL engine (issue 8): definitions in t_wf_DefProcess, who may start them
	/// (HRMS_ServiceProcesses), starting and voiding approvals (t_wf_runobject, t_wf_runassignment),
	/// business objects and approval records. Each test makes its own definitions with fresh ids.
	/// </summary>
	[Collection("System.Web")]
	public class XpdlTests : IDisposable
	{
		public void Dispose()
		{
			HttpContext.Current = null;
		}

		/// <summary>
		/// A web request whose session holds the connection info, as the pages have it (under Mono,
		/// System.Web's first use swaps in the web configuration system; the client one is put back).
		/// </summary>
		internal static KDConnectionInfo WithSession(KDConnectionInfo connInfo)
		{
			FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
			object clientConfig = configSystem == null ? null : configSystem.GetValue(null);
			HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
			SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			if (configSystem != null) configSystem.SetValue(null, clientConfig);
			context.Session["ConnectionInfo"] = connInfo;
			HttpContext.Current = context;
			return connInfo;
		}

		internal static KDConnectionInfo Conn(Guid user = default(Guid), string userName = null)
		{
			return new KDConnectionInfo { ConnectionString = DbUtils.ConnectionString, UserID = user == Guid.Empty ? null : user.ToString(), UserName = userName };
		}

		/// <summary>
		/// An XPDL package: start → one tool activity (its id is returned through the definition) done
		/// by the participants given as (type, ParterId, relationType) → end.
		/// </summary>
		internal static string Xpdl(string id, string code, string activityId, params string[][] performers)
		{
			string participants = "", refs = "";
			for (int i = 0; i < performers.Length; i++)
			{
				participants += "<Participant Id='p" + i + "' Name='p" + i + "' ParterId='" + performers[i][1] + "'><ParticipantType Type='" + performers[i][0] + "'/>"
					+ (performers[i].Length > 2 ? "<ExtendedAttributes><ExtendedAttribute Name='relationType'>" + performers[i][2] + "</ExtendedAttribute></ExtendedAttributes>" : "")
					+ "</Participant>";
				refs += "<Performer>p" + i + "</Performer>";
			}
			return "<Package Id='Global'><WorkflowProcesses><WorkflowProcess Id='" + id + "' Name='n'>"
				+ "<RedefinableHeader><Responsibles><Responsible Id='r' Name='Boss'/></Responsibles></RedefinableHeader>"
				+ "<Participants>" + participants + "</Participants><Activities>"
				+ "<Activity Id='s" + id + "' Type='start' Name='start'><Route/></Activity>"
				+ "<Activity Id='" + activityId + "' Name='Approve' Type='manpower'><Implementation><Tool Id='t' Type='APPLICATION'/></Implementation>" + refs + "</Activity>"
				+ "<Activity Id='e" + id + "' Type='end' Name='end'><Route/></Activity></Activities>"
				+ "<Transitions><Transition Id='t1' From='s" + id + "' To='" + activityId + "'/><Transition Id='t2' From='" + activityId + "' To='e" + id + "'/></Transitions>"
				+ "<ExtendedAttributes><ExtendedAttribute Name='Code'>" + code + "</ExtendedAttribute><ExtendedAttribute Name='StartActivity'>s" + id + "</ExtendedAttribute></ExtendedAttributes>"
				+ "</WorkflowProcess></WorkflowProcesses></Package>";
		}

		/// <summary>A definition added through ProcessManage (unpublished) for the service, done by the performers.</summary>
		internal static Process AddDefinition(Guid service, params string[][] performers)
		{
			Process process = new Process();
			process.ProcessID = Guid.NewGuid().ToString();
			process.Code = "CODE_" + Guid.NewGuid().ToString("N");
			process.Name = "def " + process.Code.Substring(5, 8);
			process.Description = "";
			process.ProcessXml = Xpdl(process.ProcessID, process.Code, Guid.NewGuid().ToString(), performers);
			process.CreateDate = process.ValidFrom = DateTime.Today;
			process.ValidTo = DateTime.Today.AddYears(1);
			process.AuthorID = "";
			process.Version = "1";
			process.SystemVersion = "3";
			process.ServiceId = service.ToString();
			new ProcessManage().Add(Conn(), process);
			return process;
		}

		internal static void Own(Guid service, string processId, Guid owner, WorkflowOwnerType type)
		{
			DbUtils.RunCommand("INSERT INTO HRMS_ServiceProcesses (ServiceID, ProcessId, OwnerId, OwnerType) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", service), DbUtils.MakeNVarCharInParam("", processId, 36), DbUtils.MakeGuidInParam("", owner), DbUtils.MakeInt32InParam("", (int)type));
		}

		internal static object Scalar(string sql, params object[] values)
		{
			return DbUtils.RunScalarCommand(sql, Array.ConvertAll(values, v => DbUtils.MakeNVarCharInParam("", v == null ? null : v.ToString(), 255)));
		}

		[Fact]
		public void XB1_DefinitionIsAddedReadEditedPagedAndDeleted()
		{
			Guid service = Guid.NewGuid();
			ProcessManage manage = new ProcessManage();
			Process first = AddDefinition(service), second = AddDefinition(service);

			Process read = new Process(Conn(), first.ProcessID);
			Assert.Equal(first.Code, read.Code);
			Assert.Equal(first.Name, read.Name);
			Assert.True(Process.IsExistSameCode(first.Code));
			Assert.True(Process.IsExistSameName(first.Name));

			read.Name = second.Name;
			Assert.False(read.CheckOnly(Conn(), read.Code));
			read.Name = first.Name + " renamed";
			Assert.True(read.CheckOnly(Conn(), read.Code));
			Assert.True(manage.Update(Conn(), read));
			Assert.Equal(read.Name, new Process(Conn(), first.ProcessID).Name);

			string xml = Xpdl(first.ProcessID, first.Code, Guid.NewGuid().ToString());
			manage.SetProcDefXml(xml, first.ProcessID);
			Assert.Equal(xml, manage.GetProcDefXml(Conn(), first.ProcessID));

			int total;
			DataSet page = Process.GetList(Conn(), "FServiceID = '" + service + "'", "FCode", 1, 5, out total);
			Assert.Equal(2, total);
			Assert.Single(page.Tables[0].Rows);
			Assert.Equal(new[] { first.Code, second.Code }[string.CompareOrdinal(first.Code, second.Code) < 0 ? 1 : 0], page.Tables[0].Rows[0]["FCode"]);

			Assert.True(manage.Delete(Conn(), first.ProcessID));
			Assert.Equal(0, ProcessManage.GetProcessDef(Conn(), first.ProcessID).Rows.Count);
			Assert.False(manage.Delete(Conn(), first.ProcessID));
		}

		[Fact]
		public void XB2_DefinitionIsPublishedUnpublishedClosedAndOpened()
		{
			Guid service = Guid.NewGuid(), position = Guid.NewGuid();
			ProcessManage manage = new ProcessManage();
			Process process = AddDefinition(service, new[] { "Position", position.ToString() });
			Own(service, process.ProcessID, position, WorkflowOwnerType.Position);
			Assert.False(manage.GetPublishStatus(Conn(), process.ProcessID));
			Assert.Null(ServiceDB.GetOwnedProcess(service.ToString(), position.ToString(), false));

			manage.ProceDefRelease(Conn(), process.ProcessID);
			Assert.True(manage.GetPublishStatus(Conn(), process.ProcessID));
			Assert.Equal(process.ProcessID, ServiceDB.GetOwnedProcess(service.ToString(), position.ToString(), false).Rows[0]["FProcessID"]);

			Assert.Equal("", ProcessManage.CloseProcess(Conn(), new Guid(process.ProcessID)));
			Assert.Null(ServiceDB.GetOwnedProcess(service.ToString(), position.ToString(), false));
			Assert.Equal("", ProcessManage.OpenProcess(Conn(), new Guid(process.ProcessID)));
			Assert.NotNull(ServiceDB.GetOwnedProcess(service.ToString(), position.ToString(), false));

			Assert.True(manage.Release(Conn(), process.ProcessID, false));
			Assert.False(manage.GetPublishStatus(Conn(), process.ProcessID));
		}

		[Fact]
		public void XB2_ADocumentThatIsNoXpdlProcessIsNotPublished()
		{
			ProcessManage manage = new ProcessManage();
			Process process = AddDefinition(Guid.NewGuid());
			manage.SetProcDefXml("<Package Id='Global'><WorkflowProcesses/></Package>", process.ProcessID);
			Assert.ThrowsAny<Exception>(() => manage.ProceDefRelease(Conn(), process.ProcessID));
			Assert.False(manage.GetPublishStatus(Conn(), process.ProcessID));
		}

		[Fact]
		public void XB7_EmployeeFindsTheProcessHisPositionOwns()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Guid service = Guid.NewGuid();
			Process process = AddDefinition(service, new[] { "Position", o.Manager.ToString() });
			Own(service, process.ProcessID, o.Clerk, WorkflowOwnerType.Position);
			new ProcessManage().ProceDefRelease(Conn(), process.ProcessID);
			Employee carl = Employee.GetEmployee(o.Carl);
			WithSession(Conn());

			Assert.True(ProcessManage.ExistProcess(service.ToString(), carl));
			Assert.Equal(process.Name, ProcessManage.GetProcess(Conn(), service.ToString(), carl).Name);
			Assert.Equal(process.ProcessID, ProcessManage.CheckProcess(service.ToString(), carl));
			Assert.False(ProcessManage.ExistProcess(service.ToString(), Employee.GetEmployee(o.Max)));
		}
	}
}
