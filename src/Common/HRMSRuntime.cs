using System.Collections.Generic;

namespace Kingdee.ERP.HRMS.Common
{
	/// <summary>
	/// Process-wide settings of the module, and its named resource strings.
	/// </summary>
	public static class HRMSRuntime
	{
		private static DbSetting s_dbSetting = new DbSetting();

		/// <summary>Chinese text of each named resource string; the English is in HRResource.en.txt under the same name.</summary>
		private static readonly Dictionary<string, string> s_named = new Dictionary<string, string>
		{
			{ "ListEnumCurrentOutOfRange", "枚举尚未开始或已经结束。" },
		};

		/// <summary>Set by the host at start-up; never null (an empty DbSetting until then).</summary>
		public static DbSetting DbSetting
		{
			get { return s_dbSetting; }
			set { s_dbSetting = value ?? new DbSetting(); }
		}

		/// <summary>The named resource string in the current language; an unknown name is returned as it is.</summary>
		public static string FormatResourceString(string name)
		{
			string text;
			if (name == null || !s_named.TryGetValue(name, out text))
			{
				return name;
			}
			return HRResource.GetResource(text, name);
		}
	}
}
