// Stand-in for Kingdee.Erp.Base.Workflow.Model.ParticipantType of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>What a participant names: an employee (fixed, or related to the initiator), a position's holders, a unit's principals.</summary>
	public enum ParticipantType
	{
		Employee,
		Position,
		OrganizationalUnitPrincipal
	}
}
