using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    public class PositionParttime
    {
        public void EndPartTimeInfo(System.Guid iD, DateTime dt, string value, Guid opID) { throw new NotImplementedException(); }
    }
}
