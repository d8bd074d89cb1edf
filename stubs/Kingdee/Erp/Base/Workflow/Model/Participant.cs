// Stand-in for Kingdee.Erp.Base.Workflow.Model.Participant of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Xml;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// A participant of an XPDL process: &lt;Participant Id ParterId&gt; with &lt;ParticipantType Type&gt;
	/// HUMAN (the employee ParterId), RELATION (an employee related to the initiator by the extended
	/// attribute relationType: empty or 0 the initiator himself, 1 his manager, 2 his position or manager;
	/// 3-5 relate to other activities), Position (its holders) or OrganizationalUnitPrincipal (the unit's
	/// principals).
	/// </summary>
	public class Participant
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public ParticipantType ParticipantType { get; set; }
		public RelationType RelationType { get; set; }
		/// <summary>The employee, position or unit the participant names.</summary>
		internal string ParterId;

		internal static Participant Parse(XmlElement node)
		{
			Participant participant = new Participant();
			participant.Id = node.GetAttribute("Id");
			participant.Name = node.GetAttribute("Name");
			participant.ParterId = node.GetAttribute("ParterId");
			XmlElement type = node.SelectSingleNode("ParticipantType") as XmlElement;
			switch (type == null ? "" : type.GetAttribute("Type").ToUpperInvariant())
			{
				case "HUMAN":
					participant.ParticipantType = ParticipantType.Employee;
					participant.RelationType = RelationType.None;
					break;
				case "RELATION":
					participant.ParticipantType = ParticipantType.Employee;
					XmlNode relation = node.SelectSingleNode("ExtendedAttributes/ExtendedAttribute[@Name='relationType']");
					string value = relation == null ? "" : relation.InnerText.Trim();
					participant.RelationType = value == "" ? RelationType.Self : (RelationType)int.Parse(value);
					break;
				case "POSITION":
					participant.ParticipantType = ParticipantType.Position;
					break;
				case "ORGANIZATIONALUNITPRINCIPAL":
					participant.ParticipantType = ParticipantType.OrganizationalUnitPrincipal;
					break;
				default:
					throw new XmlException("The participant " + participant.Id + " has no participant type the engine knows.");
			}
			return participant;
		}
	}
}
