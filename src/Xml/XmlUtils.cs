using System;
using System.Xml;

namespace Kingdee.ERP.HRMS.Xml
{
    public static class XmlUtils
    {
        public static XmlElement CreateXmlElement(XmlDocument xmlDoc, string name) { throw new NotImplementedException(); }
        public static XmlElement CreateXmlElement(XmlDocument xmlDoc, string name, object value) { throw new NotImplementedException(); }
        public static string GetString(XmlNode node, string name) { throw new NotImplementedException(); }
        public static Guid GetGuid(XmlNode node, string name) { throw new NotImplementedException(); }
        public static int GetInt32(XmlNode node, string name) { throw new NotImplementedException(); }
    }
}
