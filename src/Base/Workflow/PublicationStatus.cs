namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System.Data.SqlClient;

	using Kingdee.ERP.HRMS.Form;
	using Kingdee.ERP.HRMS.Human;
	using Kingdee.ERP.HRMS.Common;
	using Kingdee.ERP.HRMS.Data;
	using Kingdee.ERP.HRMS.BusinessFacade;
	using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
    using Kingdee.K3.HR.Common;
    using Kingdee.ERP.HRMS.Common.Utils;

    /// <summary>
    /// 流程发布时的状态
    /// </summary>
    public enum PublicationStatus
    {
        /// <summary>
        /// 修订中
        /// </summary>
        UnderRevision,

        /// <summary>
        /// 发布正式版前的暂行发布版
        /// </summary>
        UnderTest,

        /// <summary>
        /// 发布版
        /// </summary>
        Released
    }


}
