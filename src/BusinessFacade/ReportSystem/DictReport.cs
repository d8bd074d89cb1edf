using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.ReportSystem
{
    public class DictReport
    {
        public void UpdateNewTable(string v1, string strID, string strCategoryID, string v2) { throw new NotImplementedException(); }
        public void RemoveTable(string v1, string tableID, string v2, string v3) { throw new NotImplementedException(); }
    }
}
