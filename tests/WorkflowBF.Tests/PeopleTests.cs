/*
 * Checks how people are resolved from a small organisation put into the test tables: process
 * owners listed by ProcessOwnerFactory, workflow participants turned into user accounts by
 * ParticipantUtils, participant names, and the company above a position. MakeOrg is the shared
 * fixture, also used by WebUtilsTests; each call inserts fresh ids and an eight-character tag so
 * names and unit codes from different tests stay apart. The web test builds a request with a
 * session, runs in the System.Web collection and clears HttpContext.Current in finally so no later
 * test sees its signed-in user.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WebUI;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// People, organisation and the current user: a small organisation put into the
	/// tables by each test, with fresh IDs.
	///   company (IsCompany) ─ dept
	///   Director (company, principal) ← Manager (dept, principal) ← Clerk, Auditor (dept)
	/// Dora holds Director, Max Manager, Carl Clerk (primary) and Auditor (part-time),
	/// Ann Auditor (primary, no account).
	/// </summary>
	public class PeopleTests
	{
		/// <summary>
		/// One fixture's ids, all new for each instance; Tag goes into unit codes and into the
		/// names of units and employees so lookups by name or code find only this test's rows.
		/// </summary>
		internal class Org
		{
			public Guid Company = Guid.NewGuid(), Dept = Guid.NewGuid();
			public Guid Director = Guid.NewGuid(), Manager = Guid.NewGuid(), Clerk = Guid.NewGuid(), Auditor = Guid.NewGuid();
			public Guid Dora = Guid.NewGuid(), Max = Guid.NewGuid(), Carl = Guid.NewGuid(), Ann = Guid.NewGuid();
			public Guid DoraUser = Guid.NewGuid(), MaxUser = Guid.NewGuid(), CarlUser = Guid.NewGuid();
			public string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>
		/// Built from the top down: the company and its department, the positions with their
		/// parents, then the employees with their primary positions. The last call gives Carl a
		/// second, non-primary hold on Auditor, which the owner-list, unit-member and subordinate
		/// checks depend on.
		/// </summary>
		internal static Org MakeOrg()
		{
			Org o = new Org();
			// The department's code is the company's code plus '.01'; the permission-code test
			// expects both codes joined in that order.
			AddUnit(o.Company, Guid.Empty, "C" + o.Tag, "Company " + o.Tag, true);
			AddUnit(o.Dept, o.Company, "C" + o.Tag + ".01", "Sales " + o.Tag, false);
			AddPosition(o.Director, o.Company, Guid.Empty, "Director", true);
			AddPosition(o.Manager, o.Dept, o.Director, "Manager", true);
			AddPosition(o.Clerk, o.Dept, o.Manager, "Clerk", false);
			AddPosition(o.Auditor, o.Dept, o.Manager, "Auditor", false);
			AddEmployee(o.Dora, "1", "Dora " + o.Tag, o.Director, o.DoraUser);
			AddEmployee(o.Max, "2", "Max " + o.Tag, o.Manager, o.MaxUser);
			AddEmployee(o.Carl, "3", "Carl " + o.Tag, o.Clerk, o.CarlUser);
			AddEmployee(o.Ann, "4", "Ann " + o.Tag, o.Auditor, Guid.Empty);
			Hold(o.Auditor, o.Carl, false);
			return o;
		}

		private static void AddPosition(Guid id, Guid unit, Guid parent, string name, bool principal)
		{
			DbUtils.RunCommand("INSERT INTO ORG_Position (ID, UnitID, ParentID, Name, IsPrincipal) VALUES (?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeGuidInParam("", unit), OrNull(parent),
				DbUtils.MakeNVarCharInParam("", name, 150), DbUtils.MakeBitInParam("", principal));
		}

		private static void AddEmployee(Guid id, string code, string name, Guid primaryPosition, Guid user)
		{
			// Qualified because this class's own AddEmployee would otherwise hide the helper
			// imported from TestDb.
			TestDb.AddEmployee(id, code, name);
			Hold(primaryPosition, id, true);
			// Guid.Empty means no account, which is why Ann never appears among the resolved
			// users.
			if (user != Guid.Empty)
			{
				AddAccount(user, "u" + user.ToString("N"), name, id);
			}
		}

		/// <summary>
		/// Resolution goes by Type and ParticipantId; the new Id lets a test store the participant
		/// against a step, as the unit-step test does.
		/// </summary>
		private static Participant MakeParticipant(ParticipantType type, Guid id)
		{
			Participant participant = new Participant();
			participant.Id = Guid.NewGuid();
			participant.Type = type;
			participant.ParticipantId = id;
			return participant;
		}

		/// <summary>
		/// Keeps the collection's order and any duplicates, so the assertions check both.
		/// </summary>
		private static List<Guid> Ids(UserCollection users)
		{
			List<Guid> ids = new List<Guid>();
			foreach (User user in users)
			{
				ids.Add(user.ID);
			}
			return ids;
		}

		/// <summary>
		/// Stores an owner of the given type for a new process of the service and returns that
		/// process id, which GetProcessOwnerTypeList takes. The codes the test uses are 14 for a
		/// position, 13 for an employee, 16 for a job and 15 for a unit.
		/// </summary>
		private static Guid Owner(Guid service, int type, Guid owner)
		{
			Guid process = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO HRMS_ServiceProcesses (ServiceID, ProcessID, OwnerID, OwnerType) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", service), DbUtils.MakeGuidInParam("", process), DbUtils.MakeGuidInParam("", owner), DbUtils.MakeInt32InParam("", type));
			return process;
		}

		private static object[] Row(DataTable table)
		{
			// Fails unless exactly one row came back, then gives that row's values in column
			// order.
			Assert.Equal(1, table.Rows.Count);
			return table.Rows[0].ItemArray;
		}

		[Fact]
		public void DEF12_ProcessOwnerFactory_ListsOwnersOfEachType()
		{
			Org o = MakeOrg();
			Guid job = Guid.NewGuid(), service = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO ORG_Job (ID, Name) VALUES (?, ?)", DbUtils.MakeGuidInParam("", job), DbUtils.MakeNVarCharInParam("", "Accountant", 100));
			ProcessOwnerFactory factory = ProcessOwnerFactory.Instance;

			// a position with its holders, the primary holder first
			Assert.Equal(new object[] { "Auditor", "( Ann " + o.Tag + " ) ( Carl " + o.Tag + " ) ", o.Auditor.ToString() },
				Row(factory.GetProcessOwnerTypeList(Owner(service, 14, o.Auditor), "")));
			// an employee with the primary position first, then the part-time ones
			Assert.Equal(new object[] { "Carl " + o.Tag, "Clerk,Auditor" + HRResource.GetResource("[兼职] ", "009004025515"), o.Carl.ToString() },
				Row(factory.GetProcessOwnerTypeList(Owner(service, 13, o.Carl), "")));
			// A job and a unit give only a name and an id, two columns rather than three.
			Assert.Equal(new object[] { "Accountant", job.ToString() },
				Row(factory.GetProcessOwnerTypeList(Owner(service, 16, job), "")));
			Assert.Equal(new object[] { "Sales " + o.Tag, o.Dept.ToString() },
				Row(factory.GetProcessOwnerTypeList(Owner(service, 15, o.Dept), "")));
		}

		[Fact]
		public void RUN4_ParticipantUtils_ResolvesPositionHoldersDirectSuperiorAndUnitMembers()
		{
			Org o = MakeOrg();
			// Carl is the employee that relation participants are worked out from.
			Employee carl = Employee.GetEmployee(o.Carl);

			// the holders of a position: Ann has no account, so only Carl's is there
			Assert.Equal(new[] { o.CarlUser }, Ids(ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.Position, o.Auditor), carl)));
			// the direct superior: the holder of the position above Carl's primary one
			Assert.Equal(new[] { o.MaxUser }, Ids(ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.Relation, Participant.Relation.Supervisor.Id), carl)));
			// the indirect superior: two levels up, in the parent unit
			Assert.Equal(new[] { o.DoraUser }, Ids(ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.Relation, Participant.Relation.UpSupervisor.Id), carl)));
			// a unit: the accounts of everyone holding one of its positions, each once
			List<Guid> members = Ids(ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.OrganizationalUnit, o.Dept), carl));
			// Sorted on both sides because the order in which the unit's accounts come back isn't
			// part of what is checked.
			members.Sort();
			List<Guid> expected = new List<Guid> { o.MaxUser, o.CarlUser };
			expected.Sort();
			Assert.Equal(expected, members);
		}

		[Fact]
		public void RUN4_RelationToAUnitStepCountsFromTheUnitsPrincipal()
		{
			Org o = MakeOrg();
			// The process has two steps: unitStep, whose participant is the Dept unit, and step,
			// whose participant is the supervisor relation.
			Guid process = Guid.NewGuid(), unitStep = Guid.NewGuid(), step = Guid.NewGuid(), unitParticipant = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_Processes (Id, Name) VALUES (?, ?)", DbUtils.MakeGuidInParam("", process), DbUtils.MakeNVarCharInParam("", "p", 50));
			foreach (Guid activity in new[] { unitStep, step })
			{
				DbUtils.RunCommand("INSERT INTO Wf_Activities (Id, Name, ProcessId) VALUES (?, ?, ?)", DbUtils.MakeGuidInParam("", activity),
					DbUtils.MakeNVarCharInParam("", "step", 50), DbUtils.MakeGuidInParam("", process));
			}
			DbUtils.RunCommand("INSERT INTO Wf_Participants (Id, ProcessId, ParticipantId, ParticipantType) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", unitParticipant), DbUtils.MakeGuidInParam("", process), DbUtils.MakeGuidInParam("", o.Dept),
				DbUtils.MakeInt32InParam("", (int)ParticipantType.OrganizationalUnit));
			Participant supervisor = MakeParticipant(ParticipantType.Relation, Participant.Relation.Supervisor.Id);
			supervisor.ProcessId = process;
			// The first row gives unitStep the unit participant with no description; the second
			// ties the supervisor relation on step to unitStep through the 'id,activity'
			// description.
			DbUtils.RunCommand("INSERT INTO Wf_ActivityParticipants (ProcessId, ActivityId, ParticipantId, Description) VALUES (?, ?, ?, NULL), (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", process), DbUtils.MakeGuidInParam("", unitStep), DbUtils.MakeGuidInParam("", unitParticipant),
				DbUtils.MakeGuidInParam("", process), DbUtils.MakeGuidInParam("", step), DbUtils.MakeGuidInParam("", supervisor.Id), DbUtils.MakeNVarCharInParam("", unitStep + ",activity", 4000));

			// the superior of the unit step's performer, the step not yet run: the unit's principal
			// position is Manager, so the superior is Dora (Director), not the Manager above Clerk and Auditor
			Assert.Equal(new[] { o.DoraUser }, Ids(ParticipantUtils.GetUserList(supervisor, ActivityFactory.Instance.GetActivity(step), new ProcessInstance(), false)));
		}

		[Fact]
		public void RUN4_IndirectSuperiorOfAStepsPerformerIsTwoLevelsUp()
		{
			Org o = MakeOrg();
			Guid process = Guid.NewGuid(), apply = Guid.NewGuid(), approve = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_Processes (Id, Name) VALUES (?, ?)", DbUtils.MakeGuidInParam("", process), DbUtils.MakeNVarCharInParam("", "p", 50));
			foreach (Guid activity in new[] { apply, approve })
			{
				DbUtils.RunCommand("INSERT INTO Wf_Activities (Id, Name, ProcessId) VALUES (?, ?, ?)", DbUtils.MakeGuidInParam("", activity),
					DbUtils.MakeNVarCharInParam("", activity.ToString("N"), 50), DbUtils.MakeGuidInParam("", process));
			}
			// This participant row stores the indirect-superior relation for the process; the link
			// below makes approve take it from the performer of apply.
			Guid upSupervisor = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_Participants (Id, ProcessId, ParticipantId, ParticipantType) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", upSupervisor), DbUtils.MakeGuidInParam("", process),
				DbUtils.MakeGuidInParam("", Participant.Relation.UpSupervisor.Id), DbUtils.MakeInt32InParam("", (int)ParticipantType.Relation));
			DbUtils.RunCommand("INSERT INTO Wf_ActivityParticipants (ProcessId, ActivityId, ParticipantId, Description) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("", process), DbUtils.MakeGuidInParam("", approve), DbUtils.MakeGuidInParam("", upSupervisor), DbUtils.MakeNVarCharInParam("", apply + ",activity", 4000));
			Activity applyStep = ActivityFactory.Instance.GetActivity(apply);

			// Carl's indirect superior is Dora; Max has a direct superior (Dora) but no indirect one
			UserCollection carl = new UserCollection(), max = new UserCollection();
			carl.Add(User.GetUser(o.CarlUser));
			max.Add(User.GetUser(o.MaxUser));
			// Carl's Clerk has Manager above it and Director above that, so a holder two levels up
			// exists; Max's Manager has only Director above it.
			Assert.True(ParticipantUtils.HasRelationPositionList(carl, applyStep));
			Assert.False(ParticipantUtils.HasRelationPositionList(max, applyStep));
		}

		[Fact]
		public void RUN4_TopAndMissingParticipantsResolveToNoOne()
		{
			Org o = MakeOrg();
			Employee dora = Employee.GetEmployee(o.Dora);
			// Dora's Director has no parent position, so she has no supervisor.
			Assert.Equal(0, ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.Relation, Participant.Relation.Supervisor.Id), dora).Count);
			// Unknown position and user ids give empty lists rather than errors.
			Assert.Equal(0, ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.Position, Guid.NewGuid()), dora).Count);
			Assert.Equal(0, ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.User, Guid.NewGuid()), dora).Count);
			// the manager's subordinates: the holders of each position below (Carl holds both, Ann has no account)
			Employee max = Employee.GetEmployee(o.Max);
			Assert.Equal(new[] { o.CarlUser, o.CarlUser }, Ids(ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.Relation, Participant.Relation.Subordinate.Id), max)));
		}

		[Fact]
		public void RUN4_UserGroupMembersAndParticipantNames()
		{
			Org o = MakeOrg();
			Guid group = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO HRMS_UserGroups (ID, Name) VALUES (?, ?)", DbUtils.MakeGuidInParam("", group), DbUtils.MakeNVarCharInParam("", "Approvers", 100));
			DbUtils.RunCommand("INSERT INTO HRMS_UserGroupMembers (GroupID, UserID) VALUES (?, ?), (?, ?)", DbUtils.MakeGuidInParam("", group),
				DbUtils.MakeGuidInParam("", o.DoraUser), DbUtils.MakeGuidInParam("", group), DbUtils.MakeGuidInParam("", o.MaxUser));
			Employee carl = Employee.GetEmployee(o.Carl);

			// The group has Dora and Max as members; the current employee Carl plays no part here.
			UserCollection users = ParticipantUtils.GetUserList(MakeParticipant(ParticipantType.UserGroup, group), carl);
			Assert.Equal(2, users.Count);
			Assert.True(users.Contains(User.GetUser(o.MaxUser)));

			// Each name comes from its own source: the group's name, the user's account, the
			// employee's name and the position's name.
			Assert.Equal("Approvers", ParticipantUtils.GetParticipantName(MakeParticipant(ParticipantType.UserGroup, group)));
			Assert.Equal("u" + o.CarlUser.ToString("N"), ParticipantUtils.GetParticipantName(MakeParticipant(ParticipantType.User, o.CarlUser)));
			Assert.Equal("Carl " + o.Tag, ParticipantUtils.GetParticipantName(MakeParticipant(ParticipantType.Employee, o.Carl)));
			Assert.Equal("Manager", ParticipantUtils.GetParticipantName(MakeParticipant(ParticipantType.Position, o.Manager)));
			// An unknown position gives an empty string but an unknown user gives null, so a
			// caller has to handle both.
			Assert.Equal("", ParticipantUtils.GetParticipantName(MakeParticipant(ParticipantType.Position, Guid.NewGuid())));
			Assert.Null(ParticipantUtils.GetParticipantName(MakeParticipant(ParticipantType.User, Guid.NewGuid())));
		}

		[Fact]
		public void Company_IsTheNearestUnitUpTheTreeMarkedAsCompany()
		{
			Org o = MakeOrg();
			// Clerk's own unit Dept isn't a company, so the search goes up to its parent; the
			// employee's Company follows his primary position the same way, and an unknown
			// position gives Guid.Empty.
			Assert.Equal(o.Company, Position.GetCompanyID(o.Clerk));
			Assert.Equal(o.Company, Employee.GetEmployee(o.Carl).Company.ID);
			Assert.Equal(Guid.Empty, Position.GetCompanyID(Guid.NewGuid()));
		}
	}

	/// <summary>
	/// Under Mono, creating an HttpContext swaps in System.Web's configuration system for a moment,
	/// and a database call on another thread then finds no connection string; so the tests that
	/// create one run alone, after the others.
	/// </summary>
	[CollectionDefinition("System.Web", DisableParallelization = true)]
	public class SystemWebCollection
	{
	}

	[Collection("System.Web")]
	public class WebUtilsTests
	{
		[Fact]
		public void TheSessionUserIsTheCurrentUserWithItsPermissionCodes()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			Guid permission = Guid.NewGuid();
			// Carl gets the same permission on both units, so his code string lists the company's
			// code and the department's.
			DbUtils.RunCommand("INSERT INTO HRMS_EmployeeRight_Table (EM_ID, PermissionID, UnitID) VALUES (?, ?, ?), (?, ?, ?)",
				DbUtils.MakeGuidInParam("", o.Carl), DbUtils.MakeGuidInParam("", permission), DbUtils.MakeGuidInParam("", o.Dept),
				DbUtils.MakeGuidInParam("", o.Carl), DbUtils.MakeGuidInParam("", permission), DbUtils.MakeGuidInParam("", o.Company));

			try
			{
				NewRequest();
				// Before a user is set in the new request's session there is no user name and no
				// permission code.
				Assert.Null(WebUtils.GetCurrentUserName());
				Assert.Empty(WebUtils.GetPermissionCode(permission));

				// From here on the current employee and the permission lookups follow Carl.
				WebUtils.CurrentUser = User.GetUser(o.CarlUser);
				Assert.Equal("u" + o.CarlUser.ToString("N"), WebUtils.GetCurrentUserName());
				Assert.Equal(o.Carl, WebUtils.CurrentEmployee.ID);
				Assert.Equal("C" + o.Tag + ",C" + o.Tag + ".01", WebUtils.GetPermissionCodeString(permission));
				// Max has no row for this permission, so his code string is empty.
				Assert.Equal("", WebUtils.GetPermissionCodeString(permission, o.Max));

				// a leaver's permissions go
				TableRight.DeleteTableRightOfEmployee(o.Carl);
				Assert.Equal("", WebUtils.GetPermissionCodeString(permission));
			}
			finally
			{
				// HttpContext.Current is static, so it is cleared whatever happened in the test
				// body.
				HttpContext.Current = null;
			}
		}
	}
}
