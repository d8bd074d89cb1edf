using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>
	/// A unit seen as a team (the team framework of ParticipantUtils): its principal is the holder
	/// of the unit's principal position.
	/// </summary>
	public class Team
	{
		private readonly OrganizationalUnit _unit;

		internal Team(OrganizationalUnit unit)
		{
			_unit = unit;
		}

		/// <summary>The first holder of the unit's principal position, or null.</summary>
		public Employee Principal
		{
			get
			{
				Position position = _unit.PrincipalPosition;
				if (position == null)
				{
					return null;
				}
				EmployeeCollection owners = position.Owners;
				return owners.Count == 0 ? null : owners[0];
			}
		}
	}
}
