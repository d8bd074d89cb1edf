/*
 * Names the two execution kinds: asynchronous (Asynchr, value 0) and synchronous (Synchr, value
 * 1).
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using Kingdee.ERP.HRMS.Data;
	using Kingdee.ERP.HRMS.Common;
	using Kingdee.ERP.HRMS.BusinessFacade;
	using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
    #region 执行类型
	public enum ExcutionType
	{
		/// <summary>
		/// 异步
		/// </summary>
		Asynchr,
		/// <summary>
		/// 同步
		/// </summary>
		Synchr
	} 
    #endregion
}
