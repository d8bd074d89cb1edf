/*
 * Drives the workflow engine end to end against the test database. Each test defines a new
 * two-step process from the Definition XML, releases it and starts an instance with Apply, then
 * works through transitions, work items, suspension, restart, variables, form data, queries,
 * dropping and messages. MakeOrg puts Ann under Bob through the Clerk and Manager positions, so
 * the supervisor relation on Approve resolves to Bob; Carl holds no position and is used where a
 * user has to be named directly. Most assertions read the instance again through the factories
 * (Active, StoredState) so they check what was stored, not only the objects in memory. RunWebTests
 * needs a signed-in session and so runs in the System.Web collection.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WebUI;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// Running processes of the in-house engine. Each test defines its own process from XML
	/// (as DEF2 does): Apply (start step, the applicant) → Approve (the applicant's supervisor), with a
	/// back transition Approve → Apply, and a text variable Days. Ann holds Clerk, whose higher-up
	/// position Manager Bob holds; Carl holds no position.
	/// </summary>
	public class RunTests
	{
		internal class Org
		{
			public User Ann, Bob, Carl;
			public Guid Manager = Guid.NewGuid(), Clerk = Guid.NewGuid();
		}

		internal static Org MakeOrg()
		{
			Org o = new Org();
			// Manager has no parent and Clerk hangs under it, so a holder of Clerk has the holder
			// of Manager as supervisor.
			DbUtils.RunCommand("INSERT INTO ORG_Position (ID, ParentID, Name, IsPrincipal) VALUES (?, NULL, 'Manager', 1), (?, ?, 'Clerk', 0)",
				DbUtils.MakeGuidInParam("", o.Manager), DbUtils.MakeGuidInParam("", o.Clerk), DbUtils.MakeGuidInParam("", o.Manager));
			o.Ann = AddUser("Ann", o.Clerk);
			o.Bob = AddUser("Bob", o.Manager);
			o.Carl = AddUser("Carl", Guid.Empty);
			return o;
		}

		private static User AddUser(string name, Guid position)
		{
			Guid employee = Guid.NewGuid(), user = Guid.NewGuid();
			AddEmployee(employee, name, name);
			// The user id is added to the account name because the same names are used in every
			// test.
			AddAccount(user, name + user.ToString("N"), name, employee);
			if (position != Guid.Empty)
			{
				// A primary hold, since the relations are worked out from the primary position.
				Hold(position, employee, true);
			}
			return User.GetUser(user);
		}

		// {0} name, {1} the participants of Approve
		private const string Definition = @"<Process><Header><Id/><Name>{0}</Name><Description/>
			<StartActivity>Apply</StartActivity><PublicationStatus>0</PublicationStatus><IsCrossCompany>false</IsCrossCompany><Version>1</Version>
			<Participant><Id/><Name>Applicant</Name><Description/><ParticipantType>5</ParticipantType><ParticipantId>2AEC7433-2597-4394-8DF5-417F739F1013</ParticipantId></Participant>
			<Participant><Id/><Name>Supervisor</Name><Description/><ParticipantType>5</ParticipantType><ParticipantId>25E3E848-464F-4C11-9803-0028C87CD8B7</ParticipantId></Participant>
			<Variant><Id/><Name>Days</Name><Name_EN>Days</Name_EN><DataType>3</DataType><DefaultValue>1</DefaultValue></Variant>
			<Variant><Id/><Name>审批人</Name><Name_EN>Approver</Name_EN><DataType>13</DataType></Variant></Header>
			<Body><Activity><Id/><Name>Apply</Name><StartMode>0</StartMode><FinishMode>0</FinishMode><InstanceMode>1</InstanceMode>
				<Participant><Name>Applicant</Name><Description/></Participant></Activity>
			<Activity><Id/><Name>Approve</Name><StartMode>0</StartMode><FinishMode>0</FinishMode><InstanceMode>1</InstanceMode>
				{1}</Activity>
			<Transition><Id/><Name>Submit</Name><IsBackTransition>false</IsBackTransition><From>Apply</From><To>Approve</To></Transition>
			<Transition><Id/><Name>Return</Name><IsBackTransition>true</IsBackTransition><From>Approve</From><To>Apply</To></Transition>
			</Body></Process>";

		/// <summary>
		/// The description makes Approve's supervisor relation count from whoever performed Apply.
		/// </summary>
		private const string BySupervisor = "<Participant><Name>Supervisor</Name><Description>Apply,activity</Description></Participant>";

		private static Process DefineDraft(string approvers)
		{
			XmlDocument doc = new XmlDocument();
			// A unique name for each definition keeps the processes of different tests apart.
			doc.LoadXml(string.Format(Definition, "Leave " + Guid.NewGuid().ToString("N").Substring(0, 8), approvers));
			return ProcessFactory.Instance.CreateProcess(doc);
		}

		private static Process Released(Process process)
		{
			// Release must succeed; the process is read again so later calls use the stored,
			// released definition.
			Assert.True(process.Release());
			return ProcessFactory.Instance.GetProcess(process.Id);
		}

		/// <summary>The two-step process, defined from its XML description and released.</summary>
		internal static Process DefineProcess()
		{
			return Released(DefineDraft(BySupervisor));
		}

		/// <summary>Ann's application: an instance created, initiated and started, the start step acted on by Ann.</summary>
		internal static ProcessInstance Apply(Process process, User applicant)
		{
			// The execute service refuses a process that is still a draft, as the second RUN1 test
			// shows.
			ProcessInstance pi = new WorkflowExecuteServiceProvider().CreateProcessInstance(process);
			pi.Initiate();
			pi.Start(true);
			// The applicant is recorded as Apply's actor, which the supervisor relation on Approve
			// starts from.
			pi.StartActivityInstance.AddActor(applicant);
			return pi;
		}

		private static ActivityInstance Active(ProcessInstance pi)
		{
			// Null once no step of the instance is active.
			return ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).GetActiveActivityInstance();
		}

		private static ProcessInstanceState StoredState(ProcessInstance pi)
		{
			return ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).State;
		}

		[Fact]
		public void RUN1_InstanceUnderAChosenIdIsInitiatedWithItsVariables()
		{
			Process process = DefineProcess();
			Guid chosen = Guid.NewGuid();

			// CreateProcessInstance on the process itself takes the id to use.
			ProcessInstance pi = process.CreateProcessInstance(chosen);
			pi.Initiate();

			Assert.Equal(chosen, pi.Id);
			Assert.Equal(process.Id, pi.ProcessId);
			Assert.Equal(ProcessInstanceState.Initiated, StoredState(pi));
			VariantInstanceCollection variables = ProcessInstanceFactory.Instance.GetProcessInstance(chosen).VariantInstances;
			// One value for each of the two declared variables; the first has no value yet.
			Assert.Equal(2, variables.Count);
			Assert.Null(variables[0].Value);
			Assert.NotNull(pi.GetProcessVariantInstance(ProcessVariantFactory.Instance.GetProcessVariant(ProcessFormKeyData.GetInstance(process, "Days").ID)));
			// InstanceData keeps a log of the calls made, and Initiate() is in it.
			Assert.Contains("Initiate()", pi.InstanceData);
		}

		[Fact]
		public void RUN1_AProcessUnderRevisionHasNoInstances_OneUnderTestKeepsTheChosenId()
		{
			Process draft = DefineDraft(BySupervisor);
			Guid chosen = Guid.NewGuid();

			// A draft can't be instantiated through the execute service; once marked under test
			// and read again it can, and it keeps the chosen id.
			Assert.Throws<WorkflowException>(() => new WorkflowExecuteServiceProvider().CreateProcessInstance(draft));
			draft.SetUnaderTest();
			Assert.Equal(chosen, ProcessFactory.Instance.GetProcess(draft.Id).CreateProcessInstance(chosen).Id);
		}

		// Started, the approver's to-do, completed step by step.
		[Fact]
		public void RUN2_RUN3_RUN4_RUN6_StartedProcessReachesTheSupervisorsToDoListAndEndsWhenApproved()
		{
			Org o = MakeOrg();
			ProcessInstance pi = Apply(DefineProcess(), o.Ann);
			Assert.Equal(ProcessInstanceState.Running, pi.State);
			Assert.Equal(ProcessInstanceState.Running, StoredState(pi));
			ActivityInstance apply = pi.StartActivityInstance;
			Assert.Equal(ActivityInstanceState.Active, apply.State);
			Assert.Equal(o.Ann.Owner.ID, pi.ApplicantID);

			// The operation code given here is stored with the step; the last assertions read
			// Approve's back.
			apply.SetOperationInfo(4);
			// Completing Apply takes the Submit transition and creates Approve with a work item
			// for the supervisor.
			apply.Complete(true);

			ActivityInstance approve = Active(pi);
			Assert.Equal("Approve", approve.Definition.Name);
			Assert.True(apply.IsTransited);
			WorkItem item = approve.WorkItems[0];
			// The work item goes to Bob because Bob holds Manager, the parent of Ann's Clerk.
			Assert.Equal(o.Bob.ID, item.Participants[0].ID);
			Assert.True(new WorkflowExecuteServiceProvider().GetWorkItems(o.Bob).Contains(item));
			Assert.False(new WorkflowExecuteServiceProvider().GetWorkItems(o.Ann).Contains(item));

			// The work item is completed first, then Bob is added as actor and the step completed;
			// Approve has no onward transition, so the instance completes.
			item.Complete();
			approve.AddActor(o.Bob);
			approve.SetOperationInfo(1);
			approve.Complete(true);

			Assert.Equal(ProcessInstanceState.Completed, StoredState(pi));
			Assert.Null(Active(pi));
			Assert.Equal(1, ActivityInstanceFactory.Instance.GetActivityInstance(approve.Id).OperationType);
			Assert.Equal(WorkItemStatus.Acted, WorkItemFactory.Instance.GetWorkItem(item.Id).Status);
		}

		[Fact]
		public void RUN3_TransitBackReturnsToTheApplicantsStep()
		{
			Org o = MakeOrg();
			ProcessInstance pi = Apply(DefineProcess(), o.Ann);
			pi.StartActivityInstance.Complete(true);
			ActivityInstance approve = Active(pi);

			approve.SetOperationInfo(2);
			// InsuranceTransBack follows the back transition Return and reports success with true.
			Assert.True(approve.InsuranceTransBack(true));

			ActivityInstance again = Active(pi);
			Assert.Equal("Apply", again.Definition.Name);
			// Apply comes back as a new step instance; the first one isn't reused.
			Assert.NotEqual(pi.StartActivityInstance.Id, again.Id);
			Assert.Equal(o.Ann.ID, again.WorkItems[0].Participants[0].ID);
			Assert.Equal(ActivityInstanceState.Completed, approve.State);
			Assert.Equal(ProcessInstanceState.Running, StoredState(pi));
			// A completed step can't be sent back a second time.
			Assert.Throws<WorkflowException>(() => approve.TransBack());
		}

		[Fact]
		public void RUN3_RestartingAStepGivesItANewWorkItem()
		{
			Org o = MakeOrg();
			ProcessInstance pi = Apply(DefineProcess(), o.Ann);
			pi.StartActivityInstance.Complete(true);
			ActivityInstance approve = Active(pi);
			WorkItem old = approve.WorkItems[0];

			approve.Restart();

			// Restart deletes the old work item and makes one new item for the same participant,
			// leaving the step Active.
			Assert.Null(WorkItemFactory.Instance.GetWorkItem(old.Id));
			Assert.Equal(1, approve.WorkItems.Count);
			Assert.Equal(o.Bob.ID, approve.WorkItems[0].Participants[0].ID);
			Assert.Equal(ActivityInstanceState.Active, approve.State);
		}

		[Fact]
		public void RUN4_TheStepGoesToTheEmployeeTheInstancesVariableNames()
		{
			Org o = MakeOrg();
			// This draft's Approve has no participants, so the variable participant added below is
			// its only one.
			Process process = DefineDraft("");
			ProcessVariant approver = ProcessVariantFactory.Instance.GetProcessVariant(ProcessFormKeyData.GetInstance(process, "审批人").ID);
			Participant chosen = ParticipantFactory.Instance.CreateParticipant(process, approver.Id, (int)ParticipantType.ProcessVariant, "Chosen", null);
			process.GetActivity("Approve").AddParticipant(chosen.Id);
			ProcessInstance pi = Apply(Released(process), o.Ann);

			// The value is set before Apply completes; the new Approve step then goes to Carl, who
			// holds no position and can only be reached through the variable.
			pi.GetProcessVariantInstance(approver).SetValue(o.Carl.Owner);
			pi.StartActivityInstance.Complete(true);

			Assert.Equal(o.Carl.ID, Active(pi).WorkItems[0].Participants[0].ID);
		}

		[Fact]
		public void RUN5_SuspendAndResumeChangeTheStateBothWays_TerminateEndsIt()
		{
			Org o = MakeOrg();
			ProcessInstance pi = Apply(DefineProcess(), o.Ann);
			ActivityInstance apply = pi.StartActivityInstance;

			Assert.True(pi.Suspend());
			Assert.Equal(ProcessInstanceState.Suspended, StoredState(pi));
			Assert.Equal(ActivityInstanceState.Suspended, apply.State);
			// A step can't be activated while its instance is suspended.
			Assert.Throws<WorkflowException>(() => apply.Active());

			Assert.True(pi.Resume());
			Assert.Equal(ProcessInstanceState.Running, StoredState(pi));
			// Resume leaves the step Inactive rather than Active.
			Assert.Equal(ActivityInstanceState.Inactive, apply.State);

			// The SuspendEvent handler returning false makes Suspend refuse, and the stored state
			// stays Running.
			pi.ResumeEvent += delegate { return false; };
			pi.SuspendEvent += delegate { return false; };
			Assert.False(pi.Suspend());
			Assert.Equal(ProcessInstanceState.Running, StoredState(pi));

			// Terminate completes the open step, and a terminated instance can't be suspended.
			pi.Terminate();
			Assert.Equal(ProcessInstanceState.Terminated, StoredState(pi));
			Assert.Equal(ActivityInstanceState.Completed, apply.State);
			Assert.Throws<WorkflowException>(() => pi.Suspend());
		}

		[Fact]
		public void RUN5_RestartBeginsAgainWithTheSameApplicant()
		{
			Org o = MakeOrg();
			ProcessInstance pi = Apply(DefineProcess(), o.Ann);
			pi.StartActivityInstance.Complete(true);
			ActivityInstance approve = Active(pi);

			pi.Restart();

			// Restart completes the active step and starts Apply anew, with Ann as its actor
			// again.
			Assert.Equal(ActivityInstanceState.Completed, approve.State);
			ActivityInstance apply = Active(pi);
			Assert.Equal("Apply", apply.Definition.Name);
			Assert.Equal(o.Ann.ID, apply.Actors[0].ID);
		}

		[Fact]
		public void RUN6_WorkItemsAreReadActedAssignedAndReassigned()
		{
			Org o = MakeOrg();
			ProcessInstance pi = Apply(DefineProcess(), o.Ann);
			pi.StartActivityInstance.Complete(true);
			WorkItem item = Active(pi).WorkItems[0];

			// An unread item is in the unread list only until SetRead; it stays in the to-do list.
			Assert.True(WorkItemFactory.Instance.GetUserUnReadWorkItemList(o.Bob).Contains(item));
			item.SetRead();
			Assert.False(WorkItemFactory.Instance.GetUserUnReadWorkItemList(o.Bob).Contains(item));
			Assert.True(WorkItemFactory.Instance.GetUserWorkItemList(o.Bob).Contains(item));

			// Reassigning from Bob to Carl moves the item between their to-do lists.
			item.Reassign(o.Bob, o.Carl);
			Assert.False(WorkItemFactory.Instance.GetUserWorkItemList(o.Bob).Contains(item));
			Assert.True(WorkItemFactory.Instance.GetUserWorkItemList(o.Carl).Contains(item));

			UserCollection both = new UserCollection();
			both.Add(o.Bob);
			both.Add(o.Bob);
			both.Add(o.Ann);
			// Bob is in the collection twice yet the item ends with two participants, and Carl,
			// not among them, loses it.
			item.Reassign(both);
			Assert.Equal(2, item.Participants.Count);
			Assert.False(WorkItemFactory.Instance.GetUserAllWorkItemList(o.Carl).Contains(item));

			// Completing the item moves it from Bob's to-do list to his acted list.
			item.Complete();
			Assert.False(WorkItemFactory.Instance.GetUserWorkItemList(o.Bob).Contains(item));
			Assert.True(WorkItemFactory.Instance.GetUserActedWorkItemList(o.Bob).Contains(item));
		}

		[Fact]
		public void RUN7_OperationLogFormDataAndVariableValuesAreKeptApart()
		{
			Org o = MakeOrg();
			Process process = DefineProcess();
			ProcessInstance pi = Apply(process, o.Ann);
			ActivityInstance apply = pi.StartActivityInstance;
			ProcessFormKeyData days = ProcessFormKeyData.GetInstance(process, "Days");

			apply.FormData = "<step>2</step>";
			// The FORMDATA type Variant makes the instance's ProcessData a ProcessVariantData, as
			// asserted below.
			pi.FormDataString = "<FORMDATA><Type>Variant</Type></FORMDATA>";
			IProcessData data = ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).ProcessData;
			// The data is changed on a copy read from the factory and assigned back to the
			// instance.
			data.SetValue(days, "3");
			pi.ProcessData = data;
			ProcessVariant daysVariable = ProcessVariantFactory.Instance.GetProcessVariant(days.ID);
			// The variable gets a different value from the form datum, 5 against 3, to show the
			// two are stored apart.
			pi.GetProcessVariantInstance(daysVariable).SetValue("5");

			ActivityInstance stored = ActivityInstanceFactory.Instance.GetActivityInstance(apply.Id);
			Assert.Equal("<step>2</step>", stored.FormData);
			Assert.Contains("Active()", stored.InstanceData);
			ProcessInstance read = ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id);
			Assert.IsType<ProcessVariantData>(read.ProcessData);
			Assert.Equal("3", read.ProcessData.GetString(days));
			Assert.Equal("5", read.GetProcessVariantInstance(daysVariable).Value);
			Assert.Contains("Start()", read.InstanceData);
		}

		[Fact]
		public void RUN8_FormKeyDataOfAServiceProcessAndTheStepThatMayEditIt()
		{
			Process process = DefineProcess();
			Guid service = Guid.NewGuid(), daysOfService = Guid.NewGuid(), item = Guid.NewGuid();
			// HandlerID 0 with IsUseWorkflow 1; the service's own variable Days is what the form
			// key datum is found by.
			DbUtils.RunCommand("INSERT INTO HRMS_Services (Id, Name, HandlerID, IsUseWorkflow) VALUES (?, 'Leave', 0, 1)", DbUtils.MakeGuidInParam("", service));
			DbUtils.RunCommand("INSERT INTO Wf_serviceVariants (Id, ServiceID, Name, DataType) VALUES (?, ?, 'Days', 3)",
				DbUtils.MakeGuidInParam("", daysOfService), DbUtils.MakeGuidInParam("", service));
			// Making the process owned by the service is what ties the service variable to this
			// process.
			ProcessOwnerFactory.Instance.CreateProcessOwner(service, process.Id, Guid.NewGuid(), 13);
			Activity approve = process.GetActivity("Approve");

			ProcessFormKeyData days = ProcessFormKeyData.GetInstance(daysOfService, process.Id);
			// A form item on the datum that Approve may edit makes List(approve) return Days
			// alone, and the start step none.
			DbUtils.RunCommand("INSERT INTO Frm_FormItems (Id, FormId, FormItemType, KeyDataID) VALUES (?, ?, 0, ?)",
				DbUtils.MakeGuidInParam("", item), DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", days.ID));
			DbUtils.RunCommand("INSERT INTO Frm_FormItemActivities (FormItemId, ActivityId, AllowEdit) VALUES (?, ?, 1)",
				DbUtils.MakeGuidInParam("", item), DbUtils.MakeGuidInParam("", approve.Id));

			Assert.Equal("Days", days.Name);
			Assert.Equal(DataType.String, days.DataType);
			Assert.Equal(daysOfService, days.ProcessServiceVariant.Id);
			// Two key data, one for each process variable.
			Assert.Equal(2, ProcessFormKeyData.List(process).Count);
			Assert.Equal(new object[] { days }, ProcessFormKeyData.List(approve).ToArray());
			Assert.Empty(ProcessFormKeyData.List(process.StartActivity));
			Assert.False(days.IsUseAsActivityParticipant(process));
		}

		private static void AddField(Guid table, Guid id, string name, string nameEn, string column, string type)
		{
			// Name_CHT gets the same text as Name; the English name is the one matched here.
			DbUtils.RunCommand("INSERT INTO hrms_fields (ID, Name, Name_CHT, Name_EN, sys_field_name_, DataType, TableID) VALUES (?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeNVarCharInParam("", name, 100), DbUtils.MakeNVarCharInParam("", name, 100),
				DbUtils.MakeNVarCharInParam("", nameEn, 100), DbUtils.MakeNVarCharInParam("", column, 100), DbUtils.MakeNVarCharInParam("", type, 50),
				DbUtils.MakeGuidInParam("", table));
		}

		// The dictionary table has a column for each form key datum, and for an employee also its ID;
		// the fields are found by their names in the current language (English here).
		[Fact]
		public void RUN8_FormDataIsMappedOntoTheDictionaryTable()
		{
			Org o = MakeOrg();
			Process process = DefineProcess();
			Guid table = Guid.NewGuid(), key = Guid.NewGuid(), row = Guid.NewGuid();
			// PrimaryKeyID names the ID field, which receives the row id given to PutData.
			DbUtils.RunCommand("INSERT INTO HRMS_Tables (ID, Name, sys_table_name, PrimaryKeyID) VALUES (?, 'Leave', 'Leave_Bills', ?)",
				DbUtils.MakeGuidInParam("", table), DbUtils.MakeGuidInParam("", key));
			AddField(table, key, "ID", "ID", "ID", "uniqueidentifier");
			AddField(table, Guid.NewGuid(), "Days", "Days", "FDays", "nvarchar");
			AddField(table, Guid.NewGuid(), "审批人", "Approver", "FApprover", "nvarchar");
			AddField(table, Guid.NewGuid(), "审批人ID", "ApproverID", "FApproverID", "uniqueidentifier");
			ProcessInstance pi = Apply(process, o.Ann);
			pi.FormDataString = "<FORMDATA><Type>Variant</Type></FORMDATA>";
			IProcessData data = ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).ProcessData;
			ProcessFormKeyData approver = ProcessFormKeyData.GetInstance(process, "审批人");
			data.SetValue(ProcessFormKeyData.GetInstance(process, "Days"), "3");
			data.SetValue(approver, "Bob");
			// SetValueID stores Bob's employee id next to the text, for the column of the field
			// with the ID suffix.
			data.SetValueID(approver, o.Bob.Owner.ID.ToString());

			DataTable rows = new ProcessDictionaryMapping(process, new Kingdee.ERP.HRMS.BusinessFacade.BaseSystem.Table(table)).PutData(data, row);

			Assert.Equal("Leave_Bills", rows.TableName);
			Assert.Equal(row, rows.Rows[0]["ID"]);
			Assert.Equal("3", rows.Rows[0]["FDays"]);
			Assert.Equal("Bob", rows.Rows[0]["FApprover"]);
			Assert.Equal(o.Bob.Owner.ID, rows.Rows[0]["FApproverID"]);
		}

		[Fact]
		public void RUN9_InstancesAreFoundByProcessStateIdsAndActors()
		{
			Org o = MakeOrg();
			Process process = DefineProcess();
			ProcessInstance first = Apply(process, o.Ann);
			first.FormDataString = "<FORMDATA><Type>Variant</Type></FORMDATA>";
			first.StartActivityInstance.Complete(true);
			Active(first).AddActor(o.Bob);
			ProcessInstance second = Apply(process, o.Ann);
			// The second instance is terminated right after starting, so only the first is still
			// running.
			second.Terminate();

			Assert.Equal(2, ProcessInstanceFactory.Instance.GetProcessInstanceCount(process.Id));
			// The second instance comes first in the process's list.
			Assert.Equal(second.Id, ProcessInstanceFactory.Instance.GetProcessInstanceList(process)[0].Id);
			ProcessInstanceCollection running = ProcessInstanceFactory.Instance.GetProcessInstanceList(process, ProcessInstanceState.Running);
			Assert.Equal(1, running.Count);
			Assert.Equal(first.Id, running[0].Id);
			// A comma-separated id list, here with a leading comma.
			Assert.Equal(2, ProcessInstanceFactory.Instance.GetProcessInstanceList("," + first.Id + "," + second.Id).Count);
			Assert.Equal(2, ProcessInstanceFactory.Instance.GetProcessInstanceList(new Process[] { process }).Count);
			ProcessInstanceCollection bobs = ProcessInstanceFactory.Instance.GetProcessInstanceListAsActor(o.Bob.Owner);
			Assert.Equal(1, bobs.Count);
			Assert.Equal(first.Id, bobs[0].Id);
			// applied for by Ann and acted on by Bob
			ProcessInstanceCollection annsToBob = ProcessInstanceFactory.Instance.GetProcessInstanceList(process, o.Ann, o.Bob);
			Assert.Equal(1, annsToBob.Count);
			Assert.Equal(first.Id, annsToBob[0].Id);
			Assert.Equal(first.FormDataString, annsToBob[0].FormDataString);
			// Bob applied for none of them, so none are found.
			Assert.Equal(0, ProcessInstanceFactory.Instance.GetProcessInstanceList(process, o.Bob, o.Bob).Count);
			// my instances: those of built-in processes that I applied for or have a work item of
			ProcessCategoryFactory.Instance.AddProcessToCategory(new Guid("5AECB506-68A9-4D32-B9ED-6E3710C35CBB"), process.Id);
			Assert.Equal(2, ProcessInstanceFactory.Instance.GetProcessInstanceList(o.Ann.Owner).Count);
			Assert.Equal(first.Id, ProcessInstanceFactory.Instance.GetProcessInstanceList(o.Bob.Owner)[0].Id);
			// Guid.Empty as the process id, with the state and a date range from today to
			// tomorrow, leaves only the terminated second instance.
			ProcessInstanceCollection terminated = ProcessInstanceFactory.Instance.GetProcessInstanceList(o.Ann.Owner, Guid.Empty,
				(int)ProcessInstanceState.Terminated, DateTime.Today, DateTime.Today.AddDays(1));
			Assert.Equal(1, terminated.Count);
			Assert.Equal(second.Id, terminated[0].Id);
			Assert.Contains("<Name>Approve</Name>", first.ToXml().OuterXml);
		}

		[Fact]
		public void RUN10_DroppingInstancesRemovesEverythingTheyHold()
		{
			Org o = MakeOrg();
			Process process = DefineProcess();
			// Three instances of the same process: the first is dropped alone, the second by an id
			// list and the third with the rest of the process.
			ProcessInstance pi = Apply(process, o.Ann), other = Apply(process, o.Ann), third = Apply(process, o.Ann);
			ActivityInstance apply = pi.StartActivityInstance;
			apply.Complete(true);
			WorkItem item = Active(pi).WorkItems[0];

			// Drop removes the instance's steps, their actors, transitions, variable values, work
			// items and their participants, and leaves the other instances alone.
			pi.Drop();

			Assert.False(ProcessInstanceFactory.Instance.Exists(pi.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_ActivityInstances WHERE ProcessInstId = ?", pi.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_ActivityInstanceActors WHERE ActivityInstId = ?", apply.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_TransitionInstances WHERE ProcessInstId = ?", pi.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_ProcesseVariantInstances WHERE ProcessInstId = ?", pi.Id));
			Assert.Null(WorkItemFactory.Instance.GetWorkItem(item.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_WorkItemParticipants WHERE WorkItemId = ?", item.Id));
			Assert.True(ProcessInstanceFactory.Instance.Exists(other.Id));

			// The id list here has a trailing comma.
			ProcessInstanceFactory.Instance.DropProcessInstance(other.Id + ",");
			Assert.False(ProcessInstanceFactory.Instance.Exists(other.Id));
			// RemoveProcessInstance removes what is left of the process's instances, here the
			// third.
			ProcessInstanceFactory.Instance.RemoveProcessInstance(process);
			Assert.Equal(0, ProcessInstanceFactory.Instance.GetProcessInstanceCount(process.Id));
		}

		private static DataTable Messages(User receiver)
		{
			DataTable table;
			// The join gives the sender's account, so the test can see which messages come from
			// the Workflow account.
			DbUtils.RunSelectCommand("SELECT m.*, u.Account AS SenderAccount FROM HRMS_Messages m LEFT JOIN HRMS_Users u ON u.ID = m.FSenderID WHERE m.FReceiverID = ? ORDER BY m.FKind",
				out table, DbUtils.MakeGuidInParam("", receiver.ID));
			return table;
		}

		[Fact]
		public void RUN11_WorkflowMessagesAndApprovalTasksReachTheirReceivers()
		{
			User ann = AddUser("Ann", Guid.Empty), bob = AddUser("Bob", Guid.Empty);
			UserCollection both = new UserCollection();
			both.Add(ann);
			both.Add(bob);
			Guid source = Guid.NewGuid(), serviceData = Guid.NewGuid(), activityInstance = Guid.NewGuid();
			// MachineName supplies the host of the login link in task mails.
			HRMSRuntime.DbSetting.MachineName = "http://hr.example";

			WorkflowUtils.SendTask(both, "Leave", "Ann asks for leave");
			WorkflowUtils.SendApproveTask(both, ann.ID, "Leave.aspx", "Approve leave", source, serviceData, activityInstance);

			DataTable bobs = Messages(bob);
			Assert.Equal(2, bobs.Rows.Count);
			// Ordered by FKind, so 'message' comes before 'task'.
			Assert.Equal("message", bobs.Rows[0]["FKind"]);
			// SendTask's messages come from the Workflow account; SendApproveTask's come from the
			// sender passed in.
			Assert.Equal("Workflow", bobs.Rows[0]["SenderAccount"]);
			Assert.Equal("Ann asks for leave", bobs.Rows[0]["FContent"]);
			Assert.Equal("task", bobs.Rows[1]["FKind"]);
			Assert.Equal(ann.ID, bobs.Rows[1]["FSenderID"]);
			Assert.Equal("Approve leave", bobs.Rows[1]["FTitle"]);
			Assert.Equal(source, bobs.Rows[1]["FSourceID"]);
			// The link carries the service data, step instance and source ids, with the page given
			// as url.
			Assert.Equal("../Workflow/Approve.aspx?serviceDataId=" + serviceData + "&activityInstanceId=" + activityInstance + "&dataId=" + source + "&url=Leave.aspx",
				bobs.Rows[1]["FUrl"]);
			Assert.Contains("http://hr.example/Login.aspx", (string)bobs.Rows[1]["FContent"]);
			// Ann is among the receivers too and gets the same two messages.
			Assert.Equal(2, Messages(ann).Rows.Count);
		}
	}

	/// <summary>Form-based instances, in a web request whose session a user signed in to.</summary>
	[Collection("System.Web")]
	public class RunWebTests
	{
		[Fact]
		public void RUN7_AFormBasedInstanceKeepsItsFormsValuesThroughTheSessionsConnection()
		{
			RunTests.Org o = RunTests.MakeOrg();
			Process process = RunTests.DefineProcess();
			ProcessFormKeyData days = ProcessFormKeyData.GetInstance(process, "Days");
			Guid form = Guid.NewGuid();
			// The form item links the form field 'days' to the Days key datum.
			DbUtils.RunCommand("INSERT INTO Frm_Forms (Id) VALUES (?)", DbUtils.MakeGuidInParam("", form));
			DbUtils.RunCommand("INSERT INTO Frm_FormItems (Id, FormId, FormItemType, Name, TagName, KeyDataID) VALUES (?, ?, ?, 'days', 'input', ?)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", form),
				DbUtils.MakeInt32InParam("", (int)Kingdee.ERP.HRMS.Form.FormItemType.InputText), DbUtils.MakeGuidInParam("", days.ID));
			// the XPDL engine's definition of the same process names its form
			DbUtils.RunCommand(@"INSERT INTO t_Wf_defProcess (FProcessID, FormId, FCode, FName, FCreateDate, FPublishStatus, FValidFrom, FValidTo)
				VALUES (?, ?, 'Leave', 'Leave', NOW(), 1, NOW(), NOW())", DbUtils.MakeNVarCharInParam("", process.Id.ToString(), 255), DbUtils.MakeGuidInParam("", form));
			ProcessInstance pi = RunTests.Apply(process, o.Ann);
			// The FORMDATA type FormItem gives the instance form-based data.
			pi.FormDataString = "<FORMDATA><Type>FormItem</Type></FORMDATA>";

			try
			{
				NewRequest();
				// The form-based data is read and written with the session's user signed in.
				WebUtils.CurrentUser = o.Ann;

				IProcessData data = ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).ProcessData;
				data.SetValue(days, "3");
				pi.ProcessData = data;

				ProcessInstance read = ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id);
				Assert.True(read.IsUseForm);
				Assert.Equal("3", read.ProcessData.GetString(days));
			}
			finally
			{
				// HttpContext.Current is static, so it is cleared whatever happened above.
				HttpContext.Current = null;
			}
		}
	}
}
