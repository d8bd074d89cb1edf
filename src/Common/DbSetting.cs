using System;

namespace Kingdee.ERP.HRMS.Common
{
    public class DbSetting
    {
        public string ConnectionString { get; set; }
        public string Language { get; set; }
        public string MachineName { get; set; }
    }
}
