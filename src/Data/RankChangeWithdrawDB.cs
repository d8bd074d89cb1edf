using System;

namespace Kingdee.ERP.HRMS.Data
{
    public class RankChangeWithdrawDB
    {
        public void UndoRankChange(Guid guid, Guid empId, Guid id) { throw new NotImplementedException(); }
        public void UndoRankChange(Guid guid) { throw new NotImplementedException(); }
        public void DeleteJob(Guid guid, DateTime dateTime) { throw new NotImplementedException(); }
    }
}
