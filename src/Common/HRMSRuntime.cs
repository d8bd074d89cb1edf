using System;

namespace Kingdee.ERP.HRMS.Common
{
    public class HRMSRuntime
    {
        public static DbSetting DbSetting { get; set; }
        public static string FormatResourceString(string v) { throw new NotImplementedException(); }
    }
}
