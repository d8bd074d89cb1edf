using System;
using System.Globalization;

namespace Kingdee.ERP.HRMS.Common
{
    public class HRResource
    {
        public static string GetJSResource(string v1, string v2) { throw new NotImplementedException(); }
        public static string GetResource(string v1, string v2) { throw new NotImplementedException(); }
        public static System.Globalization.CultureInfo GetCultureInfo() { throw new NotImplementedException(); }
        public static string GetResource(string v1, string v2, string v3) { throw new NotImplementedException(); }
        public static string GetResource(string v1, string v2, string employeeName, string v3) { throw new NotImplementedException(); }
        public static string GetResource(string v1, string v2, string employeeName, object[] objects) { throw new NotImplementedException(); }
    }
}
