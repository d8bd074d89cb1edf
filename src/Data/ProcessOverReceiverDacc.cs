using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.Data
{
    public class ProcessOverReceiverDacc
    {
        public Guid CreateRecordX(Guid processID, Guid receiverID, int type, string v) { throw new NotImplementedException(); }
        public Guid CreateRecordX(Guid processID, Guid receiverID, int type, string v, int isCanViewBill) { throw new NotImplementedException(); }
        public static bool RecordIsExistX(Guid processID, Guid receiverID) { throw new NotImplementedException(); }
        public static void DeleteRecord(Guid guid) { throw new NotImplementedException(); }
        public static void DeleteRecordOfProcess(Guid guid) { throw new NotImplementedException(); }
        public static void DeleteAllRecord(ArrayList guids) { throw new NotImplementedException(); }
    }
}
