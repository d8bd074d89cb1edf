using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Data
{
    public static class DbHelper
    {
        public static void RunCommand(string sql, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static void RunCommand(CommandType commandType, string sql, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public static void RunStoredProcedure(string procedureName, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
    }
}
