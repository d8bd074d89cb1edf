// Stand-in for Kingdee.BOS.SystemFramework.KDConnectionInfo of the platform framework, which is not part of this repository.
using System;
using System.Globalization;

namespace Kingdee.BOS.SystemFramework
{
    public class KDConnectionInfo
    {
        public string ConnectionString { get; set; }
        public CultureInfo CurrentCultureInfo { get; set; }
        public DB DataBaseType { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
    }
}
