using System;
using System.Globalization;
using System.Xml;

namespace Kingdee.ERP.HRMS.Xml
{
	/// <summary>
	/// Reads and writes the definition XML, where every field is a child element holding its value
	/// as text (&lt;Header&gt;&lt;Id&gt;...&lt;/Id&gt;&lt;Version&gt;1&lt;/Version&gt;...).
	/// </summary>
	public static class XmlUtils
	{
		/// <summary>An empty element named name.</summary>
		public static XmlElement CreateXmlElement(XmlDocument xmlDoc, string name)
		{
			return xmlDoc.CreateElement(name);
		}

		/// <summary>
		/// An element named name whose text is the value: null gives an empty element, bool is
		/// written true/false, DateTime as yyyy-MM-dd HH:mm:ss, an enum by its member name, numbers
		/// and Guids in the invariant culture.
		/// </summary>
		public static XmlElement CreateXmlElement(XmlDocument xmlDoc, string name, object value)
		{
			XmlElement element = xmlDoc.CreateElement(name);
			string text = ToText(value);
			if (!string.IsNullOrEmpty(text))
			{
				element.InnerText = text;
			}
			return element;
		}

		/// <summary>Text of the child element name, or null when node has no such child.</summary>
		public static string GetString(XmlNode node, string name)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			XmlElement child = node[name];
			return child == null ? null : child.InnerText;
		}

		/// <summary>The child element's Guid; Guid.Empty when the child is missing or empty.</summary>
		public static Guid GetGuid(XmlNode node, string name)
		{
			string text = GetString(node, name);
			if (text == null || text.Trim().Length == 0)
			{
				return Guid.Empty;
			}
			return new Guid(text.Trim());
		}

		/// <summary>The child element's integer; 0 when the child is missing or empty.</summary>
		public static int GetInt32(XmlNode node, string name)
		{
			string text = GetString(node, name);
			if (text == null || text.Trim().Length == 0)
			{
				return 0;
			}
			return int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		private static string ToText(object value)
		{
			if (value == null || value is DBNull)
			{
				return null;
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			}
			if (value is Enum)
			{
				return value.ToString();
			}
			IFormattable formattable = value as IFormattable;
			if (formattable != null)
			{
				return formattable.ToString(null, CultureInfo.InvariantCulture);
			}
			return value.ToString();
		}
	}
}
