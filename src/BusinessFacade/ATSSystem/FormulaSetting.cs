using System;
using System.Collections.Generic;

namespace Kingdee.ERP.HRMS.BusinessFacade.ATSSystem
{
    public class FormulaSetting
    {
        public int GetHolidayLimitFormulaAsSysParam() { throw new NotImplementedException(); }
        public object ConvertToParameterIDValues(int holidayLimitSetID, Dictionary<int, object> parmList) { throw new NotImplementedException(); }
        public void FormulaCalculate(int holidayLimitSetID, object value) { throw new NotImplementedException(); }
    }
}
