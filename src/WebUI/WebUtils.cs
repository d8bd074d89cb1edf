using System;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

namespace Kingdee.ERP.HRMS.WebUI
{
    public class WebUtils
    {
        public static Employee CurrentEmployee { get; set; }
        public static string GetPermissionCodeString(Guid pemissionID) { throw new NotImplementedException(); }
        public static string GetPermissionCodeString(Guid pemissionID, System.Guid iD) { throw new NotImplementedException(); }
        public static string GetCurrentUserName() { throw new NotImplementedException(); }
        public static string[] GetPermissionCode(Guid guid) { throw new NotImplementedException(); }
        public static Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User CurrentUser { get; set; }
    }
}
