// Stand-in for Kingdee.K3.HR.Common.Log.LogProxy, the business log of another product's HR common layer, which is not part of this repository.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Kingdee.K3.HR.Common.Log
{
	/// <summary>
	/// Business log: each entry is appended as one line "time&lt;TAB&gt;code&lt;TAB&gt;message" to
	/// HRLog.txt in the application's base directory (line breaks in the message become spaces).
	/// A failed write goes to System.Diagnostics.Trace instead, so logging never stops the work
	/// that logs.
	/// </summary>
	public static class LogProxy
	{
		private static readonly object s_lock = new object();

		private static readonly string s_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HRLog.txt");

		private static readonly Encoding s_utf8 = new UTF8Encoding(false);

		/// <summary>Logs the message under its code (an HRC number such as HRC00022).</summary>
		public static void Info(string code, string message)
		{
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + OneLine(code) + "\t" + OneLine(message) + Environment.NewLine;
			try
			{
				lock (s_lock)
				{
					File.AppendAllText(s_path, line, s_utf8);
				}
			}
			catch (IOException e)
			{
				Trace.WriteLine("LogProxy: " + e.Message + ": " + line);
			}
			catch (UnauthorizedAccessException e)
			{
				Trace.WriteLine("LogProxy: " + e.Message + ": " + line);
			}
		}

		private static string OneLine(string text)
		{
			if (text == null)
			{
				return string.Empty;
			}
			return text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
		}
	}
}
