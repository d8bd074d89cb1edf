using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
	/// <summary>A named group of users (HRMS_UserGroups, members in HRMS_UserGroupMembers).</summary>
	public class UserGroup
	{
		/// <summary>The group with this ID, or null.</summary>
		public static UserGroup GetUserGroup(Guid participantId)
		{
			object name = DbUtils.RunScalarCommand("SELECT Name FROM HRMS_UserGroups WHERE ID = ?",
				DbUtils.MakeGuidInParam("ID", participantId));
			if (name == null)
			{
				return null;
			}
			UserGroup group = new UserGroup();
			group.ID = participantId;
			group.Name = DbUtils.GetStringValue(name);
			return group;
		}

		/// <summary>The group's users, read on each call.</summary>
		public UserCollection Members
		{
			get
			{
				DataTable table;
				DbUtils.RunSelectCommand(@"SELECT u.* FROM HRMS_Users u
					INNER JOIN HRMS_UserGroupMembers m ON m.UserID = u.ID
					WHERE m.GroupID = ? ORDER BY u.Account", out table, DbUtils.MakeGuidInParam("GroupID", ID));
				return new UserCollection(table);
			}
		}

		public string Name { get; set; }
		public Guid ID { get; set; }
	}
}
