using System;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>
    /// How a form item takes its input: the Index of a picker in SystemDataTreeManager (0, None, is
    /// SystemNullTree), or FingerPrintID, the extended-dictionary drop-down (ExtendDataList, Index 16).
    /// </summary>
    public enum InputMode
    {
        None = 0,
        FingerPrintID = 16
    }
}
