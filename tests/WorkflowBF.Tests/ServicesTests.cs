/*
 * Exercises the workflow service layer against the test database: finding services, creating,
 * renaming and dropping them, switching workflow use, assigning processes to positions, units and
 * employees, recording applications, and built-in service lookups. Helpers write rows straight
 * into tables (variants, processes, links) so the factory has state to read back. Reread fetches a
 * fresh copy, so assertions check stored data rather than the object already in memory. The tests
 * that load service tables call WithSession first to build an HttpContext, and Dispose clears
 * HttpContext.Current afterwards so the next test starts without one. Names get a random suffix so
 * repeated runs against the same database do not collide.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Human;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another, so tests that set the static
	/// HttpContext.Current never overlap with others in the same collection.
	/// </summary>
	[Collection("System.Web")]   // some tests build an HttpContext (see SystemWebCollection)
	public class ServicesTests : IDisposable
	{
		/// <summary>
		/// Runs after each test on its own instance, so an HttpContext set up by WithSession never
		/// reaches the next test.
		/// </summary>
		public void Dispose()
		{
			HttpContext.Current = null;
		}

		/// <summary>
		/// Writes the variable row directly, with the same text for Name and Name_CHT and a " en"
		/// suffix for Name_EN, and returns the new id so a test can load or delete that variable
		/// later.
		/// </summary>
		private static Guid AddVariant(Service service, string name, DataType type, bool allowChange = true)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_serviceVariants (Id, ServiceID, Name, Name_CHT, Name_EN, DataType, IsAllowChange) VALUES (?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeGuidInParam("", service.Id), DbUtils.MakeNVarCharInParam("", name, 50),
				DbUtils.MakeNVarCharInParam("", name, 50), DbUtils.MakeNVarCharInParam("", name + " en", 50),
				DbUtils.MakeInt32InParam("", (int)type), DbUtils.MakeBitInParam("", allowChange));
			return id;
		}

		/// <summary>
		/// Gives the factory's object for a stored variable; the tests pass the employee variable
		/// to ServiceData2Table.Load.
		/// </summary>
		private static ProcessServiceVariant Variant(Guid id)
		{
			return ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(id);
		}

		/// <summary>
		/// Returns the table's column names in declaration order (colid), joined by commas, so a
		/// whole layout can be compared as one string; a table that does not exist gives no rows
		/// and so an empty string.
		/// </summary>
		private static string Columns(string table)
		{
			DataTable dt;
			DbUtils.RunSelectCommand("SELECT name FROM syscolumns WHERE id = (SELECT id FROM sysobjects WHERE name = ?) ORDER BY colid", out dt,
				DbUtils.MakeNVarCharInParam("", table, 50));
			string[] names = new string[dt.Rows.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = dt.Rows[i][0].ToString();
			return string.Join(",", names);
		}

		private static string NewName(string job)
		{
			// Eight hex characters of a new Guid keep service names unique across runs, because
			// lookups by name and Exists(name) must find only this test's service.
			return job + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>
		/// Fetches the service again by id, so properties filled in by Load or SetIsUseWorkFlow,
		/// such as Table or IsUseWorkflow, reflect the database rather than the stale instance.
		/// </summary>
		private static Service Reread(Service service)
		{
			return ServiceFactory.Instance.GetService(service.Id);
		}

		[Fact]
		public void SV4_CustomServiceGetsItsOwnTableAndAddingAVariableAltersIt()
		{
			WithSession(XpdlTests.Conn());
			string name = NewName("sv4");
			Service service = ServiceFactory.Instance.CreateService(name, "leave");
			Guid applicant = AddVariant(service, "申请人", DataType.Employee);
			AddVariant(service, "事由", DataType.String);
			AddVariant(service, "日期", DataType.DateTime);

			// Load builds the service's user table from its variables; the employee variable comes
			// out as EM_ID, while the other variables get numbered HRMS_UserField columns.
			ServiceData2Table.Load(service, Variant(applicant), name);

			service = Reread(service);
			string table = service.Table.SysName;
			Assert.StartsWith("HRMS_UserTable_", table);
			Assert.Equal("ID,HRMS_UserField_1,HRMS_UserField_2,EM_ID,HRMS_UserField_4", Columns(table));

			// A fourth variable added after the table exists must be appended as a new column
			// (HRMS_UserField_5) by the second Load, with the table name unchanged.
			AddVariant(service, "天数", DataType.Integer);
			ServiceData2Table.Load(service, Variant(applicant), name);

			Assert.Equal("ID,HRMS_UserField_1,HRMS_UserField_2,EM_ID,HRMS_UserField_4,HRMS_UserField_5", Columns(table));
			Assert.Equal(table, Reread(service).Table.SysName);
		}

		[Fact]
		public void SV4_RemovedVariableLosesItsColumnAlsoBesideBuiltInVariables()
		{
			WithSession(XpdlTests.Conn());
			string name = NewName("sv4");
			Service service = ServiceFactory.Instance.CreateService(name, "");
			// The applicant and the numbered field are added with IsAllowChange false; the test
			// expects their columns to survive when a changeable variable beside them is removed.
			Guid applicant = AddVariant(service, "申请人", DataType.Employee, false);
			Guid reason = AddVariant(service, "事由", DataType.String);
			AddVariant(service, "编号", DataType.Integer, false);
			ServiceData2Table.Load(service, Variant(applicant), name);
			service = Reread(service);
			string table = service.Table.SysName;
			Assert.Equal("ID,EM_ID,HRMS_UserField_2,HRMS_UserField_3,HRMS_UserField_4", Columns(table));

			// Deletes the variable row directly; the following Load is expected to drop one column
			// and keep the other three, going from five columns to four.
			DbUtils.RunCommand("DELETE FROM Wf_serviceVariants WHERE Id = ?", DbUtils.MakeGuidInParam("", reason));
			ServiceData2Table.Load(service, Variant(applicant), name);

			Assert.Equal("ID,EM_ID,HRMS_UserField_2,HRMS_UserField_3", Columns(table));
		}

		/// <summary>
		/// Inserts a version 1 process with the given publication status and returns it through the
		/// factory, so tests can make released and draft processes.
		/// </summary>
		private static Process NewProcess(PublicationStatus status)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_Processes (Id, Name, PublicationStatus, Version) VALUES (?, 'p', ?, 1)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeInt32InParam("", (int)status));
			return ProcessFactory.Instance.GetProcess(id);
		}

		/// <summary>
		/// Links a service to a process for an owner directly in HRMS_ServiceProcesses, bypassing
		/// SetServiceProcess.
		/// </summary>
		private static void Link(Service service, Process process, Guid ownerId, WorkflowOwnerType type)
		{
			DbUtils.RunCommand("INSERT INTO HRMS_ServiceProcesses (ServiceId, ProcessId, OwnerId, OwnerType) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", service.Id), DbUtils.MakeGuidInParam("", process.Id),
				DbUtils.MakeGuidInParam("", ownerId), DbUtils.MakeInt32InParam("", (int)type));
		}

		[Fact]
		public void SV1_ServiceIsFoundByIdNameAndProcess()
		{
			string name = NewName("sv1");
			Service service = ServiceFactory.Instance.CreateService(name, "look up");
			Process process = NewProcess(PublicationStatus.Released);
			// The owner is a random id that matches no real position; the link alone is enough for
			// lookups by process and for the process list.
			Link(service, process, Guid.NewGuid(), WorkflowOwnerType.Position);
			string xpdlId = "sv1." + Guid.NewGuid().ToString("N");
			// Ties an XPDL process id to the service through t_Wf_defProcess, so
			// GetServiceByProcessId can resolve it.
			DbUtils.RunCommand("INSERT INTO t_Wf_defProcess (FProcessID, FServiceID) VALUES (?, ?)",
				DbUtils.MakeNVarCharInParam("", xpdlId, 255), DbUtils.MakeGuidInParam("", service.Id));

			Assert.Equal("look up", ServiceFactory.Instance.GetService(service.Id).Description);
			Assert.Equal(service.Id, ServiceFactory.Instance.GetService(name).Id);
			Assert.Equal(service.Id, ServiceFactory.Instance.GetService(process).Id);
			Assert.Equal(service.Id, ServiceFactory.Instance.GetServiceByProcessId(xpdlId).Id);
			Assert.Single(ServiceFactory.Instance.GetProcessList(service));
			Assert.True(IsOpened(service));
			Assert.Single(ServiceFactory.Instance.GetCustomServiceList().Cast<Service>(), s => s.Id == service.Id);

			// Lookups that match nothing, an unknown id and a null process id, return null rather
			// than throwing.
			Assert.Null(ServiceFactory.Instance.GetService(Guid.NewGuid()));
			Assert.Null(ServiceFactory.Instance.GetServiceByProcessId(null));
		}

		[Fact]
		public void SV2_ServiceIsCreatedRenamedAndDroppedWithItsBusinessObjectAndTable()
		{
			WithSession(XpdlTests.Conn());
			string name = NewName("sv2");
			Service service = ServiceFactory.Instance.CreateService(name, "first");
			Assert.Equal(name, service.Name);
			Assert.False(service.IsBuildIn);
			Assert.True(ServiceFactory.Instance.Exists(name));

			string renamed = NewName("sv2 renamed");
			ServiceFactory.Instance.UpdateService(service.Id, renamed, "second");
			Assert.Equal("second", ServiceFactory.Instance.GetService(renamed).Description);
			// Exists(id, name) checks the name against the other services: false for the service's
			// own id, true for any other id.
			Assert.False(ServiceFactory.Instance.Exists(service.Id, renamed));
			Assert.True(ServiceFactory.Instance.Exists(Guid.NewGuid(), renamed));

			Guid applicant = AddVariant(service, "申请人", DataType.Employee);
			ServiceData2Table.Load(service, Variant(applicant), renamed);
			service = Reread(service);
			Guid tableId = service.Table.ID;
			string table = service.Table.SysName;
			// Loading the table also registers one business object row that points at the table's
			// id.
			Assert.Equal(1, Count("SELECT count(*) FROM T_WF_BusinessObject WHERE FRelativeTable = ?", tableId));

			// DropService must remove the physical table, its HRMS_Tables and HRMS_Fields
			// metadata, the business object and operation rows, and the report rows tied to the
			// table id; each is counted afterwards.
			ServiceFactory.Instance.DropService(service);

			Assert.Null(ServiceFactory.Instance.GetService(service.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM sysobjects WHERE name = ?", table));
			Assert.Equal(0, Count("SELECT count(*) FROM HRMS_Tables WHERE ID = ?", tableId));
			Assert.Equal(0, Count("SELECT count(*) FROM HRMS_Fields WHERE TableID = ?", tableId));
			Assert.Equal(0, Count("SELECT count(*) FROM T_WF_BusinessObject WHERE FID = ?", service.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM T_WF_Operate WHERE FID = ?", service.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM PUB_Report WHERE FTableID = ?", tableId));
		}

		[Fact]
		public void SV2_DropOutsideAWebRequestFailsAndLeavesTheServiceInPlace()
		{
			Service service = ServiceFactory.Instance.CreateService(NewName("sv2"), "");
			// Without an HttpContext the drop fails with a NullReferenceException; the service
			// must still be found afterwards.
			HttpContext.Current = null;

			// This overload takes ids as a comma-terminated list, here holding a single id.
			Assert.Throws<NullReferenceException>(() => ServiceFactory.Instance.DropService(service.Id + ","));

			Assert.NotNull(ServiceFactory.Instance.GetService(service.Id));
		}

		private static Service NewBuiltInService(string name)
		{
			Guid id = Guid.NewGuid();
			// Inserts a service flagged built-in with workflow use 1, because SetIsUseWorkFlow
			// handles built-in services differently from custom ones.
			DbUtils.RunCommand("INSERT INTO HRMS_Services (Id, Name, HandlerID, IsBuildIn, IsUseWorkflow, FTopClassID) VALUES (?, ?, 0, 1, 1, 40)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeNVarCharInParam("", name, 50));
			return ServiceFactory.Instance.GetService(id);
		}

		private static bool IsOpened(Service service)
		{
			// Uses a DataTable.Select filter on the opened-service list and requires exactly one
			// row for this service id.
			return ServiceFactory.Instance.GetOpenedServiceList().Select("Id = '" + service.Id + "'").Length == 1;
		}

		[Fact]
		public void SV3_WorkflowUseIsTurnedOffAndOnForABuiltInService()
		{
			Service service = NewBuiltInService(NewName("sv3"));
			Assert.Equal(1, service.IsUseWorkflow);

			// For a built-in service, turning workflow off stores 0 and takes the service off the
			// opened list; IsUseBoth stores 2 and puts it back.
			ServiceFactory.Instance.SetIsUseWorkFlow(service, ServiceOperationType.IsNotUseWorkflow);
			Assert.Equal(0, Reread(service).IsUseWorkflow);
			Assert.False(IsOpened(service));

			ServiceFactory.Instance.SetIsUseWorkFlow(service, ServiceOperationType.IsUseBoth);
			Assert.Equal(2, Reread(service).IsUseWorkflow);
			Assert.True(IsOpened(service));
		}

		[Fact]
		public void SV3_CustomServiceAlwaysUsesWorkflow()
		{
			Service service = ServiceFactory.Instance.CreateService(NewName("sv3"), "");

			// A custom service ignores the request to turn workflow off and keeps the value 1.
			ServiceFactory.Instance.SetIsUseWorkFlow(service, ServiceOperationType.IsNotUseWorkflow);

			Assert.Equal(1, Reread(service).IsUseWorkflow);
		}

		[Fact]
		public void SV5_ProcessOfAPositionAppliesToItsHolderWithNoneOfHisOwn()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			string name = NewName("sv5");
			Service service = ServiceFactory.Instance.CreateService(name, "");
			Process first = NewProcess(PublicationStatus.Released), second = NewProcess(PublicationStatus.Released);
			Position clerk = Position.GetPosition(o.Clerk);

			// Setting a second process for the same position replaces the first: the list holds
			// one entry, and the holder Carl gets the second process.
			ServiceFactory.Instance.SetServiceProcess(service, first, clerk);
			ServiceFactory.Instance.SetServiceProcess(service, second, clerk);

			Employee carl = Employee.GetEmployee(o.Carl);
			Assert.Equal(second.Id, ServiceFactory.Instance.GetProcess(service, carl).Id);
			Assert.True(ServiceFactory.Instance.ExistProcess(service, clerk));
			Assert.True(ServiceFactory.Instance.ExistProcess(name, carl));
			Assert.Single(ServiceFactory.Instance.GetProcessList(service));
			// Max has no process set for him or through his position, so the lookup gives null.
			Assert.Null(ServiceFactory.Instance.GetProcess(service, Employee.GetEmployee(o.Max)));

			Process third = NewProcess(PublicationStatus.Released);
			// UpdateProcess swaps the process on the service's existing links, so the clerk
			// position then resolves to the third process.
			ServiceFactory.Instance.UpdateProcess(service.Processes, third);
			Assert.Equal(third.Id, ServiceFactory.Instance.GetProcess(service, clerk).Id);
		}

		[Fact]
		public void SV5_UnpublishedProcessesCountAsNoneAndUnitsPassTheirsDown()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Service service = ServiceFactory.Instance.CreateService(NewName("sv5"), "");
			Process draft = NewProcess(PublicationStatus.UnderRevision), company = NewProcess(PublicationStatus.Released);
			Employee ann = Employee.GetEmployee(o.Ann);

			// A process that is still under revision counts as no process, so Ann gets null even
			// though one is assigned to her directly.
			ServiceFactory.Instance.SetServiceProcess(service, draft, ann);
			Assert.Null(ServiceFactory.Instance.GetProcess(service, ann));

			// A released process on the company unit reaches Ann and is reported as existing for
			// the department below it, but the lookup for the auditor position still gives null.
			ServiceFactory.Instance.SetServiceProcess(service, company, OrganizationalUnit.GetOrganizationalUnit(o.Company));
			Assert.Equal(company.Id, ServiceFactory.Instance.GetProcess(service, ann).Id);
			Assert.True(ServiceFactory.Instance.ExistProcess(service, OrganizationalUnit.GetOrganizationalUnit(o.Dept)));
			Assert.Null(ServiceFactory.Instance.GetProcess(service, Position.GetPosition(o.Auditor)));
		}

		[Fact]
		public void SV6_ApplicationAndItsStepDetailsAreRecorded()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Service service = ServiceFactory.Instance.CreateService(NewName("sv6"), "");
			Process process = NewProcess(PublicationStatus.Released);
			Guid instanceId = Guid.NewGuid(), activityId = Guid.NewGuid(), dataId = Guid.NewGuid(), rowId = Guid.NewGuid();
			// The instance and activity rows are written directly so the data and detail records
			// have a real process instance and step to refer to.
			DbUtils.RunCommand("INSERT INTO Wf_ProcessInstances (Id, DefinitionId, State, CreationTime) VALUES (?, ?, 1, NOW())",
				DbUtils.MakeGuidInParam("", instanceId), DbUtils.MakeGuidInParam("", process.Id));
			DbUtils.RunCommand("INSERT INTO Wf_Activities (Id, ProcessId, Name) VALUES (?, ?, 'approve')",
				DbUtils.MakeGuidInParam("", activityId), DbUtils.MakeGuidInParam("", process.Id));
			ProcessInstance instance = ProcessInstanceFactory.Instance.GetProcessInstance(instanceId);
			Activity activity = ActivityFactory.Instance.GetActivity(activityId);
			DateTime begin = new DateTime(2024, 3, 5, 9, 30, 0);

			ServiceData data = ServiceDataFactory.Instance.CreateServiceData(instance, service, Employee.GetEmployee(o.Carl), begin, "Shenzhen", 1, dataId);
			// The detail starts with status 1 and feedback "seen"; Update rewrites it to "agreed"
			// with status 2, and only the updated values are expected on reread.
			ServiceDataDetail detail = ServiceDataDetailFactory.Instance.CreateServiceDataDetail(data, activity, o.Max, 1, "seen", 1, "HRMS_UserTable_1", rowId);
			detail.Update("agreed", 2, "HRMS_UserTable_1", rowId);
			data.SetStatus(2);

			// Reads the record back through the reread service, so every field, including the
			// status changed by SetStatus, comes from storage.
			data = Assert.Single(Reread(service).Datas.Cast<ServiceData>());
			Assert.Equal(new object[] { instanceId, service.Id, o.Carl, begin, "Shenzhen", 2, dataId },
				new object[] { data.ProcInstId, data.ServiceId, data.ApplicantId, data.BeginTime, data.Location, data.Status, data.DataId });
			Assert.Equal(process.Id, data.Process.Id);
			detail = ServiceDataDetailFactory.Instance.GetServiceDataDetail(data.Id, activityId, o.Max);
			Assert.Equal("agreed", Assert.Single(data.Details.Cast<ServiceDataDetail>()).Feedback);
			Assert.Equal(2, detail.NodeStatus);
			Assert.Equal(data.Id, detail.MainData.Id);

			ServiceDataCollection copies = new ServiceDataCollection();
			copies.Add(data);
			Assert.Equal(service.Id, copies[0].ServiceId);

			// Dropping the application takes its step details with it; both lookups return null
			// afterwards.
			ServiceDataFactory.Instance.DropServiceData(data.Id + ",");
			Assert.Null(ServiceDataFactory.Instance.GetServiceData(data.Id));
			Assert.Null(ServiceDataDetailFactory.Instance.GetServiceDataDetail(detail.Id));
		}

		[Fact]
		public void SV7_BuiltInServicesAreFoundByTheirHandler()
		{
			// Built-in services can also be looked up by handler number: 1 resolves to a fixed
			// service id with the VocationHandler, and 99 matches nothing.
			Service leave = ServiceFactory.Instance.GetService(1);
			Assert.Equal(new Guid("F0BE0253-9325-49BD-810F-7D81A5FAFD55"), leave.Id);
			Assert.True(leave.IsBuildIn);
			Assert.IsType<VocationHandler>(leave.BizInfoHandler);
			Assert.Equal("0FD0D226-6C6C-47DF-83E0-CC138203C18B", ServiceFactory.Instance.GetHumanServices()[0].Id.ToString().ToUpper());
			Assert.Null(ServiceFactory.Instance.GetService(99));

			// IsNeedForm and CanSetMoreOwner are static checks on a service id, answered here for
			// fixed built-in ids.
			Assert.False(ServiceFactory.IsNeedForm(new Guid(BuildInService.RecruitPlan)));
			Assert.True(ServiceFactory.IsNeedForm(leave.Id));
			Assert.False(ServiceFactory.CanSetMoreOwner(new Guid(BuildInService.TrainSummary)));
			Assert.True(ServiceFactory.CanSetMoreOwner(new Guid(BuildInService.ATSHOLIDAY)));
		}

		[Fact]
		public void SV7_PayrollSolutionsWithAClosedPeriodAreListedForTheSalaryServices()
		{
			Guid open = Guid.NewGuid(), stopped = Guid.NewGuid();
			foreach (Guid id in new[] { open, stopped })
			{
				// The two solutions differ only in their status column (1 for open, 0 for
				// stopped), and each gets one period with status 2 and one with status 1.
				DbUtils.RunCommand("INSERT INTO AP_Solutions (Id, name, status, valid_from) VALUES (?, 'solution', ?, NOW())",
					DbUtils.MakeGuidInParam("", id), DbUtils.MakeInt32InParam("", id == open ? 1 : 0));
				DbUtils.RunCommand("INSERT INTO AP_Periods (solution_id, status) VALUES (?, 2), (?, 1)",
					DbUtils.MakeGuidInParam("", id), DbUtils.MakeGuidInParam("", id));
			}

			// Only the solution with status 1 is expected in the list, so the listing depends on
			// the solution's own status as well as on its periods.
			DataTable solutions = ServiceFactory.Instance.GetSolutionListData();

			Assert.Single(solutions.Select("Id = '" + open + "'"));
			Assert.Empty(solutions.Select("Id = '" + stopped + "'"));
		}
	}
}
