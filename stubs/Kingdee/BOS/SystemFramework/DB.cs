// Stand-in for Kingdee.BOS.SystemFramework.DB of the platform framework, which is not part of this repository.
using System;

namespace Kingdee.BOS.SystemFramework
{
    public enum DB
    {
        SQLServer,
        ORACLE
    }
}
