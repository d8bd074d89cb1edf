using System;
using System.Data;
using Kingdee.ERP.HRMS.Base.Workflow;

namespace Kingdee.ERP.HRMS.BusinessFacade.BaseSystem
{
    public class TableField
    {
        public string Name { get; set; }
        public string SysName { get; set; }
        public SqlDbType DataType { get; set; }
    }
}
