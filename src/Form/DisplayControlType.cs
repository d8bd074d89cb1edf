using System;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>What ExtendDataRef calls a FormItem.InputMode that shows a drop-down: InputMode.FingerPrintID.</summary>
    public enum DisplayControlType
    {
        SelectControl = (int)InputMode.FingerPrintID
    }
}
