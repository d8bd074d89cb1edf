using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Data
{
    public class DbUpdate
    {
        public void RunCommand(string sql, params IDbDataParameter[] parameters) { throw new NotImplementedException(); }
    }
}
