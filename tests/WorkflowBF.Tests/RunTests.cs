using System;
using System.Data;
using System.Xml;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Xunit;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// Running processes of the in-house engine (issue 7). Each test defines its own process from XML
	/// (as DEF2 does): Apply (start step, the applicant) → Approve (the applicant's supervisor), with a
	/// back transition Approve → Apply, and a text variable Days. Ann holds Clerk, whose higher-up
	/// position Manager Bob holds; Carl holds no position.
	/// </summary>
	public class RunTests
	{
		private class Org
		{
			public User Ann, Bob, Carl;
			public Guid Manager = Guid.NewGuid(), Clerk = Guid.NewGuid();
		}

		private static Org MakeOrg()
		{
			Org o = new Org();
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
			DbUtils.RunCommand("INSERT INTO HM_Employees (EM_ID, Code, Name) VALUES (?, ?, ?)", DbUtils.MakeGuidInParam("", employee),
				DbUtils.MakeNVarCharInParam("", name, 50), DbUtils.MakeNVarCharInParam("", name, 100));
			DbUtils.RunCommand("INSERT INTO HRMS_Users (ID, Account, Name, FEmpID) VALUES (?, ?, ?, ?)", DbUtils.MakeGuidInParam("", user),
				DbUtils.MakeNVarCharInParam("", name + user.ToString("N"), 50), DbUtils.MakeNVarCharInParam("", name, 100), DbUtils.MakeGuidInParam("", employee));
			if (position != Guid.Empty)
			{
				DbUtils.RunCommand("INSERT INTO ORG_Position_Employee (PositionID, EmID, IsPrimary) VALUES (?, ?, 1)",
					DbUtils.MakeGuidInParam("", position), DbUtils.MakeGuidInParam("", employee));
			}
			return User.GetUser(user);
		}

		// {0} name, {1} who acts on Approve (a participant's name), {2} the id of the variable Approver
		private const string Definition = @"<Process><Header><Id/><Name>{0}</Name><Description/>
			<StartActivity>Apply</StartActivity><PublicationStatus>0</PublicationStatus><IsCrossCompany>false</IsCrossCompany><Version>1</Version>
			<Participant><Id/><Name>Applicant</Name><Description/><ParticipantType>5</ParticipantType><ParticipantId>2AEC7433-2597-4394-8DF5-417F739F1013</ParticipantId></Participant>
			<Participant><Id/><Name>Supervisor</Name><Description/><ParticipantType>5</ParticipantType><ParticipantId>25E3E848-464F-4C11-9803-0028C87CD8B7</ParticipantId></Participant>
			<Participant><Id/><Name>Chosen</Name><Description/><ParticipantType>7</ParticipantType><ParticipantId>{2}</ParticipantId></Participant>
			<Variant><Id/><Name>Days</Name><DataType>3</DataType><DefaultValue>1</DefaultValue></Variant>
			<Variant><Id>{2}</Id><Name>Approver</Name><DataType>11</DataType></Variant></Header>
			<Body><Activity><Id/><Name>Apply</Name><StartMode>0</StartMode><FinishMode>0</FinishMode><InstanceMode>1</InstanceMode>
				<Participant><Name>Applicant</Name><Description/></Participant></Activity>
			<Activity><Id/><Name>Approve</Name><StartMode>0</StartMode><FinishMode>0</FinishMode><InstanceMode>1</InstanceMode>
				<Participant><Name>{1}</Name><Description>Apply,activity</Description></Participant></Activity>
			<Transition><Id/><Name>Submit</Name><IsBackTransition>false</IsBackTransition><From>Apply</From><To>Approve</To></Transition>
			<Transition><Id/><Name>Return</Name><IsBackTransition>true</IsBackTransition><From>Approve</From><To>Apply</To></Transition>
			</Body></Process>";

		private static Process DefineDraft(string approver)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(string.Format(Definition, "Leave " + Guid.NewGuid().ToString("N").Substring(0, 8), approver, Guid.NewGuid()));
			return ProcessFactory.Instance.CreateProcess(doc);
		}

		/// <summary>The two-step process, defined from its XML description and released.</summary>
		private static Process DefineProcess(string approver = "Supervisor")
		{
			Process process = DefineDraft(approver);
			Assert.True(process.Release());
			return ProcessFactory.Instance.GetProcess(process.Id);
		}

		/// <summary>Ann's application: an instance created, initiated and started, the start step acted on by Ann.</summary>
		private static ProcessInstance Apply(Process process, User applicant)
		{
			ProcessInstance pi = new WorkflowExecuteServiceProvider().CreateProcessInstance(process);
			pi.Initiate();
			pi.Start(true);
			pi.StartActivityInstance.AddActor(applicant);
			return pi;
		}

		private static ActivityInstance Active(ProcessInstance pi)
		{
			return ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).GetActiveActivityInstance();
		}

		private static ProcessInstanceState StoredState(ProcessInstance pi)
		{
			return ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).State;
		}

		private static bool Holds(WorkItemCollection items, WorkItem item)
		{
			foreach (WorkItem each in items)
			{
				if (each.Id == item.Id)
					return true;
			}
			return false;
		}

		private static int Count(string sql, Guid id)
		{
			return (int)DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", id));
		}

		[Fact]
		public void RUN1_InstanceUnderAChosenIdIsInitiatedWithItsVariables()
		{
			Process process = DefineProcess();
			Guid chosen = Guid.NewGuid();

			ProcessInstance pi = process.CreateProcessInstance(chosen);
			pi.Initiate();

			Assert.Equal(chosen, pi.Id);
			Assert.Equal(process.Id, pi.ProcessId);
			Assert.Equal(ProcessInstanceState.Initiated, StoredState(pi));
			VariantInstanceCollection variables = ProcessInstanceFactory.Instance.GetProcessInstance(chosen).VariantInstances;
			Assert.Equal(2, variables.Count);
			Assert.Null(variables[0].Value);
			Assert.NotNull(pi.GetProcessVariantInstance(ProcessVariantFactory.Instance.GetProcessVariant(ProcessFormKeyData.GetInstance(process, "Days").ID)));
			Assert.Contains("Initiate()", pi.InstanceData);
		}

		[Fact]
		public void RUN1_AProcessUnderRevisionHasNoInstances()
		{
			Process draft = DefineDraft("Supervisor");

			Assert.Throws<WorkflowException>(() => new WorkflowExecuteServiceProvider().CreateProcessInstance(draft));
		}

		// The done-when of issue 7: started, the approver's to-do, completed step by step.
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

			apply.SetOperationInfo(4);
			apply.Complete(true);

			ActivityInstance approve = Active(pi);
			Assert.Equal("Approve", approve.Definition.Name);
			Assert.True(apply.IsTransited);
			WorkItem item = approve.WorkItems[0];
			Assert.Equal(o.Bob.ID, item.Participants[0].ID);
			Assert.True(Holds(new WorkflowExecuteServiceProvider().GetWorkItems(o.Bob), item));
			Assert.False(Holds(new WorkflowExecuteServiceProvider().GetWorkItems(o.Ann), item));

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
			Assert.True(approve.InsuranceTransBack(true));

			ActivityInstance again = Active(pi);
			Assert.Equal("Apply", again.Definition.Name);
			Assert.NotEqual(pi.StartActivityInstance.Id, again.Id);
			Assert.Equal(o.Ann.ID, again.WorkItems[0].Participants[0].ID);
			Assert.Equal(ActivityInstanceState.Completed, approve.State);
			Assert.Equal(ProcessInstanceState.Running, StoredState(pi));
			Assert.Throws<WorkflowException>(() => approve.TransBack());
		}

		[Fact]
		public void RUN4_TheStepGoesToTheUserTheInstancesVariableNames()
		{
			Org o = MakeOrg();
			Process process = DefineProcess("Chosen");
			ProcessInstance pi = Apply(process, o.Ann);
			ProcessVariant approver = ProcessVariantFactory.Instance.GetProcessVariant(ProcessFormKeyData.GetInstance(process, "Approver").ID);

			pi.GetProcessVariantInstance(approver).SetValue(o.Carl);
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
			Assert.Throws<WorkflowException>(() => apply.Active());

			Assert.True(pi.Resume());
			Assert.Equal(ProcessInstanceState.Running, StoredState(pi));
			Assert.Equal(ActivityInstanceState.Inactive, apply.State);

			pi.ResumeEvent += delegate { return false; };
			pi.SuspendEvent += delegate { return false; };
			Assert.False(pi.Suspend());
			Assert.Equal(ProcessInstanceState.Running, StoredState(pi));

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

			Assert.True(Holds(WorkItemFactory.Instance.GetUserUnReadWorkItemList(o.Bob), item));
			item.SetRead();
			Assert.False(Holds(WorkItemFactory.Instance.GetUserUnReadWorkItemList(o.Bob), item));
			Assert.True(Holds(WorkItemFactory.Instance.GetUserWorkItemList(o.Bob), item));

			item.Reassign(o.Bob, o.Carl);
			Assert.False(Holds(WorkItemFactory.Instance.GetUserWorkItemList(o.Bob), item));
			Assert.True(Holds(WorkItemFactory.Instance.GetUserWorkItemList(o.Carl), item));

			UserCollection both = new UserCollection();
			both.Add(o.Bob);
			both.Add(o.Bob);
			both.Add(o.Ann);
			item.Reassign(both);
			Assert.Equal(2, item.Participants.Count);
			Assert.False(Holds(WorkItemFactory.Instance.GetUserAllWorkItemList(o.Carl), item));

			item.Complete();
			Assert.False(Holds(WorkItemFactory.Instance.GetUserWorkItemList(o.Bob), item));
			Assert.True(Holds(WorkItemFactory.Instance.GetUserActedWorkItemList(o.Bob), item));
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
			pi.FormDataString = "<FORMDATA><Type>Variant</Type></FORMDATA>";
			IProcessData data = ProcessInstanceFactory.Instance.GetProcessInstance(pi.Id).ProcessData;
			data.SetValue(days, "3");
			pi.ProcessData = data;
			ProcessVariant daysVariable = ProcessVariantFactory.Instance.GetProcessVariant(days.ID);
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
		public void RUN9_InstancesAreFoundByProcessStateIdsAndActors()
		{
			Org o = MakeOrg();
			Process process = DefineProcess();
			ProcessInstance first = Apply(process, o.Ann);
			first.FormDataString = "<FORMDATA><Type>Variant</Type></FORMDATA>";
			first.StartActivityInstance.Complete(true);
			Active(first).AddActor(o.Bob);
			ProcessInstance second = Apply(process, o.Ann);
			second.Terminate();

			Assert.Equal(2, ProcessInstanceFactory.Instance.GetProcessInstanceCount(process.Id));
			Assert.Equal(second.Id, ProcessInstanceFactory.Instance.GetProcessInstanceList(process)[0].Id);
			ProcessInstanceCollection running = ProcessInstanceFactory.Instance.GetProcessInstanceList(process, ProcessInstanceState.Running);
			Assert.Equal(1, running.Count);
			Assert.Equal(first.Id, running[0].Id);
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
			Assert.Equal(0, ProcessInstanceFactory.Instance.GetProcessInstanceList(process, o.Bob, o.Bob).Count);
			Assert.Contains("<Name>Approve</Name>", first.ToXml().OuterXml);
		}

		[Fact]
		public void RUN10_DroppingInstancesRemovesEverythingTheyHold()
		{
			Org o = MakeOrg();
			Process process = DefineProcess();
			ProcessInstance pi = Apply(process, o.Ann), other = Apply(process, o.Ann), third = Apply(process, o.Ann);
			ActivityInstance apply = pi.StartActivityInstance;
			apply.Complete(true);
			WorkItem item = Active(pi).WorkItems[0];

			pi.Drop();

			Assert.False(ProcessInstanceFactory.Instance.Exists(pi.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_ActivityInstances WHERE ProcessInstId = ?", pi.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_ActivityInstanceActors WHERE ActivityInstId = ?", apply.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_TransitionInstances WHERE ProcessInstId = ?", pi.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_ProcesseVariantInstances WHERE ProcessInstId = ?", pi.Id));
			Assert.Null(WorkItemFactory.Instance.GetWorkItem(item.Id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_WorkItemParticipants WHERE WorkItemId = ?", item.Id));
			Assert.True(ProcessInstanceFactory.Instance.Exists(other.Id));

			ProcessInstanceFactory.Instance.DropProcessInstance(other.Id + ",");
			Assert.False(ProcessInstanceFactory.Instance.Exists(other.Id));
			ProcessInstanceFactory.Instance.RemoveProcessInstance(process);
			Assert.Equal(0, ProcessInstanceFactory.Instance.GetProcessInstanceCount(process.Id));
		}

		private static DataTable Messages(User receiver)
		{
			DataTable table;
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
			HRMSRuntime.DbSetting.MachineName = "http://hr.example";

			WorkflowUtils.SendTask(both, "Leave", "Ann asks for leave");
			WorkflowUtils.SendApproveTask(both, ann.ID, "Leave.aspx", "Approve leave", source, serviceData, activityInstance);

			DataTable bobs = Messages(bob);
			Assert.Equal(2, bobs.Rows.Count);
			Assert.Equal("message", bobs.Rows[0]["FKind"]);
			Assert.Equal("Workflow", bobs.Rows[0]["SenderAccount"]);
			Assert.Equal("Ann asks for leave", bobs.Rows[0]["FContent"]);
			Assert.Equal("task", bobs.Rows[1]["FKind"]);
			Assert.Equal(ann.ID, bobs.Rows[1]["FSenderID"]);
			Assert.Equal("Approve leave", bobs.Rows[1]["FTitle"]);
			Assert.Equal(source, bobs.Rows[1]["FSourceID"]);
			Assert.Equal("../Workflow/Approve.aspx?serviceDataId=" + serviceData + "&activityInstanceId=" + activityInstance + "&dataId=" + source + "&url=Leave.aspx",
				bobs.Rows[1]["FUrl"]);
			Assert.Contains("http://hr.example/Login.aspx", (string)bobs.Rows[1]["FContent"]);
			Assert.Equal(2, Messages(ann).Rows.Count);
		}
	}
}
