using System;
using System.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.BaseSystem
{
    public class Table
    {
        public Table(Guid tableId) { throw new NotImplementedException(); }
        public Guid ID { get; set; }
        public void Update(DataTable dataTable) { throw new NotImplementedException(); }
        public TableFieldCollection Fields { get; set; }
        public DataTable SchemaData { get; set; }
        public TableField PrimaryKey { get; set; }
        public string SysName { get; set; }
        public static Table GetTableBySysName(string v) { throw new NotImplementedException(); }
    }
}
