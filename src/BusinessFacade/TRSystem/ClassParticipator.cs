using System;
using System.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
    public class ClassParticipator
    {
        public static DataTable GetEmployeeListByActivityClass(Guid classID) { throw new NotImplementedException(); }
    }
}
