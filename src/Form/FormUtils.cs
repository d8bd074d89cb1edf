using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormUtils
    {
        public static DataTable CreateDataTable(string v) { throw new NotImplementedException(); }
    }
}
