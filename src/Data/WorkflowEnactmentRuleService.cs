/*
 * Writes the workflow engine's definitions to the database: packages, processes, activities,
 * transitions, participants, variables, attributes, message templates, categories, services and
 * the owner links in HRMS_ServiceProcesses. Most single-row writes are one parameterized command;
 * deletes of several tables and the XML and clone paths go through InTransaction, so their rows
 * are written or removed together. XML enters through CreateProcess or UpdateProcess and reaches
 * ImportDefinition, which writes variables before participants, participants before activities and
 * activities before transitions, because later rows find earlier ones by id map or by name.
 * Deletes remove child rows first and the parent row last, and CloneProcess keeps maps from old to
 * new ids to rewire the copied rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Xml;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// Every write of the in-house engine's definitions (the Wf_* definition tables, process
	/// categories, service variables and process owners). Each create returns the new row's id,
	/// which the factories read back. Writes of several rows run in one transaction. The XML
	/// read here is the form Process.ToXml writes:
	/// &lt;Process&gt;&lt;Header&gt;Id, Name, Description, StartActivity (name), Responsible (participant name),
	/// PublicationStatus, IsCrossCompany, Version, Layout, [PackageId], Participant*, Variant*, Attributes&lt;/Header&gt;
	/// &lt;Body&gt;Activity* (with Attributes, WorkItemTemplate, Participant* by name), Transition* (From/To by
	/// activity name, Condition*)&lt;/Body&gt;&lt;/Process&gt;.
	/// </summary>
	public class WorkflowEnactmentRuleService
	{
		#region Services (written with the services)

		/// <summary>Points the owner's link for the service at another process.</summary>
		public void UpdateServiceProcess(Guid serviceId, Guid processId, Guid ownerId, int ownerType)
		{
			// All four keys must match, so only this owner's link for this service moves; with no
			// matching row the UPDATE changes nothing and no error is raised here.
			DbUtils.RunCommand("UPDATE HRMS_ServiceProcesses SET ProcessId = ? WHERE ServiceId = ? AND OwnerId = ? AND OwnerType = ?",
				DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("ServiceId", serviceId),
				DbUtils.MakeGuidInParam("OwnerId", ownerId), DbUtils.MakeInt32InParam("OwnerType", ownerType));
		}

		/// <summary>Links an owner (employee, position, unit or job) to the process it uses for the service.</summary>
		public void CreateServiceProcess(Guid serviceId, Guid processId, Guid ownerId, int ownerType)
		{
			// This inserts a new link row and does not look for an existing one first; to repoint
			// a link the owner already has, UpdateServiceProcess is the call.
			CreateProcessOwner(serviceId, processId, ownerId, ownerType);
		}

		public void UpdateService(Guid serviceId, string name, string desc)
		{
			// Only Name and Description change; HandlerID and the flags CreateService wrote stay
			// as they were.
			DbUtils.RunCommand("UPDATE HRMS_Services SET Name = ?, Description = ? WHERE Id = ?",
				DbUtils.MakeNVarCharInParam("Name", name, 50), DbUtils.MakeNVarCharInParam("Description", desc, 500),
				DbUtils.MakeGuidInParam("Id", serviceId));
		}

		/// <summary>
		/// A custom HR workflow service (FTopClassID 40, not built in, workflow in use) with the
		/// handler of that index; returns its new id.
		/// </summary>
		public Guid CreateService(string name, string desc, int handler)
		{
			// The id is made here rather than by the database so it can be returned without
			// reading the row back.
			Guid id = Guid.NewGuid();
			// IsBuildIn 0, IsUseWorkflow 1 and FTopClassID 40 are literals in the SQL; only name,
			// description and handler come from the caller.
			DbUtils.RunCommand("INSERT INTO HRMS_Services (Id, Name, Description, HandlerID, IsBuildIn, IsUseWorkflow, FTopClassID) VALUES (?, ?, ?, ?, 0, 1, 40)",
				DbUtils.MakeGuidInParam("Id", id), DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeNVarCharInParam("Description", desc, 500), DbUtils.MakeInt32InParam("HandlerID", handler));
			return id;
		}

		/// <summary>Drops the service with its process links and its variables.</summary>
		public void DropService(Guid iD)
		{
			// Process links and variables go before the service row, so no remaining row names a
			// service that no longer exists; the three deletes run without a transaction of their
			// own.
			DbUtils.RunCommand("DELETE FROM HRMS_ServiceProcesses WHERE ServiceId = ?", DbUtils.MakeGuidInParam("ServiceId", iD));
			DbUtils.RunCommand("DELETE FROM Wf_serviceVariants WHERE ServiceID = ?", DbUtils.MakeGuidInParam("ServiceID", iD));
			DbUtils.RunCommand("DELETE FROM HRMS_Services WHERE Id = ?", DbUtils.MakeGuidInParam("Id", iD));
		}

		/// <summary>Points every owner link of the old processes at the new process.</summary>
		public void UpdateProcess(Guid[] ids, Guid id)
		{
			// One UPDATE per old id. Example: ids {A, B} and id C leave every link that named A or
			// B pointing at C. An empty array writes nothing, and nothing here checks that C
			// exists.
			foreach (Guid oldId in ids)
			{
				DbUtils.RunCommand("UPDATE HRMS_ServiceProcesses SET ProcessId = ? WHERE ProcessId = ?",
					DbUtils.MakeGuidInParam("ProcessId", id), DbUtils.MakeGuidInParam("OldProcessId", oldId));
			}
		}

		/// <summary>Records an application of a service (its process instance, applicant and data row); returns its id.</summary>
		public Guid CreateServiceData(Guid procInstId, Guid serviceId, System.Guid applicantId, DateTime beginTime, string location, int status, Guid dataId)
		{
			// Made here so the caller gets the application's id back for later detail rows and
			// status updates.
			Guid id = Guid.NewGuid();
			// Location is sent with size 255; DataId links the application to its business data
			// row, which this method does not check.
			DbUtils.RunCommand("INSERT INTO HRMS_ServiceDatas_Main (Id, ProcInstId, ServiceId, ApplicantId, BeginTime, Location, Status, DataId) VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id), DbUtils.MakeGuidInParam("ProcInstId", procInstId),
				DbUtils.MakeGuidInParam("ServiceId", serviceId), DbUtils.MakeGuidInParam("ApplicantId", applicantId),
				DbUtils.MakeDateTimeInParam("BeginTime", beginTime), DbUtils.MakeNVarCharInParam("Location", location, 255),
				DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("DataId", dataId));
			return id;
		}

		/// <summary>Drops an application with its step details.</summary>
		public void DropServiceData(Guid serviceDataId)
		{
			// Details first, because they point at the main row through MainDataId; deleting the
			// main row first would leave them orphaned for a moment or fail on a constraint.
			DbUtils.RunCommand("DELETE FROM HRMS_ServiceDatas_Detail WHERE MainDataId = ?", DbUtils.MakeGuidInParam("MainDataId", serviceDataId));
			DbUtils.RunCommand("DELETE FROM HRMS_ServiceDatas_Main WHERE Id = ?", DbUtils.MakeGuidInParam("Id", serviceDataId));
		}

		/// <summary>Drops each application of a comma-separated id list.</summary>
		public void DropServiceData(string serviceDataIds)
		{
			// Ids come from WorkflowExecuteRuleService.SplitIds; each is dropped by its own pair
			// of deletes, with no transaction opened here, so a failure partway leaves the earlier
			// applications already gone.
			foreach (Guid id in WorkflowExecuteRuleService.SplitIds(serviceDataIds))
				DropServiceData(id);
		}

		public void SetServiceDataStatus(Guid id, int status)
		{
			// Only Status changes; the meaning of the status codes is decided by the callers.
			DbUtils.RunCommand("UPDATE HRMS_ServiceDatas_Main SET Status = ? WHERE Id = ?",
				DbUtils.MakeInt32InParam("Status", status), DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>Records one step of an application (the activity, who acted, the feedback); returns its id.</summary>
		public Guid CreateServiceDataDetail(Guid mainDataId, Guid nodeId, Guid actorId, int sequence, string feedback, int nodeStatus, string operationTable, Guid operationDataId)
		{
			// The step's id is made here and returned so UpdateServiceDataDetail and
			// DropServiceDataDetail can address it later.
			Guid id = Guid.NewGuid();
			// Feedback goes in as a text parameter without a size, OperationTable with size 100;
			// OperationRowId names the row of that table the step touched.
			DbUtils.RunCommand("INSERT INTO HRMS_ServiceDatas_Detail (Id, MainDataId, NodeId, ActorId, Sequence, Feedback, NodeStatus, OperationTable, OperationRowId) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id), DbUtils.MakeGuidInParam("MainDataId", mainDataId),
				DbUtils.MakeGuidInParam("NodeId", nodeId), DbUtils.MakeGuidInParam("ActorId", actorId),
				DbUtils.MakeInt32InParam("Sequence", sequence), DbUtils.MakeTextInParam("Feedback", feedback),
				DbUtils.MakeInt32InParam("NodeStatus", nodeStatus), DbUtils.MakeNVarCharInParam("OperationTable", operationTable, 100),
				DbUtils.MakeGuidInParam("OperationRowId", operationDataId));
			return id;
		}

		public void DropServiceDataDetail(Guid serviceDataDetailId)
		{
			// Drops one step only; the main application row and its other steps stay.
			DbUtils.RunCommand("DELETE FROM HRMS_ServiceDatas_Detail WHERE Id = ?", DbUtils.MakeGuidInParam("Id", serviceDataDetailId));
		}

		/// <summary>Drops each step detail of a comma-separated id list.</summary>
		public void DropServiceDataDetail(string serviceDataDetailIds)
		{
			// Same split-and-loop shape as DropServiceData(string), again without an enclosing
			// transaction.
			foreach (Guid id in WorkflowExecuteRuleService.SplitIds(serviceDataDetailIds))
				DropServiceDataDetail(id);
		}

		public void UpdateServiceDataDetail(Guid id, string feedback, int nodestatus, string operationTable, Guid operationRowId)
		{
			// The four listed columns are overwritten on every call; MainDataId, NodeId, ActorId
			// and Sequence are not touched.
			DbUtils.RunCommand("UPDATE HRMS_ServiceDatas_Detail SET Feedback = ?, NodeStatus = ?, OperationTable = ?, OperationRowId = ? WHERE Id = ?",
				DbUtils.MakeTextInParam("Feedback", feedback), DbUtils.MakeInt32InParam("NodeStatus", nodestatus),
				DbUtils.MakeNVarCharInParam("OperationTable", operationTable, 100), DbUtils.MakeGuidInParam("OperationRowId", operationRowId),
				DbUtils.MakeGuidInParam("Id", id));
		}
		#endregion

		#region Packages

		/// <summary>
		/// Creates just the package row; nothing here checks that the name is unused.
		/// </summary>
		public Guid CreateProcessPackage(string packageName, string packageDesc)
		{
			// The new package's id is returned so processes can be placed in it.
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_ProcessPackages (Id, Name, Description) VALUES (?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeNVarCharInParam("Name", packageName, 50),
				DbUtils.MakeNVarCharInParam("Description", packageDesc, 1000));
			return id;
		}

		/// <summary>Drops the package of that name with all its processes.</summary>
		public void DropProcessPackage(string packageName)
		{
			// The lookup runs before the transaction opens; if several packages carry the name,
			// all of them are dropped, and no match means nothing is deleted.
			DataTable table;
			DbUtils.RunSelectCommand("SELECT Id FROM Wf_ProcessPackages WHERE Name = ?", out table,
				DbUtils.MakeNVarCharInParam("Name", packageName, 50));
			// One transaction covers every matched package, so they go together or not at all.
			InTransaction(delegate
			{
				foreach (DataRow row in table.Rows)
				{
					// Id comes back through GetGuidValue before the package's processes and the
					// package row are dropped.
					DropPackageRows(DbUtils.GetGuidValue(row["Id"]));
				}
			});
		}

		/// <summary>Drops the package with all its processes.</summary>
		public void DropProcessPackage(Guid id)
		{
			// Same drop as by name, for one package id.
			InTransaction(delegate { DropPackageRows(id); });
		}

		private void DropPackageRows(Guid packageId)
		{
			// Processes go first so no process is left pointing at a missing package; the package
			// row is deleted last.
			DropPackageProcesses(packageId);
			DbUtils.RunCommand("DELETE FROM Wf_ProcessPackages WHERE Id = ?", DbUtils.MakeGuidInParam("Id", packageId));
		}

		#endregion

		#region Processes

		/// <summary>
		/// Single insert with no transaction; underRevision is stored as PublicationStatus, and an
		/// empty packageId or authorId becomes NULL through GuidOrNull.
		/// </summary>
		public Guid CreateProcess(Guid packageId, Guid authorId, string name, int underRevision, bool isCrossCompany, string description, int version, string layout)
		{
			// A fresh id on each call; the caller's own ids are never used for this overload.
			Guid id = Guid.NewGuid();
			InsertProcess(id, packageId, authorId, name, underRevision, isCrossCompany, description, version, layout);
			return id;
		}

		/// <summary>Defines a process from its XML description, keeping the ids the XML gives.</summary>
		public Guid CreateProcess(XmlDocument xmlDoc)
		{
			// false keeps the ids from the XML, so importing the same document twice reuses the
			// same process id.
			return CreateProcess(xmlDoc, false);
		}

		/// <summary>
		/// Defines a process from its XML description. With isUseNewID the process and everything
		/// in it get new ids; otherwise the ids the XML gives are kept (new ones only where an id is
		/// missing). A header without PackageId puts the process into the Global package.
		/// </summary>
		public Guid CreateProcess(XmlDocument xmlDoc, bool isUseNewID)
		{
			// body may be absent: ImportDefinition checks it for null and then writes only the
			// header's parts.
			XmlNode header = xmlDoc.SelectSingleNode("/Process/Header");
			XmlNode body = xmlDoc.SelectSingleNode("/Process/Body");
			// With isUseNewID the process gets a new id; otherwise the header's Id, or a new one
			// if it has none.
			Guid id = IdOf(header, isUseNewID);
			// A package given in the header is used as is; only its absence triggers the Global
			// lookup.
			Guid packageId = XmlUtils.GetGuid(header, "PackageId");
			if (packageId == Guid.Empty)
			{
				// The lookup of the package named Global runs before the transaction opens and
				// takes the first row it returns.
				packageId = DbUtils.GetGuidValue(DbUtils.RunScalarCommand(
					"SELECT Id FROM Wf_ProcessPackages WHERE Name = ?", DbUtils.MakeNVarCharInParam("Name", "Global", 50)));
			}
			InTransaction(delegate
			{
				// The author is Guid.Empty, which GuidOrNull stores as NULL; PublicationStatus and
				// Version come straight from the header.
				InsertProcess(id, packageId, Guid.Empty,
					XmlUtils.GetString(header, "Name"),
					XmlUtils.GetInt32(header, "PublicationStatus"),
					GetBool(header, "IsCrossCompany"),
					XmlUtils.GetString(header, "Description"),
					XmlUtils.GetInt32(header, "Version"),
					XmlUtils.GetString(header, "Layout"));
				// existing is null, so every activity of the body is inserted rather than updated.
				ImportDefinition(id, header, body, isUseNewID, null);
			});
			return id;
		}

		/// <summary>
		/// Replaces a process's definition by an XML description: name, description, layout and
		/// cross-company flag from the header; participants, variables, attributes and transitions
		/// anew; activities whose Id the XML names are updated in place (keeping their form and
		/// variables), the others created, and those the XML no longer has dropped. Package,
		/// version, author and publication status stay.
		/// </summary>
		public void UpdateProcess(Guid id, XmlDocument xmlDoc)
		{
			// body may be absent; then kept stays empty and every activity of the process is
			// dropped below.
			XmlNode header = xmlDoc.SelectSingleNode("/Process/Header");
			XmlNode body = xmlDoc.SelectSingleNode("/Process/Body");
			InTransaction(delegate
			{
				// StartActivityId and ResponsibleId are cleared first because their targets are
				// about to be deleted or rewritten; ImportDefinition sets them again by name, and
				// a header without them leaves them NULL.
				DbUtils.RunCommand(@"UPDATE Wf_Processes SET Name = ?, Description = ?, IsCrossCompany = ?, Layout = ?,
					StartActivityId = NULL, ResponsibleId = NULL WHERE Id = ?",
					DbUtils.MakeNVarCharInParam("Name", XmlUtils.GetString(header, "Name"), 50),
					DbUtils.MakeNVarCharInParam("Description", XmlUtils.GetString(header, "Description"), 1000),
					DbUtils.MakeBitInParam("IsCrossCompany", GetBool(header, "IsCrossCompany")),
					DbUtils.MakeLongVarWCharInParam("Layout", XmlUtils.GetString(header, "Layout")),
					DbUtils.MakeGuidInParam("Id", id));
				// Removes transitions, participants, variables and attributes, but the
				// Wf_Activities rows stay, with their FormId and Wf_ActivityVaraints rows, so kept
				// activities lose nothing the XML does not hold.
				DropProcessParts(id);

				// Collects the activity ids the XML names; these are the activities that survive
				// the update.
				HashSet<Guid> kept = new HashSet<Guid>();
				if (body != null)
				{
					// Only Activity elements directly under Body count; nested ones are not looked
					// at.
					foreach (XmlNode node in body.SelectNodes("Activity"))
					{
						// A HashSet, so an id named twice in the XML still counts once.
						kept.Add(XmlUtils.GetGuid(node, "Id"));
					}
				}
				// existing will hold the database activities that the XML also names; only these
				// are updated in place.
				HashSet<Guid> existing = new HashSet<Guid>();
				// Example: the database has A and B, the XML names A and C. A goes into existing
				// and is updated, B is dropped, and C is inserted with its XML id.
				foreach (Guid activityId in Ids("SELECT Id FROM Wf_Activities WHERE ProcessId = ?", id))
				{
					if (kept.Contains(activityId))
					{
						existing.Add(activityId);
					}
					else
					{
						// Drops the activity with its transitions, participant links, attributes,
						// variables and template.
						DropActivityRows(id, activityId);
					}
				}
				// useNewIds is false so the XML ids are kept, which is what lets the update branch
				// of CreateActivity find the kept activities.
				ImportDefinition(id, header, body, false, existing);
			});
		}

		/// <summary>Drops the process with its whole definition, category memberships and owners.</summary>
		public void DropProcess(Guid processId)
		{
			// The whole cascade in DropProcessRows runs in one transaction, so a failed delete
			// leaves the process as it was.
			InTransaction(delegate { DropProcessRows(processId); });
		}

		public void DropPackageAllProcess(Guid id)
		{
			// The package row itself stays; only its processes and their rows are dropped.
			InTransaction(delegate { DropPackageProcesses(id); });
		}

		/// <summary>
		/// Copies the process as the next version of its name in its package (UnderRevision, created
		/// now): activities with their forms, attributes, variables, templates and participants,
		/// transitions with their conditions, participants, process variables and attributes, and
		/// category memberships. Activity references in participant descriptions follow the copy.
		/// </summary>
		public Guid CloneProcess(Guid id)
		{
			// Made before the transaction so the delegate can use it and the method can return it.
			Guid copyId = Guid.NewGuid();
			InTransaction(delegate
			{
				// All reads of the source happen inside the same transaction as the writes of the
				// copy.
				DataTable process = Select("SELECT * FROM Wf_Processes WHERE Id = ?", id);
				if (process.Rows.Count == 0)
				{
					// Thrown before anything is written, so a missing source leaves no partial
					// copy behind.
					throw new ArgumentException("No process with id " + id);
				}
				DataRow p = process.Rows[0];
				// The next version is one above the highest version with this package and name,
				// not above the source's own. Example: versions 1, 2 and 3 exist and version 2 is
				// cloned; the copy gets 4.
				int version = DbUtils.GetInt32Value(DbUtils.RunScalarCommand(
					"SELECT MAX(Version) FROM Wf_Processes WHERE PackageId = ? AND Name = ?",
					DbUtils.MakeGuidInParam("PackageId", DbUtils.GetGuidValue(p["PackageId"])),
					DbUtils.MakeNVarCharInParam("Name", DbUtils.GetStringValue(p["Name"]), 50))) + 1;
				// PublicationStatus 0 is passed for the copy; IsCrossCompany is read as an integer
				// and any non-zero value counts as true.
				InsertProcess(copyId, DbUtils.GetGuidValue(p["PackageId"]), DbUtils.GetGuidValue(p["AuthorId"]),
					DbUtils.GetStringValue(p["Name"]), 0, DbUtils.GetInt32Value(p["IsCrossCompany"]) != 0,
					DbUtils.GetStringValue(p["Description"]), version, DbUtils.GetStringValue(p["Layout"]));
				// InsertProcess writes neither FormId nor DataSchema, so they are copied here; an
				// empty FormId is stored as NULL.
				DbUtils.RunCommand("UPDATE Wf_Processes SET FormId = ?, DataSchema = ? WHERE Id = ?",
					GuidOrNull("FormId", DbUtils.GetGuidValue(p["FormId"])),
					DbUtils.MakeLongVarWCharInParam("DataSchema", DbUtils.GetValue(p["DataSchema"]) as string),
					DbUtils.MakeGuidInParam("Id", copyId));

				// Maps each source activity id to its copy's id; transitions, participant links
				// and the start activity are rewired through it.
				Dictionary<Guid, Guid> activities = new Dictionary<Guid, Guid>();
				foreach (DataRow a in Select("SELECT * FROM Wf_Activities WHERE ProcessId = ?", id).Rows)
				{
					Guid from = DbUtils.GetGuidValue(a["Id"]);
					// Every copied activity gets a new id; the source's columns are read one by
					// one, so a column added to Wf_Activities is not copied unless named here.
					Guid to = InsertActivity(Guid.NewGuid(), copyId, DbUtils.GetInt32Value(a["StartMode"]), DbUtils.GetInt32Value(a["FinishMode"]),
						DbUtils.GetInt32Value(a["ActivityType"]), DbUtils.GetInt32Value(a["InstanceMode"]), DbUtils.GetStringValue(a["Name"]),
						DbUtils.GetInt32Value(a["Duration"]), DbUtils.GetInt32Value(a["DurationUnit"]), DbUtils.GetInt32Value(a["Priority"]),
						DbUtils.GetStringValue(a["Layout"]), DbUtils.GetStringValue(a["Description"]));
					// The activity's form is copied separately because InsertActivity does not
					// write FormId.
					SetActivityForm(copyId, to, DbUtils.GetGuidValue(a["FormId"]));
					activities.Add(from, to);
				}

				// Variables are copied before participants so VariantFollowing can redirect
				// process-variable participants to the copied variables.
				Dictionary<Guid, Guid> variants = new Dictionary<Guid, Guid>();
				foreach (DataRow v in Select("SELECT * FROM Wf_ProcesseVariants WHERE ProcessId = ?", id).Rows)
				{
					// Written through DbUtils.ConnectionString; the map goes from the old variable
					// id to the new one.
					variants[DbUtils.GetGuidValue(v["Id"])] = InsertProcessVariant(DbUtils.ConnectionString, Guid.NewGuid(), copyId, DbUtils.GetInt32Value(v["DataType"]), DbUtils.GetStringValue(v["Name"]),
						DbUtils.GetValue(v["Name_CHT"]) as string, DbUtils.GetValue(v["Name_EN"]) as string, DbUtils.GetValue(v["DefaultValue"]) as string);
				}

				// Maps old participant ids to the new ones for the activity links and the
				// responsible below.
				Dictionary<Guid, Guid> participants = new Dictionary<Guid, Guid>();
				foreach (DataRow r in Select("SELECT * FROM Wf_Participants WHERE ProcessId = ?", id).Rows)
				{
					Guid to = Guid.NewGuid();
					// Name_CHT and Name_EN are read with as string, so a NULL in the database
					// stays null in the copy.
					InsertParticipant(to, copyId, VariantFollowing(DbUtils.GetGuidValue(r["ParticipantId"]), DbUtils.GetInt32Value(r["ParticipantType"]), variants), DbUtils.GetInt32Value(r["ParticipantType"]),
						DbUtils.GetStringValue(r["Name"]), DbUtils.GetValue(r["Name_CHT"]) as string, DbUtils.GetValue(r["Name_EN"]) as string,
						DbUtils.GetStringValue(r["Description"]));
					participants.Add(DbUtils.GetGuidValue(r["Id"]), to);
				}

				// Process attributes are copied as they are, with key, value text and DataType.
				foreach (DataRow r in Select("SELECT * FROM Wf_ProcessAttributes WHERE ProcessId = ?", id).Rows)
				{
					AddProcessAttribute(copyId, DbUtils.GetStringValue(r["AttributeKey"]), DbUtils.GetValue(r["AttributeValue"]) as string, DbUtils.GetInt32Value(r["DataType"]));
				}
				// The copy joins the same categories as the source.
				foreach (DataRow r in Select("SELECT CategoryId FROM Wf_ProcessGagoryMembers WHERE ProcessId = ?", id).Rows)
				{
					AddProcessToCategory(DbUtils.GetGuidValue(r["CategoryId"]), copyId);
				}

				// Per-activity rows are copied after the activity map is complete, so participant
				// descriptions can name any copied activity.
				foreach (KeyValuePair<Guid, Guid> a in activities)
				{
					// Two Guid parameters are bound in order: the process id to the first marker,
					// the activity id to the second.
					foreach (DataRow r in Select("SELECT * FROM Wf_ActivityAttributes WHERE ProcessId = ? AND ActivityId = ?", id, a.Key).Rows)
					{
						AddActivityAttribute(copyId, a.Value, DbUtils.GetStringValue(r["AttributeKey"]), DbUtils.GetValue(r["AttributeValue"]) as string, DbUtils.GetInt32Value(r["DataType"]));
					}
					// Activity variables get new ids and point at the copied activity.
					foreach (DataRow v in Select("SELECT * FROM Wf_ActivityVaraints WHERE ActivityId = ?", a.Key).Rows)
					{
						InsertActivityVariant(Guid.NewGuid(), a.Value, DbUtils.GetInt32Value(v["DataType"]), DbUtils.GetStringValue(v["Name"]),
							DbUtils.GetValue(v["Name_CHT"]) as string, DbUtils.GetValue(v["Name_EN"]) as string, DbUtils.GetValue(v["DefaultValue"]) as string);
					}
					// Message templates likewise get new ids under the copied activity.
					foreach (DataRow t in Select("SELECT * FROM Wf_WorkItemTemplates WHERE ActivityId = ?", a.Key).Rows)
					{
						InsertWorkItemTemplate(Guid.NewGuid(), a.Value, DbUtils.GetStringValue(t["Subject"]), DbUtils.GetValue(t["Content"]) as string);
					}
					foreach (DataRow r in Select("SELECT * FROM Wf_ActivityParticipants WHERE ProcessId = ? AND ActivityId = ?", id, a.Key).Rows)
					{
						Guid participant;
						// A link whose participant is not among the source process's participants
						// is skipped rather than copied with a dangling id.
						if (participants.TryGetValue(DbUtils.GetGuidValue(r["ParticipantId"]), out participant))
						{
							// A description that begins with a copied activity's id is rewritten
							// to name the copy; other descriptions stay.
							AddParticipantToActivity(copyId, a.Value, participant, ActivityReferenceFollowing(DbUtils.GetValue(r["Description"]) as string, activities));
						}
					}
				}

				foreach (DataRow t in Select("SELECT * FROM Wf_Transitions WHERE ProcessId = ?", id).Rows)
				{
					Guid from, to;
					// A transition is copied only when both ends are activities of the copy;
					// otherwise it and its conditions are left out.
					if (!activities.TryGetValue(DbUtils.GetGuidValue(t["FromActivityId"]), out from)
						|| !activities.TryGetValue(DbUtils.GetGuidValue(t["ToActivityId"]), out to))
					{
						continue;
					}
					Guid transition = InsertTransition(Guid.NewGuid(), from, to, copyId, DbUtils.GetStringValue(t["Name"]),
						DbUtils.GetStringValue(t["Layout"]), DbUtils.GetStringValue(t["Description"]), DbUtils.GetInt32Value(t["IsBackTransition"]) != 0);
					// Conditions are found by the source transition's id and attached to the new
					// transition.
					foreach (DataRow c in Select("SELECT * FROM Wf_TransitionConditions WHERE TransitionId = ?", DbUtils.GetGuidValue(t["Id"])).Rows)
					{
						InsertCondition(Guid.NewGuid(), transition, DbUtils.GetStringValue(c["Name"]), DbUtils.GetValue(c["ValidateExpress"]) as string);
					}
				}

				// Start activity and responsible are set last, because only now do the copied
				// activities and participants exist.
				Guid start;
				// If the source had no start activity or it pointed outside the process, the
				// copy's start activity is left unset.
				if (activities.TryGetValue(DbUtils.GetGuidValue(p["StartActivityId"]), out start))
				{
					SetProcessStartActivity(copyId, start);
				}
				Guid responsible;
				// The responsible is carried over only when it maps to a copied participant.
				if (participants.TryGetValue(DbUtils.GetGuidValue(p["ResponsibleId"]), out responsible))
				{
					SetProcessResponsible(copyId, responsible);
				}
			});
			return copyId;
		}

		public void ChangeProcessPulicationsStatus(Guid id, int status)
		{
			// Writes the status code as given; no checking against the current status happens
			// here.
			DbUtils.RunCommand("UPDATE Wf_Processes SET PublicationStatus = ? WHERE Id = ?",
				DbUtils.MakeInt32InParam("PublicationStatus", status),
				DbUtils.MakeGuidInParam("Id", id));
		}

		public void SetProcessForm(Guid processId, System.Guid formId)
		{
			// Guid.Empty clears the form, since GuidOrNull turns it into NULL.
			DbUtils.RunCommand("UPDATE Wf_Processes SET FormId = ? WHERE Id = ?", GuidOrNull("FormId", formId), DbUtils.MakeGuidInParam("Id", processId));
		}

		/// <summary>responsibleId is a participant of the process.</summary>
		public void SetProcessResponsible(Guid id, Guid responsibleId)
		{
			// As with the form, Guid.Empty clears the responsible; nothing here checks that the id
			// is a participant of the process.
			DbUtils.RunCommand("UPDATE Wf_Processes SET ResponsibleId = ? WHERE Id = ?", GuidOrNull("ResponsibleId", responsibleId), DbUtils.MakeGuidInParam("Id", id));
		}

		public void SetProcessStartActivity(Guid processId, Guid startActivityId)
		{
			// Guid.Empty clears the start activity; ImportDefinition and CloneProcess set it by
			// name or by map.
			DbUtils.RunCommand("UPDATE Wf_Processes SET StartActivityId = ? WHERE Id = ?", GuidOrNull("StartActivityId", startActivityId), DbUtils.MakeGuidInParam("Id", processId));
		}

		private void InsertProcess(Guid id, Guid packageId, Guid authorId, string name, int status, bool isCrossCompany, string description, int version, string layout)
		{
			// StartActivityId, ResponsibleId, FormId and DataSchema are not written here; callers
			// set them afterwards. CreationTime is the application server's local clock.
			DbUtils.RunCommand(@"INSERT INTO Wf_Processes
				(Id, PackageId, AuthorId, Name, PublicationStatus, IsCrossCompany, Description, Version, Layout, CreationTime)
				VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				GuidOrNull("PackageId", packageId),
				GuidOrNull("AuthorId", authorId),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeInt32InParam("PublicationStatus", status),
				DbUtils.MakeBitInParam("IsCrossCompany", isCrossCompany),
				DbUtils.MakeNVarCharInParam("Description", description, 1000),
				DbUtils.MakeInt32InParam("Version", version),
				DbUtils.MakeLongVarWCharInParam("Layout", layout),
				DbUtils.MakeDateTimeInParam("CreationTime", DateTime.Now));
		}

		/// <summary>
		/// Drops the processes of a package without opening a transaction; its callers run it
		/// inside one.
		/// </summary>
		private void DropPackageProcesses(Guid packageId)
		{
			// The ids are read into a list first, so the deletes below do not run while the reader
			// is open.
			foreach (Guid processId in Ids("SELECT Id FROM Wf_Processes WHERE PackageId = ?", packageId))
			{
				// Each process is dropped with its full cascade, one after another.
				DropProcessRows(processId);
			}
		}

		/// <summary>
		/// Drops the process and everything hanging off it; callers wrap it in a transaction.
		/// </summary>
		private void DropProcessRows(Guid processId)
		{
			// Definition parts first, since the transition and template deletes find their rows
			// through the process's transitions and activities.
			DropProcessParts(processId);
			// Activity variables are found through Wf_Activities, so they must go before the
			// activity rows the subquery reads.
			ByProcess("DELETE FROM Wf_ActivityVaraints WHERE ActivityId IN (SELECT Id FROM Wf_Activities WHERE ProcessId = ?)", processId);
			ByProcess("DELETE FROM Wf_Activities WHERE ProcessId = ?", processId);
			// Category memberships and owner links go before the process row so nothing points at
			// a deleted process.
			ByProcess("DELETE FROM Wf_ProcessGagoryMembers WHERE ProcessId = ?", processId);
			ByProcess("DELETE FROM HRMS_ServiceProcesses WHERE ProcessID = ?", processId);
			// The process row last, after every table that refers to it.
			ByProcess("DELETE FROM Wf_Processes WHERE Id = ?", processId);
		}

		/// <summary>
		/// Everything of a process that its XML description holds besides the activities
		/// themselves: transitions and their conditions, participants and their activity links,
		/// process variables and attributes, activity attributes and message templates.
		/// </summary>
		private void DropProcessParts(Guid processId)
		{
			// Conditions first: their subquery finds transitions through Wf_Transitions, which the
			// next line empties.
			ByProcess("DELETE FROM Wf_TransitionConditions WHERE TransitionId IN (SELECT Id FROM Wf_Transitions WHERE ProcessId = ?)", processId);
			ByProcess("DELETE FROM Wf_Transitions WHERE ProcessId = ?", processId);
			// Activity participant links go before the participants they point at.
			ByProcess("DELETE FROM Wf_ActivityParticipants WHERE ProcessId = ?", processId);
			ByProcess("DELETE FROM Wf_Participants WHERE ProcessId = ?", processId);
			ByProcess("DELETE FROM Wf_ProcesseVariants WHERE ProcessId = ?", processId);
			ByProcess("DELETE FROM Wf_ProcessAttributes WHERE ProcessId = ?", processId);
			// Activity attributes are matched by their ProcessId column, which
			// AddActivityAttribute always fills.
			ByProcess("DELETE FROM Wf_ActivityAttributes WHERE ProcessId = ?", processId);
			// Templates are found through Wf_Activities, whose rows still exist at this point.
			ByProcess("DELETE FROM Wf_WorkItemTemplates WHERE ActivityId IN (SELECT Id FROM Wf_Activities WHERE ProcessId = ?)", processId);
		}

		/// <summary>
		/// Header participants, variables and attributes, then the activities and transitions of
		/// the body, then the start activity and the responsible by name. Activities in existing
		/// are updated instead of inserted.
		/// </summary>
		private void ImportDefinition(Guid processId, XmlNode header, XmlNode body, bool useNewIds, HashSet<Guid> existing)
		{
			// Maps the XML variable ids to the ids written; with XML ids kept, a variable maps to
			// itself.
			Dictionary<Guid, Guid> variants = new Dictionary<Guid, Guid>();
			// Variables are read from the header only; activity variables are not part of this
			// import.
			foreach (XmlNode node in header.SelectNodes("Variant"))
			{
				variants[XmlUtils.GetGuid(node, "Id")] = CreateProcessVariant(processId, node, useNewIds);
			}
			// Participants after variables so a process-variable participant can follow its
			// variable to the written id.
			foreach (XmlNode node in header.SelectNodes("Participant"))
			{
				CreateParticipant(processId, node, useNewIds, variants);
			}
			// Process attributes come from Header/Attributes/Item with Key, Value and DataType.
			foreach (XmlNode item in header.SelectNodes("Attributes/Item"))
			{
				AddProcessAttribute(processId, XmlUtils.GetString(item, "Key"), XmlUtils.GetString(item, "Value"), XmlUtils.GetInt32(item, "DataType"));
			}
			// Without a Body element nothing below runs, and the process has no activities or
			// transitions from the XML.
			if (body != null)
			{
				// Activities before transitions, because CreateTransition looks up From and To by
				// activity name in the database.
				foreach (XmlNode node in body.SelectNodes("Activity"))
				{
					CreateActivity(processId, node, useNewIds, existing);
				}
				// Transitions last in the body, once all activities of the document are written.
				foreach (XmlNode node in body.SelectNodes("Transition"))
				{
					CreateTransition(processId, node, useNewIds);
				}
			}
			// The start activity is resolved by name; a missing or empty value leaves
			// StartActivityId untouched, which after UpdateProcess means NULL.
			string start = XmlUtils.GetString(header, "StartActivity");
			if (!string.IsNullOrEmpty(start))
			{
				// ActivityByName throws if no activity has that name, which aborts the surrounding
				// transaction's work.
				SetProcessStartActivity(processId, ActivityByName(processId, start));
			}
			string responsible = XmlUtils.GetString(header, "Responsible");
			// Same for the responsible, found by participant name.
			if (!string.IsNullOrEmpty(responsible))
			{
				SetProcessResponsible(processId, ParticipantByName(processId, responsible));
			}
		}

		/// <summary>"&lt;old activity id&gt;,activity" becomes "&lt;its copy's id&gt;,activity"; anything else stays.</summary>
		private static string ActivityReferenceFollowing(string description, Dictionary<Guid, Guid> activities)
		{
			// Null or empty descriptions come back unchanged.
			if (string.IsNullOrEmpty(description))
			{
				return description;
			}
			// Only the text before the first comma is tried as a Guid.
			string[] parts = description.Split(',');
			Guid referred;
			Guid copy;
			// Both conditions must hold: the first part parses as a Guid and that Guid is one of
			// the source activities.
			if (Guid.TryParse(parts[0], out referred) && activities.TryGetValue(referred, out copy))
			{
				// Example: "<old A>,activity" with A mapped to A' becomes "<A'>,activity";
				// Substring keeps everything from the first comma on. The copy's Guid is written
				// in its default hyphenated form.
				return copy + description.Substring(parts[0].Length);
			}
			// Descriptions whose first part is a name, a variable or an unknown Guid stay as they
			// are.
			return description;
		}

		#endregion

		#region Activities

		/// <summary>
		/// Here id is the process id; the activity itself gets a new id.
		/// </summary>
		public Guid CreateActivity(Guid id, int startMode, int finishMode, int type, int instanceMode, string name, int duration, int durationUnit, int priority, string layout, string description)
		{
			// One insert with no transaction; FormId is left unset.
			return InsertActivity(Guid.NewGuid(), id, startMode, finishMode, type, instanceMode, name, duration, durationUnit, priority, layout, description);
		}

		/// <summary>
		/// An activity from its XML node (new id), with its attributes, message template and the
		/// participants it names (participants of the process, by name).
		/// </summary>
		public Guid CreateActivity(Guid id, XmlNode node)
		{
			// Written by the delegate and read after the transaction returns.
			Guid activityId = Guid.Empty;
			// useNewIds true and existing null, so the activity and its template always get new
			// ids and are inserted.
			InTransaction(delegate { activityId = CreateActivity(id, node, true, null); });
			return activityId;
		}

		/// <summary>Drops the activity, its transitions, participant links, attributes, variables and message template.</summary>
		public void DropActivity(Guid processId, Guid id)
		{
			// The activity's rows are removed together or not at all.
			InTransaction(delegate { DropActivityRows(processId, id); });
		}

		public void SetActivityForm(Guid processId, Guid activityId, System.Guid formId)
		{
			// Matched by process and activity both, so an activity id from another process changes
			// nothing.
			DbUtils.RunCommand("UPDATE Wf_Activities SET FormId = ? WHERE ProcessId = ? AND Id = ?", GuidOrNull("FormId", formId),
				DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("Id", activityId));
		}

		public void AddParticipantToActivity(Guid processId, Guid id, Guid participantId)
		{
			// No description: the participant is not relative to any activity or variable.
			AddParticipantToActivity(processId, id, participantId, null);
		}

		/// <summary>desc tells whom the participant is relative to ("&lt;activity id or name&gt;,activity", "&lt;variable&gt;,process.variant").</summary>
		public void AddParticipantToActivity(Guid processId, Guid id, Guid participantId, string desc)
		{
			// Description is stored with size 1000; CloneProcess and ActivityReferenceFollowing
			// rewrite its activity ids.
			DbUtils.RunCommand("INSERT INTO Wf_ActivityParticipants (ProcessId, ActivityId, ParticipantId, Description) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("ProcessId", processId),
				DbUtils.MakeGuidInParam("ActivityId", id),
				DbUtils.MakeGuidInParam("ParticipantId", participantId),
				DbUtils.MakeNVarCharInParam("Description", desc, 1000));
		}

		private Guid CreateActivity(Guid processId, XmlNode node, bool useNewIds, HashSet<Guid> existing)
		{
			// New id, or the XML Id when ids are kept (a new one when the node has none).
			Guid id = IdOf(node, useNewIds);
			int startMode = XmlUtils.GetInt32(node, "StartMode");
			int finishMode = XmlUtils.GetInt32(node, "FinishMode");
			int type = XmlUtils.GetInt32(node, "ActivityType");
			int instanceMode = XmlUtils.GetInt32(node, "InstanceMode");
			string name = XmlUtils.GetString(node, "Name");
			int duration = XmlUtils.GetInt32(node, "Duration");
			int durationUnit = XmlUtils.GetInt32(node, "DurationUnit");
			int priority = XmlUtils.GetInt32(node, "Priority");
			string layout = XmlUtils.GetString(node, "Layout");
			string description = XmlUtils.GetString(node, "Description");
			// Update only when the caller passed existing and it names this id; the UPDATE leaves
			// FormId and the activity's variables alone.
			if (existing != null && existing.Contains(id))
			{
				DbUtils.RunCommand(@"UPDATE Wf_Activities SET StartMode = ?, FinishMode = ?, ActivityType = ?, InstanceMode = ?, Name = ?,
					Duration = ?, DurationUnit = ?, Priority = ?, Layout = ?, Description = ? WHERE ProcessId = ? AND Id = ?",
					DbUtils.MakeInt32InParam("StartMode", startMode),
					DbUtils.MakeInt32InParam("FinishMode", finishMode),
					DbUtils.MakeInt32InParam("ActivityType", type),
					DbUtils.MakeInt32InParam("InstanceMode", instanceMode),
					DbUtils.MakeNVarCharInParam("Name", name, 50),
					DbUtils.MakeInt32InParam("Duration", duration),
					DbUtils.MakeInt32InParam("DurationUnit", durationUnit),
					DbUtils.MakeInt32InParam("Priority", priority),
					DbUtils.MakeLongVarWCharInParam("Layout", layout),
					DbUtils.MakeNVarCharInParam("Description", description, 1000),
					DbUtils.MakeGuidInParam("ProcessId", processId),
					DbUtils.MakeGuidInParam("Id", id));
			}
			else
			{
				// Inserted with the id chosen above, so with XML ids kept, transitions of a
				// re-import still find it by name.
				InsertActivity(id, processId, startMode, finishMode, type, instanceMode, name, duration, durationUnit, priority, layout, description);
			}
			// Attributes are added in both branches; in the update path DropProcessParts has
			// already removed the old ones, so they are not doubled.
			foreach (XmlNode item in node.SelectNodes("Attributes/Item"))
			{
				AddActivityAttribute(processId, id, XmlUtils.GetString(item, "Key"), XmlUtils.GetString(item, "Value"), XmlUtils.GetInt32(item, "DataType"));
			}
			// At most one template per activity is read, since SelectSingleNode takes only the
			// first.
			XmlNode template = node.SelectSingleNode("WorkItemTemplate");
			if (template != null)
			{
				// The template's id follows the same rule as the activity's.
				InsertWorkItemTemplate(IdOf(template, useNewIds), id, XmlUtils.GetString(template, "Subject"), XmlUtils.GetString(template, "Content"));
			}
			// Participants are linked by name, so they must already be written; ParticipantByName
			// throws when a name is unknown.
			foreach (XmlNode participant in node.SelectNodes("Participant"))
			{
				AddParticipantToActivity(processId, id, ParticipantByName(processId, XmlUtils.GetString(participant, "Name")), XmlUtils.GetString(participant, "Description"));
			}
			return id;
		}

		/// <summary>
		/// Inserts one activity row with the id given; FormId is not part of this insert.
		/// </summary>
		private Guid InsertActivity(Guid id, Guid processId, int startMode, int finishMode, int type, int instanceMode, string name, int duration, int durationUnit, int priority, string layout, string description)
		{
			DbUtils.RunCommand(@"INSERT INTO Wf_Activities
				(Id, ProcessId, StartMode, FinishMode, ActivityType, InstanceMode, Name, Duration, DurationUnit, Priority, Layout, Description)
				VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ProcessId", processId),
				DbUtils.MakeInt32InParam("StartMode", startMode),
				DbUtils.MakeInt32InParam("FinishMode", finishMode),
				DbUtils.MakeInt32InParam("ActivityType", type),
				DbUtils.MakeInt32InParam("InstanceMode", instanceMode),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeInt32InParam("Duration", duration),
				DbUtils.MakeInt32InParam("DurationUnit", durationUnit),
				DbUtils.MakeInt32InParam("Priority", priority),
				DbUtils.MakeLongVarWCharInParam("Layout", layout),
				DbUtils.MakeNVarCharInParam("Description", description, 1000));
			// Returns the id it was given so callers can chain or map it.
			return id;
		}

		/// <summary>
		/// Drops one activity; callers wrap it in a transaction.
		/// </summary>
		private void DropActivityRows(Guid processId, Guid activityId)
		{
			IDbDataParameter[] id = { DbUtils.MakeGuidInParam("ActivityId", activityId) };
			IDbDataParameter[] own = { DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("ActivityId", activityId) };
			// Conditions of transitions that start or end at the activity go first, while the
			// transitions they are found through still exist.
			DbUtils.RunCommand("DELETE FROM Wf_TransitionConditions WHERE TransitionId IN (SELECT Id FROM Wf_Transitions WHERE ProcessId = ? AND (FromActivityId = ? OR ToActivityId = ?))",
				DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("From", activityId), DbUtils.MakeGuidInParam("To", activityId));
			// Transitions in both directions, since either end pointing at a deleted activity
			// would dangle.
			DbUtils.RunCommand("DELETE FROM Wf_Transitions WHERE ProcessId = ? AND (FromActivityId = ? OR ToActivityId = ?)",
				DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("From", activityId), DbUtils.MakeGuidInParam("To", activityId));
			// Participant links and attributes are matched by process and activity.
			DbUtils.RunCommand("DELETE FROM Wf_ActivityParticipants WHERE ProcessId = ? AND ActivityId = ?", own);
			DbUtils.RunCommand("DELETE FROM Wf_ActivityAttributes WHERE ProcessId = ? AND ActivityId = ?", own);
			// Variables and templates are matched by activity id alone.
			DbUtils.RunCommand("DELETE FROM Wf_ActivityVaraints WHERE ActivityId = ?", id);
			DbUtils.RunCommand("DELETE FROM Wf_WorkItemTemplates WHERE ActivityId = ?", id);
			// Clears the process's start activity only if it was this activity, before the
			// activity row goes.
			DbUtils.RunCommand("UPDATE Wf_Processes SET StartActivityId = NULL WHERE Id = ? AND StartActivityId = ?", own);
			// The activity row last, after every row that refers to it.
			DbUtils.RunCommand("DELETE FROM Wf_Activities WHERE ProcessId = ? AND Id = ?", own);
		}

		#endregion

		#region Transitions

		/// <summary>
		/// A forward transition: isBackTransition false.
		/// </summary>
		public Guid CreateTransition(Guid fromActivityId, Guid toActivityId, Guid processId, string name, string layout, string desc)
		{
			return CreateTransition(fromActivityId, toActivityId, processId, name, layout, desc, false);
		}

		/// <summary>A transition from activity fromActivityId to activity toActivityId in process processId; isBackTransition marks a back transition.</summary>
		public Guid CreateTransition(Guid fromActivityId, Guid toActivityId, Guid processId, string name, string layout, string desc, bool isBackTransition)
		{
			// New transition id each call; nothing here checks that both activities belong to the
			// process.
			return InsertTransition(Guid.NewGuid(), fromActivityId, toActivityId, processId, name, layout, desc, isBackTransition);
		}

		/// <summary>A transition from its XML node (new id): From and To name activities of the process; with its conditions.</summary>
		public Guid CreateTransition(Guid id, XmlNode node)
		{
			// Here id is the process id; the transition's own id is made new.
			Guid transitionId = Guid.Empty;
			// useNewIds true, so the transition and its conditions always get new ids.
			InTransaction(delegate { transitionId = CreateTransition(id, node, true); });
			return transitionId;
		}

		public void DropTransition(Guid id)
		{
			// Both deletes run together so a transition never loses its conditions without being
			// removed too.
			InTransaction(delegate
			{
				// Conditions first, then the transition they belong to.
				DbUtils.RunCommand("DELETE FROM Wf_TransitionConditions WHERE TransitionId = ?", DbUtils.MakeGuidInParam("TransitionId", id));
				DbUtils.RunCommand("DELETE FROM Wf_Transitions WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
			});
		}

		/// <summary>
		/// From and To are activity names; ActivityByName throws if either is missing from the
		/// process.
		/// </summary>
		private Guid CreateTransition(Guid processId, XmlNode node, bool useNewIds)
		{
			// The transition id follows IdOf: new, or the XML Id when ids are kept.
			Guid id = InsertTransition(IdOf(node, useNewIds),
				ActivityByName(processId, XmlUtils.GetString(node, "From")),
				ActivityByName(processId, XmlUtils.GetString(node, "To")),
				processId,
				XmlUtils.GetString(node, "Name"),
				XmlUtils.GetString(node, "Layout"),
				XmlUtils.GetString(node, "Description"),
				GetBool(node, "IsBackTransition"));
			// Each Condition child becomes one condition of this transition.
			foreach (XmlNode condition in node.SelectNodes("Condition"))
			{
				InsertCondition(IdOf(condition, useNewIds), id, XmlUtils.GetString(condition, "Name"), XmlUtils.GetString(condition, "ValidateExpress"));
			}
			return id;
		}

		/// <summary>
		/// Inserts one transition with the id given and returns it.
		/// </summary>
		private Guid InsertTransition(Guid id, Guid from, Guid to, Guid processId, string name, string layout, string desc, bool isBack)
		{
			// Layout is long text; IsBackTransition is stored as a bit.
			DbUtils.RunCommand(@"INSERT INTO Wf_Transitions
				(Id, ProcessId, Name, Description, FromActivityId, ToActivityId, Layout, IsBackTransition)
				VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ProcessId", processId),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeNVarCharInParam("Description", desc, 1000),
				DbUtils.MakeGuidInParam("FromActivityId", from),
				DbUtils.MakeGuidInParam("ToActivityId", to),
				DbUtils.MakeLongVarWCharInParam("Layout", layout),
				DbUtils.MakeBitInParam("IsBackTransition", isBack));
			return id;
		}

		/// <summary>
		/// Inserts one condition; ValidateExpress goes in as long text.
		/// </summary>
		private void InsertCondition(Guid id, Guid transitionId, string name, string express)
		{
			// Name is sent with size 50.
			DbUtils.RunCommand("INSERT INTO Wf_TransitionConditions (Id, Name, TransitionId, ValidateExpress) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeGuidInParam("TransitionId", transitionId),
				DbUtils.MakeLongVarWCharInParam("ValidateExpress", express));
		}

		#endregion

		#region Participants

		/// <summary>A participant of process id: participantId is the position, user, employee, relation ... of kind participantType.</summary>
		public Guid CreateParticipant(Guid id, Guid participantId, int participantType, string name, string description)
		{
			// Here id is the process id; the participant gets a new id.
			Guid newId = Guid.NewGuid();
			// Name_CHT and Name_EN are written as null by this overload.
			InsertParticipant(newId, id, participantId, participantType, name, null, null, description);
			return newId;
		}

		/// <summary>
		/// Here id is the process id; the participant gets a new id.
		/// </summary>
		public Guid CreateParticipant(Guid id, XmlNode node)
		{
			// The map is empty, so a process-variable participant keeps the variable id it was
			// given.
			return CreateParticipant(id, node, true, new Dictionary<Guid, Guid>());
		}

		/// <summary>Drops the participant of the process and its links to activities.</summary>
		public void DropParticipant(Guid processId, Guid id)
		{
			// The three writes run in one transaction.
			InTransaction(delegate
			{
				// One parameter pair serves all three commands: process id first, participant id
				// second.
				IDbDataParameter[] p = { DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeGuidInParam("Id", id) };
				// Activity links go first, then the responsible pointer is cleared if it was this
				// participant, then the row itself.
				DbUtils.RunCommand("DELETE FROM Wf_ActivityParticipants WHERE ProcessId = ? AND ParticipantId = ?", p);
				DbUtils.RunCommand("UPDATE Wf_Processes SET ResponsibleId = NULL WHERE Id = ? AND ResponsibleId = ?", p);
				DbUtils.RunCommand("DELETE FROM Wf_Participants WHERE ProcessId = ? AND Id = ?", p);
			});
		}

		/// <summary>
		/// Drops each participant of a comma-separated id list (empty entries skipped). The list names
		/// no process, so a participant id that several processes share is dropped from each of them.
		/// </summary>
		public void DropParticipant(string participantIds)
		{
			// All participants of the list go in one transaction.
			InTransaction(delegate
			{
				// Ids come from WorkflowExecuteRuleService.SplitIds.
				foreach (Guid id in WorkflowExecuteRuleService.SplitIds(participantIds))
				{
					// The processes are read per id, and the participant is dropped from each of
					// them.
					foreach (Guid processId in Ids("SELECT ProcessId FROM Wf_Participants WHERE Id = ?", id))
					{
						DropParticipant(processId, id);
					}
				}
			});
		}

		/// <summary>
		/// Writes one participant from XML; callers run it inside a transaction.
		/// </summary>
		private Guid CreateParticipant(Guid processId, XmlNode node, bool useNewIds, Dictionary<Guid, Guid> variants)
		{
			// New id, or the node's Id when ids are kept.
			Guid id = IdOf(node, useNewIds);
			int type = XmlUtils.GetInt32(node, "ParticipantType");
			// The ParticipantId goes through VariantFollowing so a process-variable participant
			// names the variable as written.
			InsertParticipant(id, processId, VariantFollowing(XmlUtils.GetGuid(node, "ParticipantId"), type, variants), type,
				XmlUtils.GetString(node, "Name"), XmlUtils.GetString(node, "Name_CHT"), XmlUtils.GetString(node, "Name_EN"),
				XmlUtils.GetString(node, "Description"));
			return id;
		}

		/// <summary>A process-variable participant names the variable: it follows the variable to its new id.</summary>
		private static Guid VariantFollowing(Guid participantId, int participantType, Dictionary<Guid, Guid> variants)
		{
			Guid copy;
			// Example: a ProcessVariant participant naming variable V, with V mapped to V', stores
			// V'; any other type, or an unmapped V, keeps the id as given.
			return participantType == (int)Kingdee.ERP.HRMS.Base.Workflow.ParticipantType.ProcessVariant && variants.TryGetValue(participantId, out copy) ? copy : participantId;
		}

		/// <summary>
		/// Inserts one participant row with the id given.
		/// </summary>
		private void InsertParticipant(Guid id, Guid processId, Guid participantId, int participantType, string name, string nameCht, string nameEn, string description)
		{
			// The names are sent with size 50, Description with size 1000.
			DbUtils.RunCommand(@"INSERT INTO Wf_Participants
				(Id, ProcessId, Name, Name_CHT, Name_EN, Description, ParticipantId, ParticipantType)
				VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ProcessId", processId),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeNVarCharInParam("Name_CHT", nameCht, 50),
				DbUtils.MakeNVarCharInParam("Name_EN", nameEn, 50),
				DbUtils.MakeNVarCharInParam("Description", description, 1000),
				DbUtils.MakeGuidInParam("ParticipantId", participantId),
				DbUtils.MakeInt32InParam("ParticipantType", participantType));
		}

		#endregion

		#region Process, activity and service variables

		public Guid CreateProcessVariant(Guid id, int dataType, string name, string defaultValue)
		{
			// No names in other languages: Name_CHT and Name_EN are null.
			return CreateProcessVariant(id, dataType, name, null, null, defaultValue);
		}

		public Guid CreateProcessVariant(Guid id, int dataType, string name, string name_cht, string name_en, string defaultValue)
		{
			// Writes through the default DbUtils.ConnectionString.
			return CreateProcessVariant(DbUtils.ConnectionString, id, dataType, name, name_cht, name_en, defaultValue);
		}

		/// <summary>The same, written to the database the connection string connInfo names.</summary>
		public Guid CreateProcessVariant(string connInfo, Guid processId, int dataType, string name, string name_cht, string name_en, string defaultValue)
		{
			// connInfo selects the database; the variable gets a new id.
			return InsertProcessVariant(connInfo, Guid.NewGuid(), processId, dataType, name, name_cht, name_en, defaultValue);
		}

		/// <summary>A variable from its XML node (Name, Name_CHT, Name_EN, DataType, DefaultValue), with a new id.</summary>
		public Guid CreateProcessVariant(Guid id, XmlNode node)
		{
			// true: the variable gets a new id whatever Id the node has.
			return CreateProcessVariant(id, node, true);
		}

		public void DropProcessVariant(Guid id)
		{
			// Drops one process variable only; participants that name it are not touched here.
			DbUtils.RunCommand("DELETE FROM Wf_ProcesseVariants WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
		}

		public Guid CreateActivityVariant(Guid id, int dataType, string name, string defaultValue)
		{
			// Here id is the activity id; the variable gets a new id and no names in other
			// languages.
			return InsertActivityVariant(Guid.NewGuid(), id, dataType, name, null, null, defaultValue);
		}

		public Guid CreateActivityVariant(Guid id, XmlNode node)
		{
			// Here id is the activity id; the node's own Id is not used.
			return InsertActivityVariant(Guid.NewGuid(), id, XmlUtils.GetInt32(node, "DataType"), XmlUtils.GetString(node, "Name"),
				XmlUtils.GetString(node, "Name_CHT"), XmlUtils.GetString(node, "Name_EN"), XmlUtils.GetString(node, "DefaultValue"));
		}

		public void DropActivityVariant(Guid id)
		{
			// Drops one activity variable only.
			DbUtils.RunCommand("DELETE FROM Wf_ActivityVaraints WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
		}

		/// <summary>A variable of the service, one its users may change (IsAllowChange 1).</summary>
		public Guid CreateProcessServiceVariant(Guid serviceId, int dataType, string name, string defaultValue)
		{
			// Users may change this variable: isAllowChange is true.
			return InsertServiceVariant(Guid.NewGuid(), serviceId, dataType, name, null, null, defaultValue, true);
		}

		/// <summary>A variable from its XML node for the service that process id serves (HRMS_ServiceProcesses).</summary>
		public Guid CreateProcessServiceVariant(Guid id, XmlNode node)
		{
			// Takes the ServiceID of the first link row the database returns for the process.
			object serviceId = DbUtils.RunScalarCommand("SELECT ServiceID FROM HRMS_ServiceProcesses WHERE ProcessID = ?", DbUtils.MakeGuidInParam("ProcessID", id));
			if (serviceId == null)
			{
				// Without a link row the process serves no service, and the variable cannot be
				// placed.
				throw new ArgumentException("Process " + id + " serves no service.");
			}
			// The variable gets a new id and IsAllowChange true.
			return InsertServiceVariant(Guid.NewGuid(), DbUtils.GetGuidValue(serviceId), XmlUtils.GetInt32(node, "DataType"), XmlUtils.GetString(node, "Name"),
				XmlUtils.GetString(node, "Name_CHT"), XmlUtils.GetString(node, "Name_EN"), XmlUtils.GetString(node, "DefaultValue"), true);
		}

		/// <summary>Copies every variable of the source service (built in or not) to the target service, with new ids.</summary>
		public void CloneProcessServiceVariant(Guid sourceServiceId, Guid serviceId)
		{
			// The source's variables are read before the transaction opens.
			DataTable variants = Select("SELECT * FROM Wf_serviceVariants WHERE ServiceID = ?", sourceServiceId);
			InTransaction(delegate
			{
				// Each variable is copied with a new id under the target service.
				foreach (DataRow v in variants.Rows)
				{
					// IsAllowChange is carried over as stored; any non-zero value counts as true.
					InsertServiceVariant(Guid.NewGuid(), serviceId, DbUtils.GetInt32Value(v["DataType"]), DbUtils.GetStringValue(v["Name"]),
						DbUtils.GetValue(v["Name_CHT"]) as string, DbUtils.GetValue(v["Name_EN"]) as string,
						DbUtils.GetValue(v["DefaultValue"]) as string, DbUtils.GetInt32Value(v["IsAllowChange"]) != 0);
				}
			});
		}

		public void DropProcessServiceVariant(Guid variantId)
		{
			// Drops one service variable only.
			DbUtils.RunCommand("DELETE FROM Wf_serviceVariants WHERE Id = ?", DbUtils.MakeGuidInParam("Id", variantId));
		}

		/// <summary>
		/// The XML path for process variables, used by ImportDefinition.
		/// </summary>
		private Guid CreateProcessVariant(Guid processId, XmlNode node, bool useNewIds)
		{
			// New id, or the node's Id when ids are kept.
			return InsertProcessVariant(DbUtils.ConnectionString, IdOf(node, useNewIds), processId, XmlUtils.GetInt32(node, "DataType"), XmlUtils.GetString(node, "Name"),
				XmlUtils.GetString(node, "Name_CHT"), XmlUtils.GetString(node, "Name_EN"), XmlUtils.GetString(node, "DefaultValue"));
		}

		/// <summary>
		/// Inserts one process variable and returns the id given.
		/// </summary>
		private Guid InsertProcessVariant(string connInfo, Guid id, Guid processId, int dataType, string name, string nameCht, string nameEn, string defaultValue)
		{
			// connInfo comes before the parameters and selects the database the insert goes to.
			DbUtils.RunCommand(@"INSERT INTO Wf_ProcesseVariants
				(Id, ProcessId, DataType, Name, Name_CHT, Name_EN, DefaultValue)
				VALUES (?, ?, ?, ?, ?, ?, ?)",
				connInfo,
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ProcessId", processId),
				DbUtils.MakeInt32InParam("DataType", dataType),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeNVarCharInParam("Name_CHT", nameCht, 50),
				DbUtils.MakeNVarCharInParam("Name_EN", nameEn, 50),
				DbUtils.MakeLongVarWCharInParam("DefaultValue", defaultValue));
			return id;
		}

		/// <summary>
		/// Inserts one activity variable and returns the id given.
		/// </summary>
		private Guid InsertActivityVariant(Guid id, Guid activityId, int dataType, string name, string nameCht, string nameEn, string defaultValue)
		{
			// DefaultValue goes in as long text, the names with size 50.
			DbUtils.RunCommand(@"INSERT INTO Wf_ActivityVaraints
				(Id, ActivityId, DataType, Name, Name_CHT, Name_EN, DefaultValue)
				VALUES (?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ActivityId", activityId),
				DbUtils.MakeInt32InParam("DataType", dataType),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeNVarCharInParam("Name_CHT", nameCht, 50),
				DbUtils.MakeNVarCharInParam("Name_EN", nameEn, 50),
				DbUtils.MakeLongVarWCharInParam("DefaultValue", defaultValue));
			return id;
		}

		/// <summary>
		/// Inserts one service variable and returns the id given.
		/// </summary>
		private Guid InsertServiceVariant(Guid id, Guid serviceId, int dataType, string name, string nameCht, string nameEn, string defaultValue, bool isAllowChange)
		{
			// IsAllowChange is stored as a bit.
			DbUtils.RunCommand(@"INSERT INTO Wf_serviceVariants
				(Id, ServiceID, DataType, Name, Name_CHT, Name_EN, DefaultValue, IsAllowChange)
				VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ServiceID", serviceId),
				DbUtils.MakeInt32InParam("DataType", dataType),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeNVarCharInParam("Name_CHT", nameCht, 50),
				DbUtils.MakeNVarCharInParam("Name_EN", nameEn, 50),
				DbUtils.MakeLongVarWCharInParam("DefaultValue", defaultValue),
				DbUtils.MakeBitInParam("IsAllowChange", isAllowChange));
			return id;
		}

		#endregion

		#region Attributes (value as text beside its DataType code)

		/// <summary>
		/// Inserts a new row; adding a key the process already has is not checked here.
		/// </summary>
		public void AddProcessAttribute(Guid id, string key, string value, int dataType)
		{
			// The process attribute's value goes in as long text.
			DbUtils.RunCommand("INSERT INTO Wf_ProcessAttributes (ProcessId, AttributeKey, AttributeValue, DataType) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("ProcessId", id),
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50),
				DbUtils.MakeLongVarWCharInParam("AttributeValue", value),
				DbUtils.MakeInt32InParam("DataType", dataType));
		}

		/// <summary>
		/// Changes only a row that exists; with no such key nothing is written.
		/// </summary>
		public void UpdateProcessAttribute(Guid id, string key, string value, int dataType)
		{
			// Matched by process and key.
			DbUtils.RunCommand("UPDATE Wf_ProcessAttributes SET AttributeValue = ?, DataType = ? WHERE ProcessId = ? AND AttributeKey = ?",
				DbUtils.MakeLongVarWCharInParam("AttributeValue", value),
				DbUtils.MakeInt32InParam("DataType", dataType),
				DbUtils.MakeGuidInParam("ProcessId", id),
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50));
		}

		/// <summary>
		/// Removes the key from this process only.
		/// </summary>
		public void RemoveProcessAttribute(Guid id, string key)
		{
			DbUtils.RunCommand("DELETE FROM Wf_ProcessAttributes WHERE ProcessId = ? AND AttributeKey = ?",
				DbUtils.MakeGuidInParam("ProcessId", id),
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50));
		}

		/// <summary>The row also records the activity's process.</summary>
		public void AddActivityAttribute(Guid processId, Guid id, string key, string value, int dataType)
		{
			// The activity attribute's value is sent with size 300, unlike the long text of
			// process attributes.
			DbUtils.RunCommand(@"INSERT INTO Wf_ActivityAttributes (ActivityId, AttributeKey, AttributeValue, DataType, ProcessID)
				VALUES (?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("ActivityId", id),
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50),
				DbUtils.MakeNVarCharInParam("AttributeValue", value, 300),
				DbUtils.MakeInt32InParam("DataType", dataType),
				DbUtils.MakeGuidInParam("ProcessID", processId));
		}

		/// <summary>
		/// Changes only a row that exists.
		/// </summary>
		public void UpdateActivityAttribute(Guid id, string key, string value, int dataType)
		{
			// Matched by activity and key; the ProcessID column is not part of the match.
			DbUtils.RunCommand("UPDATE Wf_ActivityAttributes SET AttributeValue = ?, DataType = ? WHERE ActivityId = ? AND AttributeKey = ?",
				DbUtils.MakeNVarCharInParam("AttributeValue", value, 300),
				DbUtils.MakeInt32InParam("DataType", dataType),
				DbUtils.MakeGuidInParam("ActivityId", id),
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50));
		}

		/// <summary>
		/// Removes the key from this activity only.
		/// </summary>
		public void RemoveActivityAttribute(Guid id, string key)
		{
			// Matched by activity and key.
			DbUtils.RunCommand("DELETE FROM Wf_ActivityAttributes WHERE ActivityId = ? AND AttributeKey = ?",
				DbUtils.MakeGuidInParam("ActivityId", id),
				DbUtils.MakeNVarCharInParam("AttributeKey", key, 50));
		}

		#endregion

		#region Message templates of activities

		/// <summary>
		/// Here activityId is the activity the template belongs to; the template gets a new id.
		/// </summary>
		public Guid CreateWorkItemTemplate(Guid activityId, string subject, string content)
		{
			// A new id each call; several templates for one activity are not prevented here.
			return InsertWorkItemTemplate(Guid.NewGuid(), activityId, subject, content);
		}

		/// <summary>
		/// Drops one template only.
		/// </summary>
		public void DropWorkItemTemplate(Guid templateId)
		{
			// Matched by the template's id.
			DbUtils.RunCommand("DELETE FROM Wf_WorkItemTemplates WHERE Id = ?", DbUtils.MakeGuidInParam("Id", templateId));
		}

		/// <summary>
		/// Inserts one template and returns the id given.
		/// </summary>
		private Guid InsertWorkItemTemplate(Guid id, Guid activityId, string subject, string content)
		{
			// Subject is sent with size 255, Content as long text.
			DbUtils.RunCommand("INSERT INTO Wf_WorkItemTemplates (Id, ActivityId, Subject, Content) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeGuidInParam("ActivityId", activityId),
				DbUtils.MakeNVarCharInParam("Subject", subject, 255),
				DbUtils.MakeLongVarWCharInParam("Content", content));
			return id;
		}

		#endregion

		#region Categories

		/// <summary>
		/// Creates just the category row and returns its new id.
		/// </summary>
		public Guid CreateProcessCategory(string name, string desc)
		{
			// Made here and returned so processes can be added to it.
			Guid id = Guid.NewGuid();
			// Name is sent with size 50, Description with size 1000.
			DbUtils.RunCommand("INSERT INTO Wf_ProcessCategories (Id, Name, Description) VALUES (?, ?, ?)",
				DbUtils.MakeGuidInParam("Id", id),
				DbUtils.MakeNVarCharInParam("Name", name, 50),
				DbUtils.MakeNVarCharInParam("Description", desc, 1000));
			return id;
		}

		/// <summary>Drops the category and its memberships; the processes stay.</summary>
		public void DropProcessCategory(Guid id)
		{
			// Both deletes run together.
			InTransaction(delegate
			{
				// Memberships first, so no membership names a deleted category.
				DbUtils.RunCommand("DELETE FROM Wf_ProcessGagoryMembers WHERE CategoryId = ?", DbUtils.MakeGuidInParam("CategoryId", id));
				DbUtils.RunCommand("DELETE FROM Wf_ProcessCategories WHERE Id = ?", DbUtils.MakeGuidInParam("Id", id));
			});
		}

		/// <summary>
		/// Adds a membership row; a second add of the same pair is not checked here.
		/// </summary>
		public void AddProcessToCategory(Guid categoryId, Guid processId)
		{
			// The pair of category id and process id is the whole row.
			DbUtils.RunCommand("INSERT INTO Wf_ProcessGagoryMembers (CategoryId, ProcessId) VALUES (?, ?)",
				DbUtils.MakeGuidInParam("CategoryId", categoryId),
				DbUtils.MakeGuidInParam("ProcessId", processId));
		}

		/// <summary>
		/// Removes one membership; the category and the process stay.
		/// </summary>
		public void RemoveProcessFromCategory(Guid categoryId, Guid processId)
		{
			// Matched by both ids.
			DbUtils.RunCommand("DELETE FROM Wf_ProcessGagoryMembers WHERE CategoryId = ? AND ProcessId = ?",
				DbUtils.MakeGuidInParam("CategoryId", categoryId),
				DbUtils.MakeGuidInParam("ProcessId", processId));
		}

		#endregion

		#region Process owners (HRMS_ServiceProcesses)

		/// <summary>
		/// Inserts a new owner link; an existing link for the same owner and service is not looked
		/// for.
		/// </summary>
		public void CreateProcessOwner(Guid serviceId, Guid processId, Guid ownerId, int ownerType)
		{
			// OwnerType is stored as an integer code.
			DbUtils.RunCommand("INSERT INTO HRMS_ServiceProcesses (ServiceID, ProcessID, OwnerID, OwnerType) VALUES (?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("ServiceID", serviceId),
				DbUtils.MakeGuidInParam("ProcessID", processId),
				DbUtils.MakeGuidInParam("OwnerID", ownerId),
				DbUtils.MakeInt32InParam("OwnerType", ownerType));
		}

		/// <summary>Sets the owner type of every owner of the process.</summary>
		public void UpdateProcessOwnerType(string ownerType, Guid processId)
		{
			// ownerType arrives as text and is turned into an int by DbUtils.GetInt32Value before
			// it is written.
			DbUtils.RunCommand("UPDATE HRMS_ServiceProcesses SET OwnerType = ? WHERE ProcessID = ?",
				DbUtils.MakeInt32InParam("OwnerType", DbUtils.GetInt32Value(ownerType)),
				DbUtils.MakeGuidInParam("ProcessID", processId));
		}

		/// <summary>
		/// Removes the owner's links to the service.
		/// </summary>
		public void DeleteProcessOwner(Guid ownerId, Guid serviceId)
		{
			// All owner types and processes of that owner and service are removed.
			DbUtils.RunCommand("DELETE FROM HRMS_ServiceProcesses WHERE OwnerID = ? AND ServiceID = ?",
				DbUtils.MakeGuidInParam("OwnerID", ownerId),
				DbUtils.MakeGuidInParam("ServiceID", serviceId));
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Runs the work in a transaction.
		/// </summary>
		private static void InTransaction(RunInTransactionDelegate work)
		{
			// A new RunInTransaction for each call.
			new RunInTransaction().Run(work);
		}

		/// <summary>A new id, or with useNewId false the node's Id (a new one when it has none).</summary>
		private static Guid IdOf(XmlNode node, bool useNewId)
		{
			// Example: with useNewId true the node's Id is ignored and a new one is made; with
			// false, an Id of X is kept as X.
			Guid id = useNewId ? Guid.Empty : XmlUtils.GetGuid(node, "Id");
			// Guid.Empty means no id, so a node without one gets a new Guid.
			return id == Guid.Empty ? Guid.NewGuid() : id;
		}

		/// <summary>true/false (any case) or a number; missing or empty is false.</summary>
		private static bool GetBool(XmlNode node, string name)
		{
			// The text is read first so true and false can be recognized before falling back to a
			// number.
			string text = XmlUtils.GetString(node, name);
			// Null, empty and blank text count as false.
			if (text == null || text.Trim().Length == 0)
			{
				return false;
			}
			bool value;
			// Example: "True" or " false " parse directly; "1" fails bool.TryParse and is read as
			// an Int32, so it gives true, and "0" gives false.
			return bool.TryParse(text.Trim(), out value) ? value : XmlUtils.GetInt32(node, name) != 0;
		}

		/// <summary>
		/// Turns Guid.Empty into a NULL parameter.
		/// </summary>
		private static IDbDataParameter GuidOrNull(string name, Guid value)
		{
			// The parameter is made as a Guid parameter first, so its type stays the same when the
			// value is replaced.
			IDbDataParameter parameter = DbUtils.MakeGuidInParam(name, value);
			if (value == Guid.Empty)
			{
				// Guid.Empty becomes NULL, which is how callers clear FormId, StartActivityId and
				// the others.
				parameter.Value = DBNull.Value;
			}
			return parameter;
		}

		/// <summary>
		/// Runs a select whose parameters are all Guids.
		/// </summary>
		private static DataTable Select(string sql, params Guid[] ids)
		{
			DataTable table;
			// Every Guid becomes a parameter named "Id"; the markers are positional, so the order
			// of ids must follow the order of ? in the SQL.
			DbUtils.RunSelectCommand(sql, out table, Array.ConvertAll(ids, id => DbUtils.MakeGuidInParam("Id", id)));
			return table;
		}

		/// <summary>
		/// Lists the Guids of a query's first column.
		/// </summary>
		private static List<Guid> Ids(string sql, Guid id)
		{
			List<Guid> ids = new List<Guid>();
			// Reads the first column of each row, whatever it is named in the SQL.
			foreach (DataRow row in Select(sql, id).Rows)
			{
				ids.Add(DbUtils.GetGuidValue(row[0]));
			}
			return ids;
		}

		/// <summary>
		/// Runs a command whose single parameter is the process id.
		/// </summary>
		private static void ByProcess(string sql, Guid processId)
		{
			// The one parameter fills the one ? of the SQL, whatever column it filters.
			DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("ProcessId", processId));
		}

		/// <summary>
		/// Finds an activity of the process by its name.
		/// </summary>
		private static Guid ActivityByName(Guid processId, string name)
		{
			// Names are compared within the process only; with duplicate names, the first row the
			// database returns wins.
			object id = DbUtils.RunScalarCommand("SELECT Id FROM Wf_Activities WHERE ProcessId = ? AND Name = ?",
				DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeNVarCharInParam("Name", name, 50));
			// No row means no such activity.
			if (id == null)
			{
				// The exception leaves the caller's transaction to handle the failure.
				throw new ArgumentException("The process has no activity named '" + name + "'.");
			}
			// Otherwise the id is read back as a Guid.
			return DbUtils.GetGuidValue(id);
		}

		/// <summary>
		/// Finds a participant of the process by its name.
		/// </summary>
		private static Guid ParticipantByName(Guid processId, string name)
		{
			// Like ActivityByName: matched within the process, the first row wins on duplicates.
			object id = DbUtils.RunScalarCommand("SELECT Id FROM Wf_Participants WHERE ProcessId = ? AND Name = ?",
				DbUtils.MakeGuidInParam("ProcessId", processId), DbUtils.MakeNVarCharInParam("Name", name, 50));
			if (id == null)
			{
				// An unknown name stops the import with this message.
				throw new ArgumentException("The process has no participant named '" + name + "'.");
			}
			return DbUtils.GetGuidValue(id);
		}

		#endregion
	}
}
