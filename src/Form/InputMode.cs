using System;

namespace Kingdee.ERP.HRMS.Form
{
    public enum InputMode
    {
        None,
        FingerPrintID
    }
}
