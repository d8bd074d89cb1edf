using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
    // Wf_biz_DimissionInfo.FSourceType: 0 (LZYY) for a resignation through its own workflow; the
    // handlers store 1 when the application came from the out-of-position pages (temp value
    // 来源类型 = outofposition, DefaultHandler.GetSourceType).
    public enum DiamissionSourceType
    {
        LZYY = 0
    }
}
