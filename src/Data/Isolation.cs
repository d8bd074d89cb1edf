using System;

namespace Kingdee.ERP.HRMS.Data
{
    public enum Isolation
    {
        DefaultLocalTransaction,
        ReadCommitted,
        None,
        ReadUncommitted,
        READ_UNCOMMITTED = ReadUncommitted,
        Serializable
    }
}
