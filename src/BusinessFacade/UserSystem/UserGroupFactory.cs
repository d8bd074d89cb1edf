using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
	public class UserGroupFactory
	{
		private static UserGroupFactory _instance;

		/// <summary>One shared factory, created on first read.</summary>
		public static UserGroupFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new UserGroupFactory();
				}
				return _instance;
			}
		}

		/// <summary>The group with this ID, or null.</summary>
		public UserGroup GetUserGroup(Guid id)
		{
			return UserGroup.GetUserGroup(id);
		}

		/// <summary>The name of the group with this ID, or null when there is no such group.</summary>
		public string GetUserGroupName(Guid participantId)
		{
			UserGroup group = UserGroup.GetUserGroup(participantId);
			return group == null ? null : group.Name;
		}
	}
}
