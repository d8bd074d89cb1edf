/*
 * Holds the values describing one salary synchronisation; it has no behaviour, and every property
 * is freely settable.
 */
using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HistorySystem
{
    public class SalarySyncJob
    {
        public Guid AffairID { get; set; }
        public Guid SynObjID { get; set; }
        public string Language { get; set; }
        public AffairOperationType OpType { get; set; }
        public DateTime StartTime { get; set; }
        public SalarySyncType SyncType { get; set; }
    }
}
