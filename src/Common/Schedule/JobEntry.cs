using System;

namespace Kingdee.ERP.HRMS.Common.Schedule
{
    public class JobEntry
    {
        public string ArgsString { get; set; }
        public DateTime StartAtTime { get; set; }
        public JobEntry(DateTime time, Type type, string v) { throw new NotImplementedException(); }
    }
}
