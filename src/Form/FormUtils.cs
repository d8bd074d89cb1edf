using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormUtils
    {
        /// <summary>An empty table of form values: one row per item (ItemId, ItemName, ItemValue, ItemValueID).</summary>
        public static DataTable CreateDataTable(string tableName)
        {
            DataTable table = new DataTable(tableName);
            DataColumn column = table.Columns.Add("ItemId", typeof(Guid));
            column.AllowDBNull = false;
            column.Unique = true;
            table.Columns.Add("ItemName", typeof(string));
            table.Columns.Add("ItemValue", typeof(string));
            table.Columns.Add("ItemValueID", typeof(string));
            return table;
        }
    }
}
