// Stand-in for Kingdee.K3.HR.Common.Log.LogProxy of another product's HR common layer, which is not part of this repository.
using System;

namespace Kingdee.K3.HR.Common.Log
{
    public class LogProxy
    {
        public static void Info(string v1, string v2) { throw new NotImplementedException(); }
    }
}
