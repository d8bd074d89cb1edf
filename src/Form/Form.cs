using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Form
{
    public class Form
    {
        public DataTable AllItemsDataTable { get; set; }
        public FormItemCollection Items { get; set; }
        public Guid Id { get; set; }
        public FormItemCollection AllItems { get; set; }
    }
}
