using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.UserSystem
{
    public class FieldRight
    {
        public static void DeleteFieldRightOfEmployee(Guid empID) { throw new NotImplementedException(); }
    }
}
