using System;

namespace Kingdee.ERP.HRMS.Common
{
    public interface IEntry
    {
        System.Guid ID { get; }
    }
}
