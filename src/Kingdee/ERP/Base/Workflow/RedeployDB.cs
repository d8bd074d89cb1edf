using System;
using System.Data;

namespace Kingdee.Erp.Base.Workflow
{
    public class RedeployDB
    {
        public static RedeployDB Instance { get; set; }
        public DataTable GetEntityData(string v) { throw new NotImplementedException(); }
        public bool Exist(string fieldName, string fieldValue) { throw new NotImplementedException(); }
        public bool Exist(string[] fieldNames, string[] fieldValues) { throw new NotImplementedException(); }
        public DataTable EmptyTable { get; set; }
        public void Save(DataTable table) { throw new NotImplementedException(); }
        public void Delete(string v) { throw new NotImplementedException(); }
    }
}
