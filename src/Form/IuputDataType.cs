using System;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>The data type of an input item (FormItem.IuputDataType.Value, column Frm_FormItems.InputDataType).</summary>
    public enum IuputDataType
    {
        String = 0,
        Number = 1,
        Date = 2,
        Time = 3,
        DateTime = 4
    }
}
