using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
    public class TableRight
    {
        public static void DeleteTableRightOfEmployee(Guid empID) { throw new NotImplementedException(); }
    }
}
