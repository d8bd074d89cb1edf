// Stand-in for Kingdee.BOS.SystemFramework.KDDataAccess of the platform framework, which is not part of this repository.
using System;
using System.Data;

namespace Kingdee.BOS.SystemFramework
{
    public class KDDataAccess
    {
        public static DataTable GetTable(KDConnectionInfo connectionInfo, string strSQL, KDParameter kDParameter) { throw new NotImplementedException(); }
        public static DataTable GetTable(KDConnectionInfo connInfo, string str) { throw new NotImplementedException(); }
    }
}
