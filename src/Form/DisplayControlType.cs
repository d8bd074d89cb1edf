using System;

namespace Kingdee.ERP.HRMS.Form
{
    public enum DisplayControlType
    {
        SelectControl
    }
}
