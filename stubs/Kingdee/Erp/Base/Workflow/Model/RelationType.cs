// Stand-in for Kingdee.Erp.Base.Workflow.Model.RelationType of the XPDL workflow engine, which is not part of this repository.
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// How an employee participant relates to the initiator; 1-5 are the values of the extended
	/// attribute relationType (src/Base/Workflow/Process.cs GetRelationValue), None a fixed employee.
	/// </summary>
	public enum RelationType
	{
		None = -1,
		Self = 0,
		Manager = 1,
		CPAndManager = 2,
		AccomplishActivity = 3,
		PrincipalActivity = 4,
		TaskActivity = 5
	}
}
