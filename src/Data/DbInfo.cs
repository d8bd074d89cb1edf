using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Data
{
    public class DbInfo
    {
        public void RunSelectCommand(string sql, out DataTable table, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
        public object RunScalarCommand(string sql, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
    }
}
