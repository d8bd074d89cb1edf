/*
 * Tests the workflow bridge end to end against a real database: helpers seed service, definition,
 * ownership, form and key-data rows directly or through ProcessManage, and each test then drives
 * the public API and checks the tables the engine writes. Xpdl builds the package text that
 * AddDefinition stores. LeaveService, KeyDataForm, DefinitionForm, Own and BillObject layer
 * further rows onto that definition. StartedApplication and SmsLeaveProcess combine them into
 * ready-made starting points. Fresh Guids keep one test's rows apart from another's. A definition
 * must be added before anything that updates or references its t_wf_DefProcess row.
 */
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
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Human;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Data;
using Process = Kingdee.Erp.Base.Workflow.Process;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// The bridge to the XPDL engine: definitions in t_wf_DefProcess, who may start them
	/// (HRMS_ServiceProcesses), starting and voiding approvals (t_wf_runobject, t_wf_runassignment),
	/// business objects and approval records. Each test makes its own definitions with fresh ids.
	/// </summary>
	[Collection("System.Web")]
	public class XpdlTests : IDisposable
	{
		/// <summary>
		/// Puts HttpContext.Current back to null so that a context set during a test does not reach
		/// the next test in this collection; xUnit runs a collection's tests one at a time.
		/// </summary>
		public void Dispose()
		{
			HttpContext.Current = null;
		}

		/// <summary>
		/// Builds connection info for DbUtils' database; the default Guid.Empty leaves UserID null,
		/// so Conn() carries no signed-in user while Conn(o.MaxUser) carries that user's id as a
		/// string.
		/// </summary>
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
			// Each performer array is (ParticipantType, ParterId[, relationType]); the i-th
			// becomes participant "p"+i and a Performer reference on the one manpower activity, so
			// { "Position", id } yields Participant p0 with no ExtendedAttributes and
			// "<Performer>p0</Performer>".
			string participants = "", refs = "";
			for (int i = 0; i < performers.Length; i++)
			{
				// The relationType element is written only when a third entry is given; {
				// "RELATION", "", "" } writes it empty, while { "RELATION", "", "1" } writes "1".
				participants += "<Participant Id='p" + i + "' Name='p" + i + "' ParterId='" + performers[i][1] + "'><ParticipantType Type='" + performers[i][0] + "'/>"
					+ (performers[i].Length > 2 ? "<ExtendedAttributes><ExtendedAttribute Name='relationType'>" + performers[i][2] + "</ExtendedAttribute></ExtendedAttributes>" : "")
					+ "</Participant>";
				refs += "<Performer>p" + i + "</Performer>";
			}
			// Start and end activity ids are "s"+id and "e"+id, so they differ per definition; the
			// two transitions chain start → activityId → end, and the StartActivity attribute
			// names the route activity "s"+id. With no performers the Participants element is
			// empty and the manpower activity has no Performer.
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
			// Every definition gets a new ProcessID and a new code, so tests can share the
			// database without clashing on id, code or name.
			Process process = new Process();
			process.ProcessID = Guid.NewGuid().ToString();
			process.Code = "CODE_" + Guid.NewGuid().ToString("N");
			// Substring(5, 8) skips "CODE_" and takes the first eight hex digits, e.g. code
			// "CODE_3f2a9c01…" gives name "def 3f2a9c01"; names can therefore collide only if
			// those eight digits do.
			process.Name = "def " + process.Code.Substring(5, 8);
			process.Description = "";
			// The manpower activity's id is a fresh Guid, so no two definitions share an activity
			// id.
			process.ProcessXml = Xpdl(process.ProcessID, process.Code, Guid.NewGuid().ToString(), performers);
			// Valid from today for one year, so the definition is in force whenever the test runs.
			process.CreateDate = process.ValidFrom = DateTime.Today;
			process.ValidTo = DateTime.Today.AddYears(1);
			process.AuthorID = "";
			process.Version = "1";
			process.SystemVersion = "3";
			process.ServiceId = service.ToString();
			// Stored through ProcessManage.Add with a connection that has no user.
			new ProcessManage().Add(Conn(), process);
			return process;
		}

		internal static void Own(Guid service, string processId, Guid owner, WorkflowOwnerType type)
		{
			// One ownership row lets the owner (an employee, position or unit, by the enum cast to
			// int) start the definition for the service; the process id is bound as a 36-character
			// string while service and owner are bound as Guids.
			DbUtils.RunCommand("INSERT INTO HRMS_ServiceProcesses (ServiceID, ProcessId, OwnerId, OwnerType) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", service), DbUtils.MakeNVarCharInParam("", processId, 36), DbUtils.MakeGuidInParam("", owner), DbUtils.MakeInt32InParam("", (int)type));
		}

		/// <summary>A built-in service of its own with the leave handler (HandlerID 1), with the definition as its built-in process.</summary>
		internal static Guid LeaveService(out Process process, params string[][] performers)
		{
			Guid service = Guid.NewGuid();
			// The service row is marked built-in and workflow-enabled with handler 1 and
			// FTopClassID 40; its name is "leave " plus the first eight hex digits of its id.
			DbUtils.RunCommand("INSERT INTO HRMS_Services (Id, Name, HandlerID, IsBuildIn, IsUseWorkflow, FTopClassID) VALUES (?, ?, 1, 1, 1, 40)",
				DbUtils.MakeGuidInParam("", service), DbUtils.MakeNVarCharInParam("", "leave " + service.ToString("N").Substring(0, 8), 50));
			// The definition has to exist before the UPDATE below, which would otherwise match no
			// row and leave nothing marked BuiltIn.
			process = AddDefinition(service, performers);
			DbUtils.RunCommand("UPDATE t_wf_DefProcess SET BuiltIn = 1 WHERE FProcessID = ?", DbUtils.MakeNVarCharInParam("", process.ProcessID, 36));
			return service;
		}

		/// <summary>
		/// A form with one input item (required, unless named with a trailing "?") bound to each key
		/// data, which the definition gets (Wf_ProcesseVariants); returns the form's id.
		/// </summary>
		internal static Guid KeyDataForm(Process process, params string[] keyData)
		{
			// The form row carries only its id; its items are added one per key data name.
			Guid form = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Frm_Forms (Id) VALUES (?)", DbUtils.MakeGuidInParam("", form));
			for (int i = 0; i < keyData.Length; i++)
			{
				// For each name a process variant is added under the definition and an input item
				// bound to it through KeyDataID, with Sequence i and Name "item"+i, so later tests
				// can address item0, item1 and so on.
				Guid variant = Guid.NewGuid();
				// The trailing '?' is trimmed from the variant's name, so "x?" becomes key data
				// "x"; calling this again for the same definition adds further variants that the
				// earlier form has no item for.
				DbUtils.RunCommand("INSERT INTO Wf_ProcesseVariants (Id, ProcessId, Name, DataType) VALUES (?, ?, ?, 0)",
					DbUtils.MakeGuidInParam("", variant), DbUtils.MakeNVarCharInParam("", process.ProcessID, 36), DbUtils.MakeNVarCharInParam("", keyData[i].TrimEnd('?'), 50));
				// ValueSource 1 marks each item as filled from its key data; AllowNull is true
				// only for names written with a trailing '?'.
				DbUtils.RunCommand("INSERT INTO Frm_FormItems (Id, FormId, Sequence, FormItemType, Name, ValueSource, KeyDataID, AllowNull) VALUES (?, ?, ?, ?, ?, 1, ?, ?)",
					DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", form), DbUtils.MakeInt32InParam("", i),
					DbUtils.MakeInt32InParam("", (int)FormItemType.InputText), DbUtils.MakeNVarCharInParam("", "item" + i, 50), DbUtils.MakeGuidInParam("", variant),
					DbUtils.MakeBitInParam("", keyData[i].EndsWith("?")));
			}
			return form;
		}

		/// <summary>A key data form (KeyDataForm) that the definition shows.</summary>
		internal static Guid DefinitionForm(Process process, params string[] keyData)
		{
			// The form's items and the definition's variants are created first; the definition's
			// FormId is then pointed at the form.
			Guid form = KeyDataForm(process, keyData);
			DbUtils.RunCommand("UPDATE t_wf_DefProcess SET FormId = ? WHERE FProcessID = ?", DbUtils.MakeGuidInParam("", form), DbUtils.MakeNVarCharInParam("", process.ProcessID, 36));
			return form;
		}

		/// <summary>
		/// Carl, with that mobile, may apply for leave of the new type by SMS: a released leave definition he
		/// owns, its step the Manager's, showing a form of the key data.
		/// </summary>
		private static Process SmsLeaveProcess(PeopleTests.Org o, string mobile, string type, params string[] keyData)
		{
			// Sets Carl's mobile number so that an SMS from that number can be traced back to him.
			DbUtils.RunCommand("UPDATE HM_Employees SET Mobile = ? WHERE EM_ID = ?", DbUtils.MakeNVarCharInParam("", mobile, 20), DbUtils.MakeGuidInParam("", o.Carl));
			// Registers the leave type by name, unlimited, so that the type named in the SMS text
			// can be found.
			DbUtils.RunCommand("INSERT INTO HRMS_VocationTypes (VocationTypeID, Name, IsLimited) VALUES (?, ?, 0)", DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeNVarCharInParam("", type, 50));
			// All SMS tests use this fixed service id, so the definition they add and own must be
			// distinguished by its own ProcessID.
			Guid leave = new Guid("F0BE0253-9325-49BD-810F-7D81A5FAFD55");
			Process process = AddDefinition(leave, new[] { "Position", o.Manager.ToString() });
			DefinitionForm(process, keyData);
			Own(leave, process.ProcessID, o.Carl, WorkflowOwnerType.Employee);
			// Released only after the form is bound and the ownership row exists, so the
			// definition is complete when it is published.
			new ProcessManage().ProceDefRelease(Conn(), process.ProcessID);
			// HRMSRuntime.DbSetting is static, so this connection string and language stay set for
			// every later test in the process.
			Kingdee.ERP.HRMS.Common.HRMSRuntime.DbSetting = new Kingdee.ERP.HRMS.Common.DbSetting { ConnectionString = DbUtils.ConnectionString, Language = "zh-CHS" };
			return process;
		}

		/// <summary>The leave form bound to the definition, filled in for the employee.</summary>
		internal static ProcessFormData LeaveForm(Process process, Employee employee)
		{
			// Each row is (key data name, text[, value id]); the first three rows also carry the
			// id of the employee, position or unit, while the last four carry only text.
			string[][] values = {
				new[] { "姓名", employee.Name, employee.ID.ToString() },
				new[] { "职位", employee.PrimaryPosition.Name, employee.PrimaryPosition.ID.ToString() },
				new[] { "部门", employee.OrgUnitName, employee.OrganizationalUnit.ID.ToString() },
				new[] { "请假类型", "事假" }, new[] { "请假开始时间", "2026-03-02 09:00" }, new[] { "请假结束时间", "2026-03-03 18:00" }, new[] { "请假时间长度", "2" } };
			// Array.ConvertAll takes the first entry of each row, so the bound form gets one
			// required item per key data name, in this order.
			Guid form = DefinitionForm(process, Array.ConvertAll(values, v => v[0]));
			// The form is read through FormFactory only after DefinitionForm has written its
			// items, so the form data sees them all.
			ProcessFormData data = new ProcessFormData(FormFactory.Instance.GetForm(form));
			Fill(data, new Guid(process.ProcessID), values);
			return data;
		}

		/// <summary>Fills the form data with the values (key data name, text[, value id]) of the process's key data.</summary>
		internal static void Fill(ProcessFormData data, Guid process, string[][] values)
		{
			// GetInstance resolves each key data by the process id and name, so every name must
			// have been added as a variant beforehand; a row with a third entry also gets that
			// value id set.
			foreach (string[] value in values)
			{
				ProcessFormKeyData keyData = ProcessFormKeyData.GetInstance(process, value[0]);
				data.SetValue(keyData, value[1]);
				if (value.Length > 2)
					data.SetValueID(keyData, value[2]);
			}
		}

		[Fact]
		public void XB8_SubmittedLeaveApplicationStartsAnApprovalForThePerformerTheXpdlNames()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Process process;
			// The only step is done by the Manager position, which in this org resolves to o.Max,
			// as the assertions below expect.
			Guid service = LeaveService(out process, new[] { "Position", o.Manager.ToString() });
			Employee carl = Employee.GetEmployee(o.Carl), max = Employee.GetEmployee(o.Max);

			// Submitting as the user name "u"+CarlUser (32 hex digits) through an instance of
			// ServiceOperation both stores the leave bill and starts the definition.
			new ServiceOperation(LeaveForm(process, carl), ServiceFactory.Instance.GetService(service)).Submit("u" + o.CarlUser.ToString("N"), DbUtils.ConnectionString);

			// The new instance is found by definition and initiator; the engine's running object
			// is keyed by that same instance id.
			object instance = Scalar("SELECT Id FROM Wf_ProcessInstances WHERE DefinitionId = ? AND InitiatorEmId = ?", process.ProcessID, o.Carl);
			Assert.NotNull(instance);
			Assert.Equal("open.running", Scalar("SELECT FState FROM t_wf_runobject WHERE FKey = ? AND FProcessID = ?", instance, process.ProcessID));
			DataTable assignments;
			DbUtils.RunSelectCommand("SELECT FResourceID, FResourceName, FActivityName FROM t_wf_runassignment WHERE FProcessInstID = ?", out assignments,
				DbUtils.MakeNVarCharInParam("", instance.ToString(), 36));
			// Exactly one assignment is expected, for the one performer, carrying both Max's id
			// and his name.
			Assert.Single(assignments.Rows);
			Assert.Equal(o.Max.ToString(), assignments.Rows[0]["FResourceID"]);
			Assert.Equal(max.Name, assignments.Rows[0]["FResourceName"]);
			// The vacation bill row shares the instance's id and holds the applicant's name taken
			// from the form.
			Assert.Equal(carl.Name, Scalar("SELECT EmplyeeName FROM Wf_biz_VacationInfo WHERE ID = ?", instance));
		}

		[Fact]
		public void XB8_ASubmitFromThePageThatCannotStartLeavesNoApplicationBehind()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Process process;
			// The HUMAN performer's id is a fresh Guid that matches no one, so the step has nobody
			// who can do it.
			Guid service = LeaveService(out process, new[] { "HUMAN", Guid.NewGuid().ToString() });
			Employee carl = Employee.GetEmployee(o.Carl);
			ProcessFormData data = LeaveForm(process, carl);
			// The static Submit reads the session and WebUtils.CurrentUser, so both have to be set
			// before it is called.
			WithSession(Conn());
			Kingdee.ERP.HRMS.WebUI.WebUtils.CurrentUser = Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User.GetUser(o.CarlUser);

			Exception e = Assert.ThrowsAny<Exception>(() => ServiceOperation.Submit(data, ServiceFactory.Instance.GetService(service)));
			// The error names the activity ("Approve", from Xpdl) that could not be given to
			// anyone.
			Assert.Contains("Approve", e.Message);

			// Neither a process instance nor a vacation bill may remain after the failed submit.
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM Wf_ProcessInstances WHERE DefinitionId = ?", process.ProcessID));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM Wf_biz_VacationInfo WHERE EM_ID = ?", o.Carl));
		}

		[Fact]
		public void XB13_WorkflowMessageGoesToTheEmployeesUserOrElseToTheIdGiven()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();

			// Given an employee id, the message is stored under that employee's user id; given any
			// other id, as with o.Ann next, under that id itself.
			WorkflowMessage.PushMsg(Conn(), o.Carl.ToString(), "Your leave is approved", "Leave " + o.Tag);
			// A null content still leads to a stored message row, as the count below checks.
			WorkflowMessage.PushMsg(Conn(), o.Ann.ToString(), null, "Leave " + o.Tag);

			Assert.Equal("Your leave is approved", Scalar("SELECT FContent FROM HRMS_Messages WHERE FReceiverID = ? AND FTitle = ?", o.CarlUser, "Leave " + o.Tag));
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_Messages WHERE FReceiverID = ? AND FTitle = ?", o.Ann, "Leave " + o.Tag));
			// An empty receiver id fails, with a message that starts with the send-failure
			// resource text.
			Exception e = Assert.ThrowsAny<Exception>(() => WorkflowMessage.PushMsg(Conn(), "", "x", "y"));
			Assert.StartsWith(Kingdee.ERP.HRMS.Common.HRResource.GetResource("发送消息失败：", "009004025367"), e.Message);
		}

		[Fact]
		public void XB14_BuiltInServicesHaveTheirOneStepProcess()
		{
			// The seven fixed service ids checked here include the leave service's id that the SMS
			// tests use.
			foreach (string id in new[] { "859816B9-5CB7-4B6D-9D06-63E61AF0F06D", "F0BE0253-9325-49BD-810F-7D81A5FAFD55", "E868EBFA-3527-46DD-90E3-1B19B05F4BEA",
				"01BE7EE3-81FA-4542-BB1C-82C2477F428C", "B313C077-9F2E-4229-A385-88F26E8A8383", "E0C8A753-D8E6-4224-AF80-9751D09A2120", "0FD0D226-6C6C-47DF-83E0-CC138203C18B" })
			{
				Service service = ServiceFactory.Instance.GetService(new Guid(id));

				// GetProcess and GetProcessID must agree, and a second GetProcess call must give
				// the same process.
				Kingdee.ERP.HRMS.Base.Workflow.Process process = ServiceOperation.GetProcess(service);

				Assert.Equal(new Guid(ServiceOperation.GetProcessID(service)), process.Id);
				Assert.Equal(process.Id, ServiceOperation.GetProcess(service).Id);
				// Reloaded through ProcessFactory to check the stored publication status rather
				// than the instance in hand.
				process = ProcessFactory.Instance.GetProcess(process.Id);
				Assert.Equal(PublicationStatus.Released, process.PublicationStatus);
				// its own start activity with its one participant, though all seven share their ids
				DataRow start = ActivityFactory.Instance.SchemaTable.NewRow();
				process.StartActivity.CopyTo(start);
				Assert.Equal(process.Id, start["ProcessId"]);
				Assert.Equal(1, process.StartActivity.Participants.Count);
				Assert.Equal(process.Id, process.StartActivity.Participants[0].ProcessId);
				// key data: the service's variables (some built-in services have none); the owner
				Assert.Equal(Count("SELECT COUNT(*) FROM Wf_serviceVariants WHERE ServiceID = ?", service.ID) > 0, Count("SELECT COUNT(*) FROM Wf_ProcesseVariants WHERE ProcessId = ?", process.Id) > 0);
				// Owner type 13 is the ownership each built-in process is expected to carry
				// exactly once.
				Assert.Equal(1, Count("SELECT COUNT(*) FROM HRMS_ServiceProcesses WHERE ServiceID = ? AND ProcessID = ? AND OwnerType = 13", service.ID, process.Id));
			}
			// a form set on the leave process's step (put under test) leaves the other six steps as they were
			Kingdee.ERP.HRMS.Base.Workflow.Process leave = ServiceOperation.GetProcess(ServiceFactory.Instance.GetService(new Guid("F0BE0253-9325-49BD-810F-7D81A5FAFD55")));
			// The leave process is taken off release before its start activity's form is changed,
			// and Release below must succeed to publish it again.
			leave.SetUnaderTest();
			Guid form = Guid.NewGuid();
			Run("INSERT INTO Frm_Forms (Id) VALUES (?)", form);
			ProcessFactory.Instance.GetProcess(leave.Id).StartActivity.Form = FormFactory.Instance.GetForm(form);
			// GROUP_CONCAT over every activity row with the new form must equal the leave process
			// id alone; a second process sharing the step's row would show up as a second id.
			Assert.Equal(leave.Id.ToString(), Scalar("SELECT GROUP_CONCAT(ProcessId) FROM Wf_Activities WHERE FormId = ?", form));
			Assert.True(ProcessFactory.Instance.GetProcess(leave.Id).Release());
			// A service created fresh has no process, so GetProcess gives null and GetProcessID
			// gives the empty Guid as a string.
			Service custom = ServiceFactory.Instance.CreateService("xb14 " + Guid.NewGuid().ToString("N").Substring(0, 8), "");
			Assert.Null(ServiceOperation.GetProcess(custom));
			Assert.Equal(Guid.Empty.ToString(), ServiceOperation.GetProcessID(custom));
		}

		[Fact]
		public void XB10_LeaveAppliedForBySmsStartsTheEmployeesLeaveProcess()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			// Mobile number and type are made unique per org through its Tag, so lookups by mobile
			// or type find this test's rows only.
			string mobile = "139" + o.Tag, type = "事假" + o.Tag.Substring(0, 4);
			// The seven key data names are the same ones LeaveForm binds.
			Process process = SmsLeaveProcess(o, mobile, type, "姓名", "职位", "部门", "请假类型", "请假开始时间", "请假结束时间", "请假时间长度");

			// The SMS text is '#'-separated fields; the second field is the leave type registered
			// by SmsLeaveProcess.
			string reply = ProcessManage.DoVacationBySMS(mobile, "X#" + type + "#2");

			Assert.Equal(Kingdee.ERP.HRMS.Common.HRResource.GetResource("已成功发起请假流程！", "009004025389"), reply);
			// The instance is looked up by definition alone, since only this test's definition has
			// that ProcessID.
			object instance = Scalar("SELECT Id FROM Wf_ProcessInstances WHERE DefinitionId = ?", process.ProcessID);
			Assert.Equal(o.Max.ToString(), Scalar("SELECT FResourceID FROM t_wf_runassignment WHERE FProcessInstID = ?", instance));
			Assert.Equal(type, Scalar("SELECT VacationType FROM Wf_biz_VacationInfo WHERE ID = ?", instance));
			// The reply is also queued in the SMS outbox for the sender's number, word for word.
			Assert.Equal(reply, Scalar("SELECT FContent FROM HRMS_SmsOutbox WHERE FMobile = ?", mobile));
		}

		[Fact]
		public void XB8_TheApprovalMessageNamesTheSenderNotTheSignedInEmployee()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			// Started for a random service with no ownership row; StartProcess is given the
			// definition id directly, so no owner lookup is involved.
			Process process = AddDefinition(Guid.NewGuid(), new[] { "HUMAN", o.Max.ToString() });
			// The session belongs to the Dora user while WebUtils.CurrentUser is Carl's user, so
			// the message can show which of the two it is built from.
			WithSession(Conn(o.DoraUser, "Dora"));
			Kingdee.ERP.HRMS.WebUI.WebUtils.CurrentUser = Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User.GetUser(o.CarlUser);
			string bill = Guid.NewGuid().ToString();

			// The bill id given in is returned, and it also serves as the key of the running
			// object and the process instance.
			Assert.Equal(bill, ProcessManage.StartProcess(Employee.GetEmployee(o.Dora), process.ProcessID, bill, "bill.aspx", "leave"));

			string message = (string)Scalar("SELECT FMessage FROM t_wf_runobject WHERE FKey = ?", bill);
			// The employee passed in, Dora, is named in the message text; the signed-in Carl is
			// not.
			Assert.Contains("Dora " + o.Tag, message);
			Assert.DoesNotContain("Carl", message);
			Assert.Equal(o.Max.ToString(), Scalar("SELECT FResourceID FROM t_wf_runassignment WHERE FProcessInstID = ?", bill));
		}

		[Fact]
		public void XB10_AnSmsLeaveOnAFormWithoutTheNameItemSaysSo()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			string mobile = "138" + o.Tag, type = "病假" + o.Tag.Substring(0, 4);
			// The form lacks the first name item that the SMS path needs, so no process can be
			// started.
			Process process = SmsLeaveProcess(o, mobile, type, "请假类型", "请假开始时间", "请假结束时间", "请假时间长度", "职位", "部门");

			string reply = ProcessManage.DoVacationBySMS(mobile, "X#" + type + "#2");

			// The reply starts its error with the required-field resource text followed by the
			// missing item's name.
			Assert.Contains(Kingdee.ERP.HRMS.Common.HRResource.GetResource("本工作流业务中必须设置的字段“", "009004025364") + "姓名", reply);
			// Nothing is started, yet the error reply still goes to the outbox.
			Assert.Null(Scalar("SELECT Id FROM Wf_ProcessInstances WHERE DefinitionId = ?", process.ProcessID));
			Assert.Equal(reply, Scalar("SELECT FContent FROM HRMS_SmsOutbox WHERE FMobile = ?", mobile));
		}

		[Fact]
		public void XB1_DefinitionIsAddedReadEditedPagedAndDeleted()
		{
			Guid service = Guid.NewGuid();
			ProcessManage manage = new ProcessManage();
			// Both definitions belong to one fresh service, so the filter below sees exactly these
			// two.
			Process first = AddDefinition(service), second = AddDefinition(service);

			Process read = new Process(Conn(), first.ProcessID);
			Assert.Equal(first.Code, read.Code);
			Assert.Equal(first.Name, read.Name);
			Assert.True(Process.IsExistSameCode(first.Code));
			Assert.True(Process.IsExistSameName(first.Name));

			// Taking the other definition's name makes CheckOnly fail; a fresh name lets it pass,
			// and Update then stores it.
			read.Name = second.Name;
			Assert.False(read.CheckOnly(Conn(), read.Code));
			read.Name = first.Name + " renamed";
			Assert.True(read.CheckOnly(Conn(), read.Code));
			Assert.True(manage.Update(Conn(), read));
			Assert.Equal(read.Name, new Process(Conn(), first.ProcessID).Name);

			// Replaces the stored XPDL with a package built again for the same id and code, which
			// GetProcDefXml must return unchanged.
			string xml = Xpdl(first.ProcessID, first.Code, Guid.NewGuid().ToString());
			manage.SetProcDefXml(xml, first.ProcessID);
			Assert.Equal(xml, manage.GetProcDefXml(Conn(), first.ProcessID));

			int total;
			// Filtered to the service, ordered by FCode, with 1 and 5 as the paging arguments; the
			// total counts both rows while the page holds one.
			DataSet page = Process.GetList(Conn(), "FServiceID = '" + service + "'", "FCode", 1, 5, out total);
			Assert.Equal(2, total);
			Assert.Single(page.Tables[0].Rows);
			// The one row on the page must be the code that sorts later ordinally: if first.Code
			// sorts before second.Code the index is 1 and second.Code is expected, otherwise
			// first.Code.
			Assert.Equal(new[] { first.Code, second.Code }[string.CompareOrdinal(first.Code, second.Code) < 0 ? 1 : 0], page.Tables[0].Rows[0]["FCode"]);

			// Delete reports true once; after that the definition is gone and a second delete
			// reports false.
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
			// Owned by a bare position Guid; the owned-process lookup reports it only while it is
			// published and open.
			Own(service, process.ProcessID, position, WorkflowOwnerType.Position);
			Assert.False(manage.GetPublishStatus(Conn(), process.ProcessID));
			Assert.Null(ServiceDB.GetOwnedProcess(service.ToString(), position.ToString(), false));

			manage.ProceDefRelease(Conn(), process.ProcessID);
			Assert.True(manage.GetPublishStatus(Conn(), process.ProcessID));
			Assert.Equal(process.ProcessID, ServiceDB.GetOwnedProcess(service.ToString(), position.ToString(), false).Rows[0]["FProcessID"]);

			// CloseProcess and OpenProcess return an empty string on success; closing hides the
			// definition from the owner lookup and opening shows it again.
			Assert.Equal("", ProcessManage.CloseProcess(Conn(), new Guid(process.ProcessID)));
			Assert.Null(ServiceDB.GetOwnedProcess(service.ToString(), position.ToString(), false));
			Assert.Equal("", ProcessManage.OpenProcess(Conn(), new Guid(process.ProcessID)));
			Assert.NotNull(ServiceDB.GetOwnedProcess(service.ToString(), position.ToString(), false));

			// Release with false takes the definition back to unpublished.
			Assert.True(manage.Release(Conn(), process.ProcessID, false));
			Assert.False(manage.GetPublishStatus(Conn(), process.ProcessID));
		}

		[Fact]
		public void XB2_ADocumentThatIsNoXpdlProcessIsNotPublished()
		{
			ProcessManage manage = new ProcessManage();
			Process process = AddDefinition(Guid.NewGuid());
			// A package with an empty WorkflowProcesses holds no process, so publishing fails and
			// the status stays unpublished.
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
			// Owned by the Clerk position, which Carl holds and Max does not, so only Carl finds
			// it.
			Own(service, process.ProcessID, o.Clerk, WorkflowOwnerType.Position);
			new ProcessManage().ProceDefRelease(Conn(), process.ProcessID);
			Employee carl = Employee.GetEmployee(o.Carl);
			// A session is set because these static lookups use it.
			WithSession(Conn());

			Assert.True(ProcessManage.ExistProcess(service.ToString(), carl));
			Assert.Equal(process.Name, ProcessManage.GetProcess(Conn(), service.ToString(), carl).Name);
			// CheckProcess returns the id of the definition the employee may start.
			Assert.Equal(process.ProcessID, ProcessManage.CheckProcess(service.ToString(), carl));
			Assert.False(ProcessManage.ExistProcess(service.ToString(), Employee.GetEmployee(o.Max)));
		}
		[Fact]
		public void XB6_FirstStepAndWhetherItsPerformerIsTheInitiator()
		{
			// An empty relationType on a RELATION performer makes the initiator do the first step.
			Process self = AddDefinition(Guid.NewGuid(), new[] { "RELATION", "", "" });
			Process position = AddDefinition(Guid.NewGuid(), new[] { "Position", Guid.NewGuid().ToString() });

			// StartActivity is the manpower step "Approve", not the route activity Xpdl names
			// 'start'.
			Assert.Equal("Approve", new Process(Conn(), self.ProcessID).StartActivity.Name);
			Assert.True(ProcessManage.IsFirstActivityPerformerTypeSelf(self.ProcessID));
			Assert.False(ProcessManage.IsFirstActivityPerformerTypeSelf(position.ProcessID));
		}

		/// <summary>A bill table known to the dictionary, with ID as its key, registered as a business object; returns the table id.</summary>
		internal static Guid BillObject(string table)
		{
			// The table's key field is registered with the id kept in PrimaryKeyID, so the
			// dictionary knows ID is its key.
			Guid tableId = Guid.NewGuid(), key = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO HRMS_Tables (ID, Name, sys_table_name, PrimaryKeyID) VALUES (?, ?, ?, ?)", DbUtils.MakeGuidInParam("", tableId),
				DbUtils.MakeNVarCharInParam("", table, 100), DbUtils.MakeNVarCharInParam("", table, 100), DbUtils.MakeGuidInParam("", key));
			DbUtils.RunCommand("INSERT INTO hrms_fields (ID, Name, sys_field_name_, TableID) VALUES (?, 'ID', 'ID', ?)", DbUtils.MakeGuidInParam("", key), DbUtils.MakeGuidInParam("", tableId));
			BusinessObject bill = new BusinessObject();
			bill.ID = Guid.NewGuid().ToString();
			// Code, name and alias are the table name plus eight hex digits of the table id, so
			// each call gets distinct values.
			bill.Code = bill.Name = bill.Alias = table + " " + tableId.ToString("N").Substring(0, 8);
			bill.Table = tableId.ToString();
			bill.ClassName = bill.AssemblyName = bill.BusinessTypeID = "";
			bill.Add(Conn(), null);
			return tableId;
		}

		/// <summary>A published definition done by the Manager position that Carl's Clerk position owns, and Carl's pending application for it.</summary>
		private static Guid StartedApplication(PeopleTests.Org o, Guid service, out Process process, out Guid billTable)
		{
			// Released only after ownership is set, as starting requires both.
			process = AddDefinition(service, new[] { "Position", o.Manager.ToString() });
			Own(service, process.ProcessID, o.Clerk, WorkflowOwnerType.Position);
			new ProcessManage().ProceDefRelease(Conn(), process.ProcessID);
			billTable = BillObject("Wf_biz_VacationInfo");
			Guid instance = Guid.NewGuid();
			// The instance and the bill are written by hand with the same id, State 1 and Carl as
			// both initiator and FProcessEmpID; StartProcess below then attaches the engine's
			// running object to that instance.
			DbUtils.RunCommand("INSERT INTO Wf_ProcessInstances (Id, DefinitionId, State, CreationTime, InitiatorEmId, FProcessEmpID) VALUES (?, ?, 1, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", instance), DbUtils.MakeNVarCharInParam("", process.ProcessID, 36), DbUtils.MakeDateTimeInParam("", DateTime.Now),
				DbUtils.MakeGuidInParam("", o.Carl), DbUtils.MakeGuidInParam("", o.Carl));
			DbUtils.RunCommand("INSERT INTO Wf_biz_VacationInfo (ID, EM_ID) VALUES (?, ?)", DbUtils.MakeGuidInParam("", instance), DbUtils.MakeGuidInParam("", o.Carl));
			// StartProcess must return the instance id that was passed in.
			Assert.Equal(instance.ToString(), ProcessManage.StartProcess(Conn(o.CarlUser, "Carl"), service.ToString(), process.ProcessID, Employee.GetEmployee(o.Carl),
				instance, billTable.ToString(), "MessageCenter/WorkflowForm.aspx", "leave"));
			return instance;
		}

		// Another module's bill: the approval of a training plan, started for the bill and submitted by its
		// one approver, is handed to OnServiceProcessComplete once it ends, which sets the plan approved.
		[Fact]
		public void XB16_ATrainingPlanWhoseApprovalEndsOnASubmitIsSetApproved()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			// Uses the built-in TrainPlan service, done by o.Max as a HUMAN performer.
			Process process = AddDefinition(new Guid(BuildInService.TrainPlan), new[] { "HUMAN", o.Max.ToString() });
			new ProcessManage().ProceDefRelease(Conn(), process.ProcessID);
			Guid plan = Guid.NewGuid();
			// The plan starts at Status 1; the approval's end should move it to 2.
			Run("INSERT INTO TR_TrainPlan (ID, Status) VALUES (?, 1)", plan);
			WithSession(Conn(o.CarlUser, "Carl"));
			ProcessManage.StartProcess(process.ProcessID, plan.ToString(), "TrainPlan");
			// The plan's id serves as the process instance id, so its one assignment is found by
			// it.
			string assignment = (string)Scalar("SELECT FID FROM t_wf_runassignment WHERE FProcessInstID = ?", plan);
			ArrayList activities;
			bool allFollowed;
			string noHandler;

			// as a page's submit does (KDBasePage): the engine's submit, then the join
			Assert.True(AssignmentManager.SubmitAssignment(Conn(o.MaxUser), assignment, null, null, null, out activities, out allFollowed, out noHandler));
			// Run after the engine's submit, mirroring the order the page follows.
			WorkflowWebUtils.OnAssignmentSubmitted(assignment);

			Assert.Equal(2, Scalar("SELECT Status FROM TR_TrainPlan WHERE ID = ?", plan));
		}

		[Fact]
		public void XB9_VoidingAJustStartedApplicationRemovesItsBillAndRunningObject()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Process process;
			Guid billTable;
			Guid instance = StartedApplication(o, Guid.NewGuid(), out process, out billTable);
			// The step is pending with Max before the application is voided.
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM t_wf_runassignment WHERE FProcessInstID = ? AND FResourceID = ?", instance, o.Max));

			// The instance id is passed for the first, second and fourth arguments, with the bill
			// table's id third.
			new ProcessManage().CancelStartProcess(instance.ToString(), instance.ToString(), billTable.ToString(), instance.ToString());

			// The instance row stays but with State 0, while its bill, running object and
			// assignments are all deleted.
			Assert.Equal(0, Scalar("SELECT State FROM Wf_ProcessInstances WHERE Id = ?", instance));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM Wf_biz_VacationInfo WHERE ID = ?", instance));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM t_wf_runobject WHERE FKey = ?", instance));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM t_wf_runassignment WHERE FProcessInstID = ?", instance));
		}

		[Fact]
		public void XB15_AnEmployeesRunningApplicationIsFoundExceptTheOneAskedFrom()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Process process;
			Guid billTable;
			Guid instance = StartedApplication(o, Guid.NewGuid(), out process, out billTable);
			ProcessInstance pending = ProcessInstanceFactory.Instance.GetProcessInstance(instance);

			// Passing the instance as the third argument excludes it from the search, so the same
			// employee then has no other running application.
			Assert.True(pending.IsExistedRunningWF(new Guid(process.ProcessID), o.Carl));
			Assert.False(pending.IsExistedRunningWF(new Guid(process.ProcessID), o.Carl, instance));
			// Max has no running application of his own for this definition.
			Assert.False(pending.IsExistedRunningWF(new Guid(process.ProcessID), o.Max));
		}

		[Fact]
		public void XB12_BusinessObjectWithAnOperationAndAMethodIsRegisteredReadBackAndRemoved()
		{
			string biz = Guid.NewGuid().ToString(), type = Guid.NewGuid().ToString();
			BusinessObject bill = new BusinessObject();
			bill.ID = biz;
			bill.Code = "B" + biz.Substring(0, 8);
			bill.Name = "Bill";
			bill.Alias = "单据";
			bill.Table = Guid.NewGuid().ToString();
			bill.ClassName = "Bills.Bill";
			bill.AssemblyName = "Bills";
			bill.BusinessTypeID = type;
			bill.IsSysData = 1;
			// IsSysData 1 and the business type id are stored so they can be read back and listed
			// by type below.
			bill.Add(Conn(), null);
			Method method = new Method();
			method.ID = Guid.NewGuid().ToString();
			method.Name = "Approve";
			method.Alias = "审批";
			method.Description = "";
			method.ReturnType = 1;
			method.Add(Conn(), null);
			Parameter parameter = new Parameter();
			parameter.ID = Guid.NewGuid().ToString();
			parameter.Name = "BillId";
			parameter.ParentId = method.ID;
			// The parameter belongs to the method through ParentId.
			parameter.Add(Conn(), null);
			Operate operate = new Operate();
			operate.ID = Guid.NewGuid().ToString();
			operate.Name = "Check";
			operate.Alias = "审核";
			operate.Url = "bill.aspx";
			operate.BOMethodId = method.ID;
			operate.BizObjId = biz;
			// The operation ties the business object to the method; GetServiceOperate joins the
			// three into one row.
			operate.Add(Conn(), null);

			BusinessObject read = new BusinessObject(Conn(), biz);
			Assert.Equal(new object[] { bill.Code, "Bill", "单据", bill.Table, "Bills.Bill", "Bills", 1 },
				new object[] { read.Code, read.Name, read.Alias, read.Table, read.ClassName, read.AssemblyName, read.IsSysData });
			// Exactly one business object has this fresh business type.
			Assert.Single(BusinessObject.GetList(Conn(), type).Rows);
			Assert.True(BusinessObject.IsExist(Conn(), bill.Table));
			DataRow row = ServiceDB.GetServiceOperate(new Guid(biz)).Rows[0];
			Assert.Equal(new object[] { "Check", "审核", "bill.aspx", "Approve", "Bill", "单据" },
				new object[] { row["OperateName"], row["OperateAlias"], row["FTargetUrl"], row["MethodName"], row["BusinessName"], row["BusinessAlias"] });
			Assert.Equal(1, Scalar("SELECT FReturnType FROM T_WF_Method WHERE FID = ?", method.ID));

			read.Name = "Bill 2";
			read.Update(Conn(), null);
			operate.Url = "bill2.aspx";
			// Changes to the object, operation and method all show in the joined row read next.
			operate.Update(Conn(), null);
			method.Name = "Approve2";
			method.Update(Conn(), null);
			row = ServiceDB.GetServiceOperate(new Guid(biz)).Rows[0];
			Assert.Equal(new object[] { "bill2.aspx", "Approve2", "Bill 2" }, new object[] { row["FTargetUrl"], row["MethodName"], row["BusinessName"] });

			// Removed in order: parameters, then the operation, the method and finally the
			// business object.
			Parameter.Delete(Conn(), method.ID, null);
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM T_WF_Parameter WHERE FParentID = ?", method.ID));
			Operate.Delete(Conn(), operate.ID, null);
			Method.Delete(Conn(), method.ID, null);
			BusinessObject.Delete(Conn(), biz, null);
			// Reading a deleted business object gives an object whose ID is null, not an
			// exception.
			Assert.Null(new BusinessObject(Conn(), biz).ID);
			Assert.Equal(0, ServiceDB.GetServiceOperate(new Guid(biz)).Rows.Count);
		}

		[Fact]
		public void XB11_ApprovalRecordsOfABillAreWrittenListedAndTheRejectionFound()
		{
			string bill = Guid.NewGuid().ToString(), max = Guid.NewGuid().ToString(), dora = Guid.NewGuid().ToString();
			MultiApprove first = new MultiApprove(Conn());
			first.ID = Guid.NewGuid().ToString();
			first.Name = "leave";
			first.BillId = bill;
			first.Url = "bill.aspx";
			first.ActivityDefId = "a1";
			// The first record approves with opinion 1 and no rejection; the second, cloned so
			// that bill and name stay the same, rejects with opinion 2 at activity a2.
			first.Approve("Max", max, 1, false, "ok", true);
			MultiApprove second = first.Clone();
			second.ID = Guid.NewGuid().ToString();
			second.ActivityDefId = "a2";
			second.Approve("Dora", dora, 2, true, "too long", true);

			MultiApprove read = new MultiApprove(Conn(), second.ID);
			Assert.Equal(new object[] { "Dora", dora, 2, true, "too long", bill, "a2" },
				new object[] { read.Approver, read.ApproverId, read.ApproveOpinion, read.IsRejected, read.Cause, read.BillId, read.ActivityDefId });
			Assert.Equal(2, MultiApprove.GetList(bill).Rows.Count);
			Assert.Equal(2, MultiApprove.GetList(Conn(), bill).Tables[0].Rows.Count);
			// Filtering by activity ids returns only records at those activities; "a9" matches
			// none.
			Assert.Equal(second.ID, MultiApprove.GetList(bill, new[] { "a2", "a9" }).Rows[0]["FID"]);
			int opinion;
			// Given the rejection's id and approver, the record's id is returned and the opinion
			// is set through the out parameter; for the first, non-rejected record the result is
			// null.
			Assert.Equal(second.ID, MultiApprove.GetMultiApproveInfo(Conn(), bill, second.ID, dora, out opinion));
			Assert.Equal(2, opinion);
			Assert.Null(MultiApprove.GetMultiApproveInfo(Conn(), bill, first.ID, max, out opinion));

			// Approving the same record again without rejection clears IsRejected.
			read.Approve("Dora", dora, 1, false, "fine", false);
			Assert.False(new MultiApprove(Conn(), second.ID).IsRejected);
			// An unknown id gives a record whose ID is null.
			Assert.Null(new MultiApprove(Conn(), Guid.NewGuid().ToString()).ID);
		}

		[Fact]
		public void XB5_StartsWaitUntilNoDefinitionIsLeftInTheOldFormat()
		{
			Guid service = Guid.NewGuid();
			Process old = AddDefinition(service);
			// A definition whose XML uses the old Process/Header form makes the whole database
			// count as needing an upgrade.
			new ProcessManage().SetProcDefXml("<Process><Header><Id>" + old.ProcessID + "</Id></Header></Process>", old.ProcessID);
			try
			{
				Assert.True(Process.IsNeedUpgrade(Conn()));
				Exception e = Assert.ThrowsAny<Exception>(() => ProcessManage.CheckUpgrad(DbUtils.ConnectionString));
				Assert.Equal(Kingdee.ERP.HRMS.Common.HRResource.GetResource("工作流未全部升级，请联系管理员！", "009004025374"), e.Message);
			}
			finally
			{
				// Deleted in finally, because any definition left in the old format would make
				// every later CheckUpgrad fail.
				new ProcessManage().Delete(Conn(), old.ProcessID);
			}
			// With the old definition gone, nothing needs upgrading and CheckUpgrad no longer
			// throws.
			Assert.False(Process.IsNeedUpgrade(Conn()));
			ProcessManage.CheckUpgrad(DbUtils.ConnectionString);
		}
		[Fact]
		public void XB3_DefinitionIsDuplicatedUnderANewIdAndCode()
		{
			Process source = AddDefinition(Guid.NewGuid(), new[] { "Position", Guid.NewGuid().ToString() });
			new ProcessManage().ProceDefRelease(Conn(), source.ProcessID);
			string copyId, xml;

			// The copy gets a new id and code, same name and service, and starts unpublished.
			Assert.True(new ProcessManage().CopyProcessDefineById(Conn(), source.ProcessID, out copyId, out xml));

			Process copy = new Process(Conn(), copyId);
			Assert.NotEqual(source.ProcessID, copyId);
			Assert.NotEqual(source.Code, copy.Code);
			Assert.Equal(new object[] { source.Name, source.ServiceId, 0 }, new object[] { copy.Name, copy.ServiceId, copy.PublishStatus });
			// The engine itself can load the copy under package "Global", which is the package id
			// Xpdl writes.
			Assert.Equal(copyId, DefinitionManagerId(copyId));
			Assert.Contains(copy.Code, copy.ProcessXml);
			// The XML handed back is the same as the stored one and holds the new code.
			Assert.Equal(xml, copy.ProcessXml);
		}

		[Fact]
		public void XB3_WholeWorkflowIsCopiedIntoAnotherService()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Service target = ServiceFactory.Instance.CreateService("copy " + Guid.NewGuid().ToString("N").Substring(0, 8), "");
			// The target service has a key data variable of the same name as the source form's
			// item, so the copied form can bind to it.
			DbUtils.RunCommand("INSERT INTO Wf_serviceVariants (Id, ServiceID, Name, DataType) VALUES (?, ?, '姓名', 13)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", target.ID));
			Guid sourceService = Guid.NewGuid();
			Process source = AddDefinition(sourceService, new[] { "Position", o.Manager.ToString() });
			Guid sourceForm = KeyDataForm(source, "姓名");
			new Process(Conn(), source.ProcessID).Form = FormFactory.Instance.GetForm(sourceForm);
			Own(sourceService, source.ProcessID, o.Clerk, WorkflowOwnerType.Position);
			// Adds a process range (owner type 14, the department as range) and an over-receiver
			// (type 13) so that copying them can be checked.
			DbUtils.RunCommand("INSERT INTO HR_WF_ProcessRange (FID, FProcessID, FOwnerID, FOwnerType, FRange) VALUES (?, ?, ?, 14, ?)", DbUtils.MakeGuidInParam("", Guid.NewGuid()),
				DbUtils.MakeNVarCharInParam("", source.ProcessID, 36), DbUtils.MakeGuidInParam("", o.Clerk), DbUtils.MakeGuidInParam("", o.Dept));
			DbUtils.RunCommand("INSERT INTO Wf_ProcessOverReceivers (ID, ProcessId, ReceiverID, ReceiverType) VALUES (?, ?, ?, 13)", DbUtils.MakeGuidInParam("", Guid.NewGuid()),
				DbUtils.MakeNVarCharInParam("", source.ProcessID, 36), DbUtils.MakeGuidInParam("", o.Dora));
			// The flags choose what is copied along with the definition: form, owners, managers
			// and messages.
			Hashtable wfInfo = new Hashtable { { "IsCopyWFForm", true }, { "SourceProcessId", new Guid(source.ProcessID) }, { "SourceServiceId", sourceService.ToString() },
				{ "ServiceId", target.ID }, { "SourceFormId", sourceForm }, { "IsCopyWFDef", true }, { "IsCopyWFOwner", true }, { "IsCopyWFManager", true },
				{ "IsCopyWFMessage", true }, { "CultureName", "zh-CHS" } };

			string copyId = new ProcessManage().CopyWorkflow(wfInfo);

			Process copy = new Process(Conn(), copyId);
			// The copy is unpublished under the target service, and its start activity takes the
			// target service's name.
			Assert.Equal(new object[] { target.ID.ToString(), 0, target.Name }, new object[] { copy.ServiceId, copy.PublishStatus, copy.StartActivity.Name });
			// The form is copied to a new id, and the copy passes CheckForm against its own key
			// data.
			Assert.NotEqual(sourceForm, copy.FormId);
			string message;
			Assert.True(copy.CheckForm(out message), message);
			// "Boss" is the Responsible in the source XPDL, so finding it shows the header was
			// kept.
			Assert.Contains("Boss", copy.ProcessXml);
			Assert.Equal(1, Scalar("SELECT COUNT(*) FROM HRMS_ServiceProcesses WHERE ProcessId = ? AND ServiceID = ? AND OwnerId = ?", copyId, target.ID, o.Clerk));
			Assert.Equal(o.Dept.ToString(), Scalar("SELECT FRange FROM HR_WF_ProcessRange WHERE FProcessID = ? AND FOwnerID = ?", copyId, o.Clerk).ToString());
			Assert.Equal(o.Dora.ToString(), Scalar("SELECT ReceiverID FROM Wf_ProcessOverReceivers WHERE ProcessId = ?", copyId).ToString());
		}

		private static string DefinitionManagerId(string processId)
		{
			// Reads the engine's own loaded definition by package "Global" and process id.
			return Kingdee.Erp.Base.Workflow.Enactment.DefinitionManager.GetProcessDefinition("Global", processId).Id;
		}

		[Fact]
		public void XB4_FormIsBoundToADefinitionAndCheckedForItsKeyData()
		{
			Process process;
			LeaveService(out process);
			// Bound through Process.Form, which stores FormId, and then checked against the
			// definition's key data.
			Guid form = KeyDataForm(process, "姓名", "请假类型");
			Process definition = new Process(Conn(), process.ProcessID);
			string message;

			definition.Form = FormFactory.Instance.GetForm(form);

			Assert.Equal(form, new Process(Conn(), process.ProcessID).FormId);
			Assert.True(definition.CheckForm(out message));
			Assert.Null(message);

			// A second form for the same definition adds a variant that the bound form has no item
			// for, so CheckForm fails and names it.
			KeyDataForm(process, "请假天数");
			Assert.False(definition.CheckForm(out message));
			Assert.Contains("请假天数", message);
		}

		[Fact]
		public void XB4_CheckFormFindsUnsetInputsOptionalKeyDataAndTheInDuePair()
		{
			Process process;
			LeaveService(out process);
			// The trailing '?' makes the second item optional.
			Guid form = KeyDataForm(process, "姓名", "备注?");
			// When the optional key data is named in the quoted list (third argument) the result
			// is null; otherwise its name is returned.
			Assert.Null(ServiceDB.CheckForm(process.ProcessID, form, "'备注'", process.ServiceId));
			Assert.Equal("备注", ServiceDB.CheckForm(process.ProcessID, form, "'x'", process.ServiceId));

			// With ValueSource 0 the first item no longer takes its key data, which CheckForm
			// reports as "itemnotinitial".
			DbUtils.RunCommand("UPDATE Frm_FormItems SET ValueSource = 0 WHERE FormId = ? AND Name = 'item0'", DbUtils.MakeGuidInParam("", form));
			Assert.Equal("itemnotinitial", ServiceDB.CheckForm(process.ProcessID, form, "'备注'", process.ServiceId));

			// For this service the two listed key data go together: both bound passes, while one
			// bound with the other only as a variant yields "notBindBothInDue".
			string inDue = "0FD0D226-6C6C-47DF-83E0-CC138203C18B";
			Process confirm = AddDefinition(new Guid(inDue));
			Guid both = KeyDataForm(confirm, "转正后职级", "职级变动类型");
			Assert.Null(ServiceDB.CheckForm(confirm.ProcessID, both, "'转正后职级','职级变动类型'", inDue));
			Process oneOnly = AddDefinition(new Guid(inDue));
			Guid one = KeyDataForm(oneOnly, "转正后职级");
			DbUtils.RunCommand("INSERT INTO Wf_ProcesseVariants (Id, ProcessId, Name, DataType) VALUES (?, ?, '职级变动类型', 0)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeNVarCharInParam("", oneOnly.ProcessID, 36));
			Assert.Equal("notBindBothInDue", ServiceDB.CheckForm(oneOnly.ProcessID, one, "'转正后职级','职级变动类型'", inDue));
		}

		[Fact]
		public void XB7_TheSearchGoesEmployeePositionPartTimeJobThenTheNearestUnit()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Guid service = Guid.NewGuid();
			Employee carl = Employee.GetEmployee(o.Carl);
			// found gives the first listed definition id, or null when the list is null; owned
			// adds a released definition owned by the given owner and type.
			Func<string> found = () => { DataTable dt = ProcessManage.GetProcessList(service.ToString(), carl); return dt == null ? null : dt.Rows[0]["FProcessID"].ToString(); };
			Func<Guid, WorkflowOwnerType, string> owned = (owner, type) =>
			{
				Process p = AddDefinition(service);
				new ProcessManage().ProceDefRelease(Conn(), p.ProcessID);
				Own(service, p.ProcessID, owner, type);
				return p.ProcessID;
			};
			Assert.Null(found());

			// Each owner added is nearer to Carl than the last, and each time the nearest one
			// wins: company, then department, part-time position, primary position, then Carl
			// himself.
			string company = owned(o.Company, WorkflowOwnerType.OrganizationalUnit);
			Assert.Equal(company, found());
			string dept = owned(o.Dept, WorkflowOwnerType.OrganizationalUnit);
			Assert.Equal(dept, found());
			string partTime = owned(o.Auditor, WorkflowOwnerType.Position);
			Assert.Equal(partTime, found());
			// With true as the third argument the part-time position's definition is passed over
			// and the department's is found.
			Assert.Equal(dept, ProcessManage.GetProcessList(service.ToString(), carl, true).Rows[0]["FProcessID"]);
			string primary = owned(o.Clerk, WorkflowOwnerType.Position);
			Assert.Equal(primary, found());
			string own = owned(o.Carl, WorkflowOwnerType.Employee);
			Assert.Equal(own, found());
		}

		[Fact]
		public void XB7_AProcessWithAnActivityNobodyCanDoIsNotStarted()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Guid service = Guid.NewGuid();
			// The step's position is a fresh Guid that nobody holds.
			Process process = AddDefinition(service, new[] { "Position", Guid.NewGuid().ToString() });
			Own(service, process.ProcessID, o.Carl, WorkflowOwnerType.Employee);
			new ProcessManage().ProceDefRelease(Conn(), process.ProcessID);
			WithSession(Conn());

			// For Carl, who owns it, the error names the activity nobody can do; Max owns nothing
			// for the service and fails too.
			Exception e = Assert.ThrowsAny<Exception>(() => ProcessManage.CheckProcess(service.ToString(), Employee.GetEmployee(o.Carl)));
			Assert.Contains("Approve", e.Message);
			Assert.ThrowsAny<Exception>(() => ProcessManage.CheckProcess(service.ToString(), Employee.GetEmployee(o.Max)));
		}

		[Fact]
		public void XB8_TheFirstStepGoesToTheInitiatorOrHisManagerAsTheXpdlSays()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Guid service = Guid.NewGuid();
			// relationType "" gives the step to the initiator, "1" to the initiator's manager,
			// which for Max is o.Dora.
			Process self = AddDefinition(service, new[] { "RELATION", "", "" }), manager = AddDefinition(service, new[] { "RELATION", "", "1" });
			Process nobody = AddDefinition(service, new[] { "HUMAN", Guid.NewGuid().ToString() });
			Employee max = Employee.GetEmployee(o.Max);
			Guid first = Guid.NewGuid(), second = Guid.NewGuid(), third = Guid.NewGuid();

			ProcessManage.StartProcess(Conn(o.MaxUser, "Max"), service.ToString(), self.ProcessID, max, first, "bill", "", "leave");
			ProcessManage.StartProcess(Conn(o.MaxUser, "Max"), service.ToString(), manager.ProcessID, max, second, "bill", "", "leave");

			Assert.Equal(o.Max.ToString(), Scalar("SELECT FResourceID FROM t_wf_runassignment WHERE FProcessInstID = ?", first));
			Assert.Equal(o.Dora.ToString(), Scalar("SELECT FResourceID FROM t_wf_runassignment WHERE FProcessInstID = ?", second));
			// With nobody able to do the step the start fails and leaves no running object for
			// that key.
			Assert.ThrowsAny<Exception>(() => ProcessManage.StartProcess(Conn(o.MaxUser, "Max"), service.ToString(), nobody.ProcessID, max, third, "bill", "", "leave"));
			Assert.Equal(0, Scalar("SELECT COUNT(*) FROM t_wf_runobject WHERE FKey = ?", third));
			// The same start fails with a connection that carries no user, even though this
			// definition goes to the initiator.
			Assert.ThrowsAny<Exception>(() => ProcessManage.StartProcess(Conn(), service.ToString(), self.ProcessID, max, third, "bill", "", "leave"));
		}
	}
}
