namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using Kingdee.ERP.HRMS.Data;
	using Kingdee.ERP.HRMS.Common;
	using Kingdee.ERP.HRMS.BusinessFacade;
	using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

	/// <summary>
	/// 参与者类型
	/// </summary>
	public enum ParticipantType
	{
		/// <summary>
		/// 岗位类型
		/// </summary>
		Position,
		/// <summary>
		/// 角色类型
		/// </summary>
		Role,
		/// <summary>
		/// 用户类型
		/// </summary>
		User,

        UserGroup, 
        /// <summary>
		/// 雇员类型
		/// </summary>
        Employee,
        /// <summary>
        /// 关系类型
        /// </summary>
        Relation,

        /// <summary>
        /// 组织机构类型
        /// </summary>
        OrganizationalUnit,
        /// <summary>
        /// 流程变量类型
        /// </summary>
        ProcessVariant
	}
}
