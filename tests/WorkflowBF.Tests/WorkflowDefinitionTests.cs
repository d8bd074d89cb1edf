/*
 * Exercises the workflow definition layer against a shared test database. It covers importing
 * processes from XML and exporting them back, building and editing their structure piece by piece,
 * attributes and variables, release and versioning, and the side records for packages, categories,
 * owners, data ranges and end-of-process receivers. Most tests start either from Description, an
 * XML process with two activities joined by one conditional transition, or from NewProcess, an
 * empty process. Unique keeps their names apart across runs. Comparable strips creation time and
 * part ids and sorts the parts, so that exports of different processes can be compared as strings.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Xml;
using Kingdee.ERP.HRMS.Assistant;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Data;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>Defining processes of the in-house engine.</summary>
	public class WorkflowDefinitionTests
	{
		/// <summary>
		/// The tests share one database, and creating a second process with the same name and
		/// version throws, as the empty-process test shows. Fixed names would therefore clash on
		/// reruns, so each name gets a random suffix.
		/// </summary>
		private static string Unique(string prefix)
		{
			// Guid format "N" gives 32 hex digits with no hyphens, and the first 12 are kept. For
			// example, "def-" becomes a 16-character name.
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		/// <summary>Two activities, a transition with a condition, a relation participant (Self) and a position participant.</summary>
		private static XmlDocument Description(string name)
		{
			// The description is built by string concatenation, so the name goes in unescaped and
			// must hold no XML markup characters. The Unique names used here contain only letters,
			// digits and hyphens. Every Id is a fresh Guid, so each call describes a distinct
			// process.
			XmlDocument doc = new XmlDocument();
			// Activities point at header participants by Name, and the transition points at
			// activities by name. Renaming one side without the other leaves a dangling reference,
			// which the unknown-participant test shows is rejected. The condition is written "Days
			// &lt; 5" because a raw "<" would break the XML; after parsing it reads "Days < 5",
			// which the round-trip test checks.
			doc.LoadXml(@"<Process><Header>
				<Id>" + Guid.NewGuid() + @"</Id><Name>" + name + @"</Name><Description>leave request</Description>
				<StartActivity>Apply</StartActivity><Responsible>Applicant</Responsible>
				<PublicationStatus>0</PublicationStatus><IsCrossCompany>false</IsCrossCompany><Version>1</Version><Layout>10,10</Layout>
				<Participant><Id>" + Guid.NewGuid() + @"</Id><Name>Applicant</Name><Description /><ParticipantType>5</ParticipantType>
					<ParticipantName>Self</ParticipantName><ParticipantId>2aec7433-2597-4394-8df5-417f739f1013</ParticipantId></Participant>
				<Participant><Id>" + Guid.NewGuid() + @"</Id><Name>Manager</Name><Description /><ParticipantType>5</ParticipantType>
					<ParticipantName>Direct Superior</ParticipantName><ParticipantId>25e3e848-464f-4c11-9803-0028c87cd8b7</ParticipantId></Participant>
				<Variant><Id>" + Guid.NewGuid() + @"</Id><Name>Days</Name><Name_CHT /><Name_EN>Days</Name_EN><DataType>1</DataType><DefaultValue>3</DefaultValue></Variant>
				<Attributes><Item><Key>weight</Key><Value>5</Value><DataType>1</DataType></Item></Attributes>
				</Header><Body>
				<Activity><Id>" + Guid.NewGuid() + @"</Id><Name>Apply</Name><Description>fill in</Description><Duration>1</Duration><DurationUnit>0</DurationUnit>
					<InstanceMode>1</InstanceMode><StartMode>1</StartMode><FinishMode>1</FinishMode><ActivityType>0</ActivityType><Layout>50,50</Layout><Priority>4</Priority>
					<Attributes />
					<Participant><Name>Applicant</Name><Description /></Participant></Activity>
				<Activity><Id>" + Guid.NewGuid() + @"</Id><Name>Approve</Name><Description>decide</Description><Duration>2</Duration><DurationUnit>0</DurationUnit>
					<InstanceMode>0</InstanceMode><StartMode>1</StartMode><FinishMode>0</FinishMode><ActivityType>0</ActivityType><Layout>150,50</Layout><Priority>3</Priority>
					<Attributes><Item><Key>setlevelman</Key><Value>True</Value><DataType>6</DataType></Item></Attributes>
					<WorkItemTemplate><Id>" + Guid.NewGuid() + @"</Id><Subject>Please approve</Subject><Content>A leave request waits</Content></WorkItemTemplate>
					<Participant><Name>Manager</Name><Description>Apply,activity</Description></Participant></Activity>
				<Transition><Id>" + Guid.NewGuid() + @"</Id><Name>submit</Name><Description /><IsBackTransition>false</IsBackTransition>
					<From>Apply</From><To>Approve</To><Layout />
					<Condition><Id>" + Guid.NewGuid() + @"</Id><Name>short</Name><ValidateExpress>Days &lt; 5</ValidateExpress></Condition></Transition>
				</Body></Process>");
			// The document is returned unsaved, and several tests edit it before handing it to a
			// factory.
			return doc;
		}

		/// <summary>
		/// The export without its creation time and the ids of its parts, which a new definition
		/// sets anew, with the parts in a fixed order.
		/// </summary>
		private static string Comparable(XmlDocument export)
		{
			// Works on a clone because callers keep using the export afterwards. The round-trip
			// test imports the same export again after comparing it, so removing nodes from the
			// original would change what gets imported.
			XmlDocument copy = (XmlDocument)export.Clone();
			XmlNode header = copy.SelectSingleNode("/Process/Header"), body = copy.SelectSingleNode("/Process/Body");
			// Creation time differs on every new definition, so it is dropped. The export must
			// therefore carry a CreationTime element directly under Header.
			header.RemoveChild(header["CreationTime"]);
			// The union matches the ids of header children such as participants and variants. It
			// also matches ids at any depth in the body, which covers activities, work item
			// templates, transitions and conditions. The process's own /Process/Header/Id is a
			// direct child of Header and is not matched, so it stays in the string. Callers
			// comparing processes with different ids, as the new-version test does, swap one id
			// for the other.
			foreach (XmlNode id in copy.SelectNodes("/Process/Header/*/Id | /Process/Body//Id"))
				id.ParentNode.RemoveChild(id);
			// Sorts the direct children of Header and of Body by ordinal OuterXml. This happens
			// after the ids are removed, so fresh ids cannot change the order. AppendChild on a
			// node that is already a child moves it to the end, so appending the sorted array
			// rebuilds the sequence. Nested children, such as attribute items inside an activity,
			// keep their stored order.
			foreach (XmlNode parent in new[] { header, body })
			{
				XmlNode[] parts = parent.ChildNodes.Cast<XmlNode>().OrderBy(n => n.OuterXml, StringComparer.Ordinal).ToArray();
				foreach (XmlNode part in parts)
					parent.AppendChild(part);
			}
			// Two exports give equal strings when they differ only in creation time, part ids and
			// the order of top-level parts.
			return copy.OuterXml;
		}

		/// <summary>
		/// Gives an empty process that is under revision, at version 1, in the global package, as
		/// the empty-process test checks. Its name is unique per call.
		/// </summary>
		private static Process NewProcess()
		{
			return new WorkflowEnactmentServiceProvider().CreateProcess(Unique("def-"), "test process");
		}

		[Fact]
		public void DEF2_DEF3_ProcessFromXmlExportsToXmlThatDefinesAnEqualProcess()
		{
			// The assertions that follow confirm the parsed start activity, the responsible
			// participant, the one transition from Apply to Approve with its decoded condition,
			// and Approve's participant.
			Process process = ProcessFactory.Instance.CreateProcess(Description(Unique("xml-")), true);

			Assert.Equal(2, process.Activities.Count);
			Assert.Equal("Apply", process.StartActivity.Name);
			Assert.Equal("Applicant", process.Responsible.Name);
			Transition submit = process.Transitions[0];
			Assert.Equal("Approve", submit.To.Name);
			Assert.Equal("Days < 5", submit.Conditions[0].ValidateExpress);
			Assert.Equal("Manager", process.GetActivity("Approve").Participants[0].Name);

			// The export carries the process id as /Process/Header/Id. The process is dropped
			// before the provider's import, which then recreates it under that same id, as the
			// next assertion checks.
			XmlDocument export = process.ToXml();
			Assert.Equal(process.Id.ToString(), export.SelectSingleNode("/Process/Header/Id").InnerText);
			process.Drop();
			Assert.Null(ProcessFactory.Instance.GetProcess(process.Id));

			Process again = new WorkflowEnactmentServiceProvider().CreateProcess(export);
			Assert.Equal(process.Id, again.Id);
			// Equal strings mean the import kept every part, attribute and reference, differing
			// only in part ids, creation time and ordering.
			Assert.Equal(Comparable(export), Comparable(again.ToXml()));
			// The export is still intact because Comparable cloned it. Importing it through
			// ProcessFactory with true yields a process whose id differs from the provider's
			// import, yet it has the same two activities.
			Process another = ProcessFactory.Instance.CreateProcess(export, true);
			Assert.NotEqual(again.Id, another.Id);
			Assert.Equal(2, another.Activities.Count);
		}

		[Fact]
		public void DEF1_CreateAnEmptyProcessInTheGlobalPackage()
		{
			WorkflowEnactmentServiceProvider provider = new WorkflowEnactmentServiceProvider();
			string name = Unique("empty-");
			Process process = provider.CreateProcess(name, "nothing yet");

			Assert.Equal(name, process.Name);
			Assert.Equal(1, process.Version);
			Assert.Equal(PublicationStatus.UnderRevision, process.PublicationStatus);
			Assert.Equal(PackageFactory.Instance.Global.Id, process.Package.Id);
			Assert.True(ProcessFactory.Instance.Exists(PackageFactory.Instance.Global.Id, name));
			Assert.True(provider.ExistsProcess(PackageFactory.Instance.Global, name, 1));
			Assert.Empty(process.Activities);
			// Repeats the name at version 1 in the same global package. The refusal shows that
			// name and version together must be unique within a package.
			Assert.Throws<WorkflowException>(() => provider.CreateProcess(name, "the same name and version again"));
		}

		[Fact]
		public void DEF2_ReplaceAProcessFromXml()
		{
			// A variable is attached to Approve before export, so the update can be checked to
			// keep data hanging off an activity that survives under the same id.
			Process process = ProcessFactory.Instance.CreateProcess(Description(Unique("upd-")), true);
			Activity approve = process.GetActivity("Approve");
			ActivityVariantFactory.Instance.CreateActivityVariant(approve, DataType.String, "Note", "");

			XmlDocument xml = process.ToXml();
			xml.SelectSingleNode("/Process/Header/Description").InnerText = "changed";
			XmlNode body = xml.SelectSingleNode("/Process/Body");
			// Approve is renamed to Review while its Id element stays. The assertions below show
			// the update matches it to the stored activity by id: Review keeps approve.Id and its
			// one variable.
			XmlNode approveNode = body.SelectSingleNode("Activity[Name='Approve']");
			approveNode["Name"].InnerText = "Review";
			XmlNode submit = body.SelectSingleNode("Transition");
			submit["To"].InnerText = "Review";
			// The condition is removed before the transition is cloned below, so the new
			// Review-to-Archive transition has none either.
			submit.RemoveChild(submit["Condition"]);
			// Archive is a deep copy of the already renamed node, so it inherits Review's
			// attributes and Manager participant. Dropping its Id makes it a new activity, and
			// dropping the template leaves it without one. It is inserted before the transition so
			// activities still precede transitions in the body.
			XmlNode archive = approveNode.CloneNode(true);
			archive.RemoveChild(archive["Id"]);
			archive.RemoveChild(archive["WorkItemTemplate"]);
			archive["Name"].InnerText = "Archive";
			body.InsertBefore(archive, submit);
			// The clone loses its Id, so it is added as a second transition instead of replacing
			// submit.
			XmlNode toArchive = submit.CloneNode(true);
			toArchive.RemoveChild(toArchive["Id"]);
			toArchive["From"].InnerText = "Review";
			toArchive["To"].InnerText = "Archive";
			body.AppendChild(toArchive);

			// The result has three activities. Review now leads to Archive, and Apply keeps an
			// unconditioned transition and stays the start activity.
			Process replaced = new WorkflowEnactmentServiceProvider().UpdateProcess(process, xml);

			Assert.Equal("changed", replaced.Description);
			Assert.Equal(new[] { "Apply", "Archive", "Review" }, replaced.Activities.Cast<Activity>().Select(a => a.Name).OrderBy(n => n));
			Activity review = replaced.GetActivity("Review");
			Assert.Equal(approve.Id, review.Id);
			Assert.Single(ActivityVariantFactory.Instance.GetActivityVariantList(review));
			Assert.Equal("Archive", review.PostActivities[0].Name);
			Assert.Empty(replaced.GetActivity("Apply").PostTrans[0].Conditions);
			Assert.Equal("Apply", replaced.StartActivity.Name);
		}

		[Fact]
		public void DEF2_DefineAProcessNodeByNode()
		{
			// The source export comes from a process built from the description. Its nodes are
			// then fed one at a time into an empty process.
			XmlDocument xml = ProcessFactory.Instance.CreateProcess(Description(Unique("src-")), true).ToXml();
			Process process = NewProcess();

			// Header parts go in first and activities come before transitions, because activities
			// name participants and transitions name their activities.
			foreach (XmlNode node in xml.SelectNodes("/Process/Header/Participant"))
				ParticipantFactory.Instance.CreateParticipant(process, node);
			foreach (XmlNode node in xml.SelectNodes("/Process/Header/Variant"))
				ProcessVariantFactory.Instance.CreateProcessVariant(process, node);
			foreach (XmlNode node in xml.SelectNodes("/Process/Body/Activity"))
				ActivityFactory.Instance.CreateActivity(process, node);
			foreach (XmlNode node in xml.SelectNodes("/Process/Body/Transition"))
				TransitionFactory.Instance.CreateTransition(process, node);
			// The header's variable node is reused as an activity variable on Apply, so the
			// activity-variable factory takes the same node shape.
			ActivityVariantFactory.Instance.CreateActivityVariant(process.GetActivity("Apply"), xml.SelectSingleNode("/Process/Header/Variant"));

			// The process is reloaded through the factory so the comparison reads stored state,
			// not the objects just built.
			XmlDocument copy = ProcessFactory.Instance.GetProcess(process.Id).ToXml();
			string expected = Comparable(xml), actual = Comparable(copy);
			// Only the body is compared. The header of NewProcess keeps its own name, description
			// and id, so both strings are cut at the first "<Body>".
			Assert.Equal(expected.Substring(expected.IndexOf("<Body>")), actual.Substring(actual.IndexOf("<Body>")));
			Assert.Equal(2, copy.SelectNodes("/Process/Header/Participant").Count);
			Assert.Equal("3", process.Variants.Cast<ProcessVariant>().Single().DefaultValue);
			Assert.Equal("Days", ActivityVariantFactory.Instance.GetActivityVariantList(process.GetActivity("Apply")).Cast<ActivityVariant>().Single().Name);
		}

		[Fact]
		public void DEF2_DEF9_AVariableParticipantFollowsItsVariableIntoTheImportAndTheClone()
		{
			// A known id is given to the Days variable so that a participant can refer to it.
			Guid variable = Guid.NewGuid();
			XmlDocument xml = Description(Unique("var-"));
			XmlNode header = xml.SelectSingleNode("/Process/Header");
			header.SelectSingleNode("Variant/Id").InnerText = variable.ToString();
			XmlDocumentFragment deputy = xml.CreateDocumentFragment();
			// Deputy's ParticipantName is the variable's name and its ParticipantId is the
			// variable's id.
			deputy.InnerXml = "<Participant><Id>" + Guid.NewGuid() + "</Id><Name>Deputy</Name><Description /><ParticipantType>7</ParticipantType>"
				+ "<ParticipantName>Days</ParticipantName><ParticipantId>" + variable + "</ParticipantId></Participant>";
			header.AppendChild(deputy);

			Process process = ProcessFactory.Instance.CreateProcess(xml, true);
			Process copy = null;
			// Clone fills the null copy through ref.
			ProcessFactory.Instance.Clone(process, ref copy);
			// In each process, Deputy's ParticipantId must equal that process's own variable id,
			// so the reference follows the variable in the import and in the clone.
			foreach (Process p in new[] { process, copy })
			{
				Participant participant = p.Participants.Cast<Participant>().Single(x => x.Name == "Deputy");
				Assert.Equal(p.Variants.Cast<ProcessVariant>().Single().Id, participant.ParticipantId);
			}
		}

		[Fact]
		public void DEF2_XmlNamingAnUnknownParticipantDefinesNothing()
		{
			XmlDocument xml = Description(Unique("bad-"));
			// Points Apply at a participant name that the header does not declare.
			xml.SelectSingleNode("/Process/Body/Activity/Participant/Name").InnerText = "Nobody";
			// The id is read from the document beforehand so the test can confirm afterwards that
			// nothing under it was stored.
			Guid id = WorkflowUtils.GetProcessId(xml);

			// Creation throws ArgumentException and leaves neither the process nor any participant
			// rows behind, so a failed import writes nothing.
			Assert.Throws<ArgumentException>(() => ProcessFactory.Instance.CreateProcess(xml));
			Assert.Null(ProcessFactory.Instance.GetProcess(id));
			Assert.Equal(0, Count("SELECT count(*) FROM Wf_Participants WHERE ProcessId = ?", id));
		}

		[Fact]
		public void DEF4_UpgradeToV102XmlGivesXpdlWithTheActivitiesAndTransitions()
		{
			Process process = ProcessFactory.Instance.CreateProcess(Description(Unique("xpdl-")), true);
			Activity apply = process.GetActivity("Apply"), approve = process.GetActivity("Approve");
			Transition submit = process.Transitions[0];

			// The result is a package document holding a WorkflowProcess keyed by the process id.
			// Activities and the transition keep their ids as attributes, and the transition's
			// From holds Apply's id. Start and end activities are added by type, and two
			// participants are typed RELATION.
			XmlDocument xpdl = process.UpgradeToV102Xml(0);

			XmlNode workflow = xpdl.SelectSingleNode("/Package/WorkflowProcesses/WorkflowProcess[@Id='" + process.Id + "']");
			Assert.NotNull(workflow);
			Assert.NotNull(workflow.SelectSingleNode("Activities/Activity[@Id='" + apply.Id + "' and @Name='Apply']"));
			Assert.NotNull(workflow.SelectSingleNode("Activities/Activity[@Id='" + approve.Id + "' and @Name='Approve']"));
			Assert.NotNull(workflow.SelectSingleNode("Activities/Activity[@Type='start']"));
			Assert.NotNull(workflow.SelectSingleNode("Activities/Activity[@Type='end']"));
			Assert.NotNull(workflow.SelectSingleNode("Transitions/Transition[@Id='" + submit.Id + "' and @From='" + apply.Id + "']"));
			Assert.Equal(2, workflow.SelectNodes("Participants/Participant/ParticipantType[@Type='RELATION']").Count);
		}

		[Fact]
		public void DEF5_EditTheStructureThenRefuseEditsOnceReleased()
		{
			// Builds a structure by hand: three activities, two relation participants, a forward
			// and a back transition between Fill and Check, and a forward one from Check to Spare.
			// It also sets a start activity, a responsible participant and forms. Part of this is
			// then removed, the process is released, and every edit of the released process is
			// refused.
			Process process = NewProcess();
			// The first AutomationMode argument becomes StartMode, as the Manual assertion on fill
			// shows.
			Activity fill = ActivityFactory.Instance.CreateActivity(process, "Fill", "fill in", AutomationMode.Manual, AutomationMode.Automatic,
				ActivityType.Normal, ActivityInstanceMode.Once, 2, 3, Kingdee.ERP.HRMS.Common.TimeUnit.Hour, "1,1");
			Activity check = ActivityFactory.Instance.CreateActivity(process, "Check", "", AutomationMode.Manual, AutomationMode.Manual,
				ActivityType.Normal, ActivityInstanceMode.Multiple, 1, 3, Kingdee.ERP.HRMS.Common.TimeUnit.Hour, null);
			Activity spare = ActivityFactory.Instance.CreateActivity(process, "Spare", "", AutomationMode.Manual, AutomationMode.Manual,
				ActivityType.Normal, ActivityInstanceMode.Multiple, 1, 3, Kingdee.ERP.HRMS.Common.TimeUnit.Hour, null);
			Participant boss = ParticipantFactory.Instance.CreateParticipant(process, Participant.Relation.Supervisor.Id, (int)ParticipantType.Relation, "Boss", "");
			Participant spareOne = ParticipantFactory.Instance.CreateParticipant(process, Participant.Relation.Self.Id, (int)ParticipantType.Relation, "Spare", "");
			// fill gets spareOne with no description. check gets boss with the description fill.Id
			// + ",activity", which GetDescriptionInfo(check) returns unchanged.
			fill.AddParticipant(spareOne.Id);
			check.AddParticipant(boss.Id, fill.Id + ",activity");
			TransitionFactory.Instance.CreateTransition(process, fill, check, "go", null, "");
			Transition back = TransitionFactory.Instance.CreateBackTransition(process, check, fill, "back", null, "");
			TransitionFactory.Instance.CreateTransition(process, check, spare, "on", null, "");
			ProcessFactory.Instance.SetProcessStartActivity(process, fill);
			ProcessFactory.Instance.SetResponsible(process, boss.Id);
			// Two bare rows in Frm_Forms give FormFactory forms to find.
			Guid firstForm = Guid.NewGuid(), form = Guid.NewGuid();
			foreach (Guid id in new[] { firstForm, form })
				DbUtils.RunCommand("INSERT INTO Frm_Forms (Id) VALUES (?)", DbUtils.MakeGuidInParam("", id));
			// After the process form is replaced by the second form, the first is no longer found,
			// as the assertion on firstForm below shows.
			process.Form = Kingdee.ERP.HRMS.Form.FormFactory.Instance.GetForm(firstForm);
			process.Form = Kingdee.ERP.HRMS.Form.FormFactory.Instance.GetForm(form);
			check.Form = Kingdee.ERP.HRMS.Form.FormFactory.Instance.GetForm(form);
			Assert.Null(Kingdee.ERP.HRMS.Form.FormFactory.Instance.GetForm(firstForm));

			Assert.Equal(ActivityInstanceMode.Once, fill.InstanceMode);
			Assert.Equal(AutomationMode.Manual, fill.StartMode);
			Assert.True(check.HasBackTransition);
			Assert.Equal("Fill", check.BackActivities[0].Name);
			Assert.Equal(fill.Id + ",activity", boss.GetDescriptionInfo(check));
			// Removing Spare takes away Check's forward exit, and removing the back transition
			// leaves it no exit at all, so Check becomes an end activity. RemoveParticipant takes
			// a comma-terminated id list, here holding one id.
			ActivityFactory.Instance.RemoveActivity(spare.Id);
			TransitionFactory.Instance.RemoveTransition(back.Id);
			ParticipantFactory.Instance.RemoveParticipant(spareOne.Id + ",");
			Assert.False(check.HasBackTransition);
			Assert.True(check.IsEndActivity);
			Assert.Empty(fill.Participants);

			// The variable is made while the process is still editable, so that dropping it can be
			// tried after release.
			ActivityVariant note = ActivityVariantFactory.Instance.CreateActivityVariant(fill, DataType.String, "Note", "");
			// A fresh load checks that the start activity, responsible, forms and removals reached
			// storage. Release on it returns true because a start activity is set.
			Process stored = ProcessFactory.Instance.GetProcess(process.Id);
			Assert.Equal("Fill", stored.StartActivity.Name);
			Assert.Equal("Boss", stored.Responsible.Name);
			Assert.Equal(form, stored.Form.Id);
			Assert.Equal(form, stored.GetActivity("Check").Form.Id);
			Assert.Equal(2, stored.Activities.Count);
			Assert.Single(stored.Transitions);
			Assert.True(stored.Release());

			// Each edit below runs against the released process and throws WorkflowException. The
			// last two assertions show the activity count and start activity unchanged.
			Process released = ProcessFactory.Instance.GetProcess(process.Id);
			Activity releasedFill = released.GetActivity("Fill"), releasedCheck = released.GetActivity("Check");
			Assert.Throws<WorkflowException>(() => ActivityFactory.Instance.CreateActivity(released, "More", "", AutomationMode.Manual,
				AutomationMode.Manual, ActivityType.Normal, ActivityInstanceMode.Once, 1, 1, Kingdee.ERP.HRMS.Common.TimeUnit.Hour, null));
			Assert.Throws<WorkflowException>(() => ActivityFactory.Instance.RemoveActivity(releasedCheck));
			Assert.Throws<WorkflowException>(() => releasedFill.AddParticipant(boss.Id));
			Assert.Throws<WorkflowException>(() => TransitionFactory.Instance.CreateBackTransition(released, releasedCheck, releasedFill, "b", null, ""));
			Assert.Throws<WorkflowException>(() => TransitionFactory.Instance.RemoveTransition(released.Transitions[0]));
			Assert.Throws<WorkflowException>(() => ParticipantFactory.Instance.CreateParticipant(released, Guid.NewGuid(), 0, "P", ""));
			Assert.Throws<WorkflowException>(() => ParticipantFactory.Instance.RemoveParticipant(boss.Id));
			Assert.Throws<WorkflowException>(() => ProcessFactory.Instance.SetProcessStartActivity(released, releasedCheck));
			Assert.Throws<WorkflowException>(() => ProcessFactory.Instance.SetResponsible(released, Guid.Empty));
			Assert.Throws<WorkflowException>(() => ActivityFactory.Instance.SetActivityForm(releasedFill, released.Form));
			Assert.Throws<WorkflowException>(() => ActivityVariantFactory.Instance.DropActivityVariant(note.Id + ","));
			Assert.Equal(2, ProcessFactory.Instance.GetActivityNum(process.Id));
			Assert.Equal("Fill", ProcessFactory.Instance.GetProcess(process.Id).StartActivity.Name);
		}

		[Fact]
		public void DEF6_TypedAttributesOnProcessesAndActivities()
		{
			Process process = ProcessFactory.Instance.CreateProcess(Description(Unique("attr-")), true);
			Activity apply = process.GetActivity("Apply");

			// Keys match without regard to case, and values keep their types. The description
			// already holds a weight of 5, so setting Weight replaces it instead of adding a key.
			// That leaves two attributes: Deadline and Weight.
			process.SetAttribute("Deadline", new DateTime(2024, 5, 1));
			process.SetAttribute("Weight", 7);
			apply.SetAttribute("Weight", 4);
			apply.SetAttribute("Notify", true);

			Assert.Equal(new DateTime(2024, 5, 1), process.GetAttribute("deadline"));
			Assert.Equal(7, process.GetAttribute("WEIGHT"));
			Assert.Equal(2, process.Attributes.Count);
			Assert.Equal(true, apply.GetAttribute("notify"));
			// The string begins with Apply carrying 40%, then "-->" and Approve.
			Assert.StartsWith("Apply(40%)-->Approve(", process.ActivitiesNameString);
			// Setting null removes the key, so apply is left with only Weight.
			process.SetAttribute("weight", null);
			apply.SetAttribute("Notify", null);
			Assert.Null(process.GetAttribute("weight"));
			Assert.Null(apply.GetAttribute("notify"));
			Assert.Single(apply.Attributes);
		}

		[Fact]
		public void DEF7_ProcessActivityAndServiceVariables()
		{
			Process process = NewProcess();
			// The default value is stored and read back as the string "3".
			ProcessVariant days = ProcessVariantFactory.Instance.CreateProcessVariant(process, DataType.Integer, "Days", "日數", "Days", "3");
			Assert.Equal("3", process.Variants.Cast<ProcessVariant>().Single().DefaultValue);
			ProcessVariantFactory.Instance.DropProcessVariant(days.Id);
			Assert.Empty(process.Variants);

			Activity step = ActivityFactory.Instance.CreateActivity(process, "Step", "", AutomationMode.Manual, AutomationMode.Manual,
				ActivityType.Normal, ActivityInstanceMode.Once, 1, 1, Kingdee.ERP.HRMS.Common.TimeUnit.Hour, null);
			ActivityVariant a = ActivityVariantFactory.Instance.CreateActivityVariant(step, DataType.String, "A", "x");
			ActivityVariant b = ActivityVariantFactory.Instance.CreateActivityVariant(step, DataType.String, "B", "y");
			Assert.Equal(2, ActivityVariantFactory.Instance.GetActivityVariantList(step).Count);
			// Drops both variables through one comma-terminated id list. The activity itself
			// survives.
			ActivityVariantFactory.Instance.DropActivityVariant(a.Id + "," + b.Id + ",");
			Assert.Empty(ActivityVariantFactory.Instance.GetActivityVariantList(step));
			Assert.True(ActivityFactory.Instance.Exists(step.Id));

			Guid service = Guid.NewGuid();
			// Service variables hang off a service id rather than a process. One created here may
			// be updated, and it is gone after the drop.
			ProcessServiceVariant own = ProcessServiceVariantFactory.Instance.CreateProcessServiceVariant(service, DataType.Employee, "Deputy", null);
			Assert.True(ProcessServiceVariantFactory.Instance.ExistsVariant("Deputy", service));
			Assert.True(ProcessServiceVariantFactory.Instance.IsAllowUpdate(own.Id));
			ProcessServiceVariantFactory.Instance.DropProcessServiceVariant(own.Id);
			Assert.Null(ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(own.Id));

			// Registering an owner links the service to the process. A variable built from an XML
			// node for the process then takes that service as its ServiceID and is found again by
			// process and name.
			ProcessOwnerFactory.Instance.CreateProcessOwner(service, process.Id, Guid.NewGuid(), 14);
			XmlDocument node = new XmlDocument();
			node.LoadXml("<Variant><Name>Approver</Name><DataType>14</DataType><DefaultValue /></Variant>");
			ProcessServiceVariant fromXml = ProcessServiceVariantFactory.Instance.CreateProcessServiceVariant(process, node.DocumentElement);
			Assert.Equal(service, fromXml.ServiceID);
			Assert.Equal(fromXml.Id, ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(process, "Approver").Id);
			// This overload takes a connection string and the process id as text. The variable
			// still records the process id.
			ProcessVariant elsewhere = ProcessVariantFactory.Instance.CreateProcessVariant(DbUtils.ConnectionString, process.Id.ToString(), DataType.Position, "Where", null, null, "");
			Assert.Equal(process.Id, elsewhere.ProcessId);
		}

		[Fact]
		public void DEF7_CloneServiceVariablesFromTheTemplateServiceOfTheHandler()
		{
			string name = Unique("v");
			// The row goes under a fixed service id, with IsAllowChange 0 and a unique name so it
			// can be picked out of a shared table.
			DbUtils.RunCommand("INSERT INTO Wf_serviceVariants (Id, ServiceID, Name, DataType, IsAllowChange) VALUES (?, ?, ?, 13, 0)",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", new Guid("F0BE0253-9325-49BD-810F-7D81A5FAFD55")),
				DbUtils.MakeNVarCharInParam("", name, 50));
			Guid service = Guid.NewGuid(), other = Guid.NewGuid();

			// Cloning for the WorkflowAudit handler type copies that service's rows to the new
			// service, and the copy refuses updates. For the value 99, the other service gets no
			// rows.
			ProcessServiceVariantFactory.Instance.CloneProcessServiceVariant(service, (int)CoreModuleSelfHandlerType.WorkflowAudit);
			ProcessServiceVariantFactory.Instance.CloneProcessServiceVariant(other, 99);

			DataRow copy = ProcessServiceVariantFactory.Instance.GetProcessServiceVariantList(service).Select("Name = '" + name + "'").Single();
			Assert.False(ProcessServiceVariantFactory.Instance.IsAllowUpdate(DbUtils.GetGuidValue(copy["Id"])));
			Assert.Equal(0, ProcessServiceVariantFactory.Instance.GetProcessServiceVariantList(other).Rows.Count);
		}

		[Fact]
		public void DEF8_MessageTemplateOfAnActivity()
		{
			Process process = ProcessFactory.Instance.CreateProcess(Description(Unique("tpl-")), true);
			Activity apply = process.GetActivity("Apply");

			// A template created by activity id is seen when the activity is read through the
			// process again. Approve keeps the template from the description.
			WorkItemTemplateFactory.Instance.CreateWorkItemTemplate(apply.Id, "New request", "Please look");

			Assert.Equal("Please look", process.GetActivity("Apply").WorkItemTemplate.Content);
			Assert.Equal("Please approve", process.GetActivity("Approve").WorkItemTemplate.Subject);
			WorkItemTemplateFactory.Instance.DropWorkItemTemplate(apply);
			Assert.Null(WorkItemTemplateFactory.Instance.GetWorkItemTemplate(apply));
		}

		[Fact]
		public void DEF9_TestReleaseNewVersionCloneAndDrop()
		{
			Process process = ProcessFactory.Instance.CreateProcess(Description(Unique("life-")), true);
			Activity apply = process.GetActivity("Apply");
			// Approve gets a second participant whose description names Apply by id, to check that
			// the copy points it at its own Apply.
			process.GetActivity("Approve").AddParticipant(process.Participants.Cast<Participant>().Single(p => p.Name == "Applicant").Id, apply.Id + ",activity");

			Process copy = null;
			// CopyTo fills copy with a new version: a new id, version 2, under revision, with the
			// original first in OldVersions.
			process.CopyTo(ref copy);

			Assert.NotEqual(process.Id, copy.Id);
			Assert.Equal(2, copy.Version);
			Assert.Equal(PublicationStatus.UnderRevision, copy.PublicationStatus);
			Assert.Equal(process.Id, ((Process)copy.OldVersions[0]).Id);
			// The exports must match once the version changes from 1 to 2 and the copy's header
			// id, the only id Comparable keeps, is replaced by the original's.
			Assert.Equal(Comparable(process.ToXml()).Replace("<Version>1<", "<Version>2<"), Comparable(copy.ToXml()).Replace(copy.Id.ToString(), process.Id.ToString()));
			Activity copiedApply = copy.GetActivity("Apply");
			Assert.Equal("Apply", copy.StartActivity.Name);
			Assert.Contains(copy.GetActivity("Approve").Participants.Cast<Participant>(), p => p.GetDescriptionInfo(copy.GetActivity("Approve")) == copiedApply.Id + ",activity");
			Assert.Equal(process.Transitions[0].Conditions[0].ValidateExpress, copy.Transitions[0].Conditions[0].ValidateExpress);

			// The original moves to under test and is then released from a fresh load. Both status
			// readers report the stored value.
			process.SetUnaderTest();
			Assert.Equal(PublicationStatus.UnderTest, ProcessFactory.Instance.GetPublicationStatus(process.Id));
			Assert.True(ProcessFactory.Instance.GetProcess(process.Id).Release());
			Assert.Equal(PublicationStatus.Released, ProcessFactory.Instance.GetProcessStatus(process.Id));
			// Dropping the copy also removes its activities.
			copy.Drop();
			Assert.Null(ProcessFactory.Instance.GetProcess(copy.Id));
			Assert.Null(ActivityFactory.Instance.GetActivity(copiedApply.Id));
		}

		[Fact]
		public void DEF9_ReleaseWithoutStartActivityIsRefused()
		{
			Process process = NewProcess();
			// An empty process has no start activity, so it is invalid. Release returns false and
			// the stored status stays under revision.
			Assert.False(process.IsValidate);
			Assert.False(process.Release());
			Assert.Equal(PublicationStatus.UnderRevision, ProcessFactory.Instance.GetPublicationStatus(process.Id));
		}

		[Fact]
		public void DEF10_Packages()
		{
			WorkflowEnactmentServiceProvider provider = new WorkflowEnactmentServiceProvider();
			string name = Unique("pkg-");
			Package package = provider.CreatePackage(name, "a package");
			// The process is created inside the package and comes back cross-company, as asserted
			// below.
			Process process = ProcessFactory.Instance.CreateProcess(package, null, "inside", "", 1, true, null);

			Assert.True(provider.ExistPackage(name));
			Assert.Equal(package.Id, provider.GetPackage(name).Id);
			Assert.Contains(PackageFactory.Instance.GetPackageList().Cast<Package>(), p => p.Id == package.Id);
			Assert.Equal(process.Id, package.GetProcess("inside").Id);
			Assert.True(process.IsCrossCompany);
			// Package names are unique, so a second package with this name throws
			// WorkflowException.
			Assert.Throws<WorkflowException>(() => provider.CreatePackage(name, "again"));

			// RemovePackage sets the caller's variable to null through ref and takes the package's
			// processes with it.
			provider.RemovePackage(ref package);
			Assert.Null(package);
			Assert.False(provider.ExistPackage(name));
			Assert.Null(ProcessFactory.Instance.GetProcess(process.Id));
		}

		[Fact]
		public void DEF11_ProcessCategories()
		{
			Process process = NewProcess();
			// Membership is seen from both sides: the category lists the process and the process
			// lists the category, until RemoveProcess empties it. The built-in appraisal and
			// training categories are present without being created here.
			ProcessCategory category = ProcessCategoryFactory.Instance.CreateCategory(Unique("cat-"), "some processes");
			category.AddProcess(process);

			Assert.Contains(ProcessCategoryFactory.Instance.GetProcessCategoryList(process).Cast<ProcessCategory>(), c => c.Id == category.Id);
			Assert.Equal(process.Id, ((Process)ProcessFactory.Instance.GetProcessList(category)[0]).Id);
			Assert.Equal(category.Name, ProcessCategoryFactory.Instance.GetProcessCategory(category.Name).Name);
			category.RemoveProcess(process);
			Assert.Empty(ProcessFactory.Instance.GetProcessList(category));
			ProcessCategoryFactory.Instance.DropCategory(category);
			Assert.Null(ProcessCategoryFactory.Instance.GetProcessCategory(category.Id));
			Assert.NotNull(ProcessCategoryFactory.Instance.AppraiseCategory);
			Assert.NotNull(ProcessCategoryFactory.Instance.TrainningCategory);
		}

		[Fact]
		public void DEF11_RecruitProcessHasOneActivityMoreThanTheLevel()
		{
			Process interview = ProcessFactory.Instance.CreateProcess(Description(Unique("interview-")), true);
			// With a two-activity process in the recruitment category, GetRecruitProcess(1)
			// returns a process with two activities, one more than the level passed, and that
			// process is in the recruitment category.
			ProcessCategoryFactory.Instance.AddProcessToCategory(ProcessCategoryFactory.Instance.RecruiteCategory.Id, interview.Id);

			Process found = new WorkflowEnactmentServiceProvider().GetRecruitProcess(1);

			Assert.Equal(2, found.Activities.Count);
			Assert.Contains(ProcessCategoryFactory.Instance.GetProcessCategoryList(found).Cast<ProcessCategory>(),
				c => c.Id == ProcessCategoryFactory.Instance.RecruiteCategory.Id);
		}

		[Fact]
		public void DEF12_ProcessOwners()
		{
			PeopleTests.Org org = PeopleTests.MakeOrg();
			Process process = NewProcess();
			Guid service = Guid.NewGuid();
			ProcessOwnerFactory owners = ProcessOwnerFactory.Instance;
			// Two type 13 owners are registered: org.Carl, and an id with no person behind it.
			// Only Carl's row is listed, named with the org tag and starting with his positions,
			// and one owner row remains for the process.
			owners.CreateProcessOwner(service, process.Id, org.Carl, 13);
			owners.CreateProcessOwner(service, process.Id, Guid.NewGuid(), 13);

			DataRow carl = owners.GetProcessOwnerTypeList(process.Id, "13").Rows.Cast<DataRow>().Single();
			Assert.Equal("Carl " + org.Tag, carl["name"]);
			Assert.StartsWith("Clerk,Auditor", (string)carl["position"]);
			Assert.Single(owners.GetProcessOwner(process.Id).Rows);
			Assert.True(owners.IsInOtherProcess(org.Carl, "13", service));

			// Moves every owner of the process to type 14, so Carl no longer counts as a type 13
			// owner of another process in the service.
			owners.UpdateProcessOwnerType("14", process.Id);
			Assert.Equal(14, new ProcessOwner(owners.GetProcessOwnerType(process.Id).Rows[0]).OwnerType);
			Assert.False(owners.IsInOtherProcess(org.Carl, "13", service));
			// Once the last owner is removed, GetProcessOwner returns null, not an empty table.
			owners.DeleteProcessOwner(org.Carl, service);
			Assert.Null(owners.GetProcessOwner(process.Id));

			// A position owner's row names the position. Its positionOwner column wraps the holder
			// as "( Max " plus the tag plus " ) ".
			owners.CreateProcessOwner(service, process.Id, org.Manager, 14);
			DataRow manager = owners.GetProcessOwnerTypeList(process.Id, "").Rows[0];
			Assert.Equal("Manager", manager["position"]);
			Assert.Equal("( Max " + org.Tag + " ) ", manager["positionOwner"]);

			// job owners: one whose job is gone is passed over and pruned, the current one named
			Process byJob = NewProcess();
			Guid job = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO ORG_Job (ID, Name) VALUES (?, 'Accountant')", DbUtils.MakeGuidInParam("", job));
			owners.CreateProcessOwner(service, byJob.Id, job, 16);
			owners.CreateProcessOwner(service, byJob.Id, Guid.NewGuid(), 16);
			Assert.Equal("Accountant", owners.GetProcessOwnerTypeList(byJob.Id, "16").Rows.Cast<DataRow>().Single()["job"]);
			Assert.Single(owners.GetProcessOwner(byJob.Id).Rows);
		}

		[Fact]
		public void DEF13_ProcessDataRangesPerOwner()
		{
			PeopleTests.Org org = PeopleTests.MakeOrg();
			DbUtils.RunCommand("UPDATE ORG_Unit SET StatusID = 1 WHERE ID IN (?, ?)", DbUtils.MakeGuidInParam("", org.Company), DbUtils.MakeGuidInParam("", org.Dept));
			Guid process = NewProcess().Id;
			// The department code extends the company code: "C" plus the tag, then ".01".
			string company = "C" + org.Tag, dept = company + ".01";

			// Three kinds of owner get ranges: org.Carl as type 13 with department and company,
			// the Auditor position as type 14 with the department, and the department unit as type
			// 15 with both. Each lookup returns one code. Carl gets the company, Ann through
			// Auditor gets the department, and Max through Manager gets the company.
			WorkflowRightRange.SetProcessRange(process, org.Carl, 13, new[] { org.Dept.ToString(), org.Company.ToString() });
			WorkflowRightRange.SetProcessRange(process, org.Auditor, 14, new[] { org.Dept.ToString() });
			WorkflowRightRange.SetProcessRange(process, org.Dept, 15, new[] { org.Company.ToString(), org.Dept.ToString() });

			Assert.Equal(company, WorkflowRightRange.GetProcessRange(org.Carl, org.Clerk, process));
			Assert.Equal(dept, WorkflowRightRange.GetProcessRange(org.Ann, org.Auditor, process));
			Assert.Equal(company, WorkflowRightRange.GetProcessRange(org.Max, org.Manager, process));
			Assert.Equal(2, WorkflowRightRange.GetRangesOfAll(process, org.Carl).Rows.Count);
			Guid other = Guid.NewGuid();
			// The other unit's code starts with "X", so it does not extend the company code. Ann's
			// type 13 range then lists two detail rows, one per unit.
			DbUtils.RunCommand("INSERT INTO ORG_Unit (ID, Code, Name, StatusID) VALUES (?, ?, 'other', 1)", DbUtils.MakeGuidInParam("", other), DbUtils.MakeNVarCharInParam("", "X" + company, 50));
			WorkflowRightRange.SetProcessRange(process, org.Ann, 13, new[] { org.Company.ToString(), other.ToString() });
			Assert.Equal(2, WorkflowRightRange.GetDetailProcessRangeCode(org.Ann, process, 13).Rows.Count);

			// A range saved through the object for org.Max as type 13 decides his lookup: first
			// the department, then the company after a second Save.
			WorkflowRightRange own = new WorkflowRightRange();
			own.ProcessID = process;
			own.OwnerID = org.Max;
			own.OwnerType = 13;
			own.Range = org.Dept;
			own.Save();
			Assert.Equal(dept, WorkflowRightRange.GetProcessRange(org.Max, org.Manager, process));
			own.Range = org.Company;
			own.Save();
			Assert.Equal(company, WorkflowRightRange.GetProcessRange(org.Max, org.Manager, process));
			// The stored row is loaded, saved again in a transaction and then deleted by id,
			// leaving no range for Max.
			WorkflowRightRange stored = new WorkflowRightRange(WorkflowRightRange.GetRangeByProcessAndOwner(process, org.Max).Rows[0]);
			stored.Range = org.Company;
			stored.SaveWithTrans();
			Assert.Equal(company, WorkflowRightRange.GetProcessRange(org.Max, org.Manager, process));
			new WorkflowRightRange(stored.ID).Delete();
			Assert.Equal(0, WorkflowRightRange.GetRangeByProcessAndOwner(process, org.Max).Rows.Count);

			// With Carl's own range gone, asking for Carl through the Auditor position returns
			// that position's range, the department. Deleting every range of the process then
			// leaves an empty string.
			WorkflowRightRange.DeleteProcessRange(process, org.Carl, 13);
			Assert.Equal(dept, WorkflowRightRange.GetProcessRange(org.Carl, org.Auditor, process));
			WorkflowRightRange.DeleteProcessRange(process);
			Assert.Equal("", WorkflowRightRange.GetProcessRange(org.Ann, org.Auditor, process));
		}

		[Fact]
		public void DEF14_ReceiversOfTheEndOfProcessMessage()
		{
			PeopleTests.Org org = PeopleTests.MakeOrg();
			// The process id is a fresh Guid with no stored process behind it, yet records can be
			// created and listed against it.
			Guid process = Guid.NewGuid();
			Guid toCarl = ProcessOverReceiver.CreateRecord(process, org.Carl, ReceiverTypes.employee, Conditions.Agree);
			// The trailing 1 comes back as IsCanView. A position receiver resolves to the user
			// holding the position, here org.MaxUser. An employee receiver resolves to that
			// employee's user.
			Guid toManagers = ProcessOverReceiver.CreateRecord(process, org.Manager, ReceiverTypes.position, Conditions.NoAgree, 1);

			Assert.True(ProcessOverReceiver.RecordIsExistX(process, org.Carl));
			ProcessOverReceiver managers = ProcessOverReceiver.GetInstance(toManagers);
			Assert.Equal(ReceiverTypes.position, managers.Type);
			Assert.Equal(Conditions.NoAgree, managers.Condition);
			Assert.Equal(1, managers.IsCanView);
			Assert.Equal(org.MaxUser, managers.Recievers.Cast<Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User>().Single().ID);
			Assert.Equal(org.CarlUser, ProcessOverReceiver.GetInstance(toCarl).Recievers.Cast<Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User>().Single().ID);
			Assert.Equal(2, ProcessOverReceiver.ListReceiversOfProcess(process).Count);
			// Filtering by Agree and All returns only the record for Carl, not the NoAgree one.
			Assert.Equal(toCarl, ((ProcessOverReceiver)ProcessOverReceiver.ListReceiversOfProcess(process, Conditions.Agree, Conditions.All).Cast<object>().Single()).ID);

			ProcessOverReceiver.DeleteRecord(toCarl);
			Assert.False(ProcessOverReceiver.RecordIsExistX(process, org.Carl));
			// Records can be deleted by a list of ids, or all at once for a process.
			ProcessOverReceiver.DeleteAllRecord(new ArrayList { toManagers });
			Assert.Empty(ProcessOverReceiver.ListReceiversOfProcess(process));
			ProcessOverReceiver.CreateRecord(process, org.Ann, ReceiverTypes.employee, Conditions.All);
			ProcessOverReceiver.DeleteRecordOfProcess(process);
			Assert.Empty(ProcessOverReceiver.ListReceiversOfProcess(process));
		}

		[Fact]
		public void DEF15_LookUpDefinitions()
		{
			// Finds the same definitions by package and name, by name and version, by id, by name
			// pattern, and through their parts.
			string name = Unique("find-");
			Process process = ProcessFactory.Instance.CreateProcess(Description(name), true);
			Package global = PackageFactory.Instance.Global;
			Activity apply = ActivityFactory.Instance.GetActivity(process, "Apply");
			Activity approve = process.GetActivity("Approve");
			Participant manager = ParticipantFactory.Instance.GetParticipantList(approve)[0];

			Assert.Equal(process.Id, ProcessFactory.Instance.GetProcess(global, name).Id);
			Assert.Equal(process.Id, global.GetProcess(name, 1).Id);
			Assert.Equal(process.Id, Process.GetProcess(process.Id).Id);
			Assert.Single(ProcessFactory.Instance.GetProcessList(global, name));
			Assert.Single(ProcessFactory.Instance.GetProcessListInNameLike(name + "%"));
			// Ids are joined by commas. The empty entry between the two ids adds nothing, so two
			// processes come back.
			Assert.Equal(2, ProcessFactory.Instance.GetProcessList(process.Id + ",," + NewProcess().Id).Count);
			Assert.Equal(2, ProcessFactory.Instance.GetActivityNum(process.Id));
			Assert.Equal("Manager", manager.Name);
			// GetActivity finds the activity from one of its participants, and
			// GetActivityList(apply) gives the activity that follows Apply.
			Assert.Equal(approve.Id, ActivityFactory.Instance.GetActivity(manager).Id);
			Assert.Equal(approve.Id, ActivityFactory.Instance.GetActivityList(apply)[0].Id);
			Assert.Equal(2, ParticipantFactory.Instance.GetParticipantList(process).Count);
			Assert.Equal(apply.Id, TransitionFactory.Instance.GetPreTransitions(approve)[0].From.Id);
			Assert.Equal(approve.Id, TransitionFactory.Instance.GetPostTransitions(apply)[0].To.Id);
			Assert.Empty(TransitionFactory.Instance.GetBackTransitions(approve));
			// Across the two-step path from Apply to Approve the count is 2. Approve has no
			// outgoing transition and is an end activity, and Apply is the start.
			Assert.Equal(2, process.GetActivityCount(apply, approve));
			Assert.True(approve.IsEndActivity);
			Assert.True(apply.IsStartActivity);
		}
	}
}
