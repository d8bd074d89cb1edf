// Stand-in for System.Data.OleDb.OleDbConnection, the connection type DbUtils.GetConnection() returns (shim over DbConnection).
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.OleDb
{
    public class OleDbConnection : System.Data.Common.DbConnection
    {
        public override string ConnectionString { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public override string Database { get { throw new NotImplementedException(); } }
        public override string DataSource { get { throw new NotImplementedException(); } }
        public override string ServerVersion { get { throw new NotImplementedException(); } }
        public override ConnectionState State { get { throw new NotImplementedException(); } }
        public override void ChangeDatabase(string databaseName) { throw new NotImplementedException(); }
        public override void Close() { throw new NotImplementedException(); }
        public override void Open() { throw new NotImplementedException(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotImplementedException(); }
        protected override DbCommand CreateDbCommand() { throw new NotImplementedException(); }
    }
}
