using System;

namespace Hireing.Data
{
    public class IndueWithdrawDB
    {
        public void UndoIndue(Guid guid, Guid emID, Guid jobLevelID) { throw new NotImplementedException(); }
        public void UndoIndue(Guid guid) { throw new NotImplementedException(); }
        public void DeleteJob(Guid guid, DateTime dateTime) { throw new NotImplementedException(); }
    }
}
