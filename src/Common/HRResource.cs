using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Kingdee.ERP.HRMS.Common
{
	/// <summary>
	/// Localised texts. Each call names a resource code and gives the Chinese source text. Chinese
	/// cultures get that text; any other culture gets the English text of the code from the
	/// embedded resource HRResource.en.txt (lines "code&lt;TAB&gt;text", with \n, \t, \r and \\
	/// escapes), or the source text when the code is not there. The culture is the current UI
	/// culture (see <see cref="GetCultureInfo"/>).
	/// </summary>
	public static class HRResource
	{
		private const string EnglishResourceName = "HRResource.en.txt";

		private static readonly Dictionary<string, string> s_english = LoadEnglish();

		private static readonly Regex s_formatItem = new Regex(@"\{\d+(,[^}]*)?(:[^}]*)?\}");

		public static string GetResource(string text, string code)
		{
			return Lookup(text, code, IsChinese(GetCultureInfo().Name));
		}

		/// <summary>
		/// When the text has a format item ({0}) the argument fills it; otherwise the argument is the
		/// language to translate into (a culture name such as "zh-CHS" or "en"; empty means the
		/// current one), as the scheduled jobs pass the language they were queued in.
		/// </summary>
		public static string GetResource(string text, string code, string arg)
		{
			if (text != null && s_formatItem.IsMatch(text))
			{
				return string.Format(GetResource(text, code), arg);
			}
			if (string.IsNullOrEmpty(arg))
			{
				return GetResource(text, code);
			}
			return Lookup(text, code, IsChinese(arg));
		}

		/// <summary>The text with {0} and {1} filled by the two arguments.</summary>
		public static string GetResource(string text, string code, string name, string arg)
		{
			return string.Format(GetResource(text, code), name, arg);
		}

		/// <summary>The text with {0} filled by name and {1}, {2}... by the elements of args.</summary>
		public static string GetResource(string text, string code, string name, object[] args)
		{
			int count = args == null ? 0 : args.Length;
			object[] all = new object[count + 1];
			all[0] = name;
			if (count > 0)
			{
				Array.Copy(args, 0, all, 1, count);
			}
			return string.Format(GetResource(text, code), all);
		}

		/// <summary>The text escaped for a JavaScript string literal in single or double quotes.</summary>
		public static string GetJSResource(string text, string code)
		{
			string value = GetResource(text, code);
			if (value == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder(value.Length + 8);
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\'': sb.Append("\\'"); break;
					case '"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '/':
						// "</script>" must not end the page's script block.
						sb.Append(i > 0 && value[i - 1] == '<' ? "\\/" : "/");
						break;
					default:
						if (c < ' ' || c == '\u2028' || c == '\u2029')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The language of the current UI culture, as the callers compare it: zh-CHT for Traditional
		/// Chinese cultures, zh-CHS for the other Chinese ones, en for every other culture.
		/// </summary>
		public static CultureInfo GetCultureInfo()
		{
			CultureInfo current = Thread.CurrentThread.CurrentUICulture;
			if (!IsChinese(current.Name))
			{
				return CultureInfo.GetCultureInfo("en");
			}
			return CultureInfo.GetCultureInfo(IsTraditional(current) ? "zh-CHT" : "zh-CHS");
		}

		private static string Lookup(string text, string code, bool chinese)
		{
			if (chinese || code == null)
			{
				return text;
			}
			string english;
			return s_english.TryGetValue(code, out english) ? english : text;
		}

		private static bool IsChinese(string cultureName)
		{
			return cultureName != null
				&& cultureName.StartsWith("zh", StringComparison.OrdinalIgnoreCase)
				&& (cultureName.Length == 2 || cultureName[2] == '-' || cultureName[2] == '_');
		}

		private static bool IsTraditional(CultureInfo culture)
		{
			for (CultureInfo c = culture; !string.IsNullOrEmpty(c.Name); c = c.Parent)
			{
				string name = c.Name.ToLowerInvariant();
				if (name == "zh-cht" || name == "zh-hant" || name == "zh-tw" || name == "zh-hk" || name == "zh-mo")
				{
					return true;
				}
			}
			return false;
		}

		private static Dictionary<string, string> LoadEnglish()
		{
			Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.Ordinal);
			Stream stream = typeof(HRResource).Assembly.GetManifestResourceStream(EnglishResourceName);
			if (stream == null)
			{
				return texts;
			}
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int tab = line.IndexOf('\t');
					if (tab <= 0)
					{
						continue;
					}
					texts[line.Substring(0, tab)] = Unescape(line.Substring(tab + 1));
				}
			}
			return texts;
		}

		private static string Unescape(string value)
		{
			if (value.IndexOf('\\') < 0)
			{
				return value;
			}
			StringBuilder sb = new StringBuilder(value.Length);
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c == '\\' && i + 1 < value.Length)
				{
					char next = value[++i];
					switch (next)
					{
						case 'n': sb.Append('\n'); break;
						case 't': sb.Append('\t'); break;
						case 'r': sb.Append('\r'); break;
						default: sb.Append(next); break;
					}
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
