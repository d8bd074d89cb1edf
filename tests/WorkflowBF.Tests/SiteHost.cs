using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// The example site (site/) served by ASP.NET inside the test process: a copy with WorkflowBF and
	/// this assembly in its bin, the test database in its Web.config and no scheduler, hosted in an
	/// application domain of its own. Requests go through the whole pipeline (Global.asax, session,
	/// page compilation); a client keeps the session cookie and the page's hidden fields.
	/// </summary>
	public class SiteHost : MarshalByRefObject
	{
		private static SiteHost s_host;

		/// <summary>The one host of the test run, started on first use.</summary>
		public static SiteHost Instance
		{
			get
			{
				if (s_host == null)
				{
					s_host = TestDb.KeepingClientConfiguration(() => (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Deploy()));
				}
				return s_host;
			}
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		private static string Deploy()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory, site = null;
			while (dir != null && !File.Exists(Path.Combine(dir, "site", "Web.config")))
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			site = Path.Combine(dir, "site");
			// one copy per checkout, replaced by each run
			string target = Path.Combine(Path.GetTempPath(), "wf-site-" + ((uint)site.GetHashCode()).ToString("x8"));
			if (Directory.Exists(target))
				Directory.Delete(target, true);
			foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(target, file.Substring(site.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy, true);
			}
			string bin = Path.Combine(target, "bin");
			Directory.CreateDirectory(bin);
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
				File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);

			XmlDocument config = new XmlDocument();
			config.Load(Path.Combine(target, "Web.config"));
			((XmlElement)config.SelectSingleNode("//connectionStrings/add[@name='HRMS']")).SetAttribute("connectionString", Kingdee.ERP.HRMS.Data.DbUtils.ConnectionString);
			// other tests queue jobs of their own, due long ago, and run them themselves
			((XmlElement)config.SelectSingleNode("//appSettings/add[@key='SchedulerIntervalSeconds']")).SetAttribute("value", "0");
			((XmlElement)config.SelectSingleNode("//appSettings/add[@key='FormPermissionID']")).SetAttribute("value", FormPermission.ToString());
			config.Save(Path.Combine(target, "Web.config"));
			return target;
		}

		/// <summary>The permission whose unit codes bound the form's pickers on the test site.</summary>
		public static readonly Guid FormPermission = new Guid("5f0c9a44-7a43-4c3e-9a57-0d3f6b2e1a01");

		/// <summary>One request (in the site's domain): status, Location, Set-Cookie and body come back.</summary>
		public string[] Send(string verb, string path, string query, string body, string cookie)
		{
			Request request = new Request(path, query, verb, body, cookie);
			HttpRuntime.ProcessRequest(request);
			request.Done.WaitOne(60000);
			return new[] { request.Status.ToString(), request.Location, request.SetCookie, request.Output.ToString() };
		}

		private class Request : SimpleWorkerRequest
		{
			public readonly StringWriter Output;
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			public int Status = 200;
			public string Location, SetCookie;
			private readonly string path, query, verb, cookie;
			private readonly byte[] body;

			public Request(string page, string query, string verb, string body, string cookie)
				: this(page, query, new StringWriter(), verb, body, cookie)
			{
			}

			private Request(string page, string query, StringWriter output, string verb, string body, string cookie)
				: base(page, query, output)
			{
				Output = output;
				this.path = "/" + page;
				this.query = query;
				this.verb = verb;
				this.cookie = cookie;
				this.body = body == null ? null : Encoding.UTF8.GetBytes(body);
			}

			// the base class takes what follows a page's first '/' for path info
			public override string GetUriPath() { return path; }
			public override string GetFilePath() { return path; }
			public override string GetPathInfo() { return ""; }
			public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, path.Substring(1)); }
			public override string GetRawUrl() { return string.IsNullOrEmpty(query) ? path : path + "?" + query; }
			public override string GetHttpVerbName() { return verb; }
			public override byte[] GetPreloadedEntityBody() { return body; }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }
			public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

			public override string GetKnownRequestHeader(int index)
			{
				if (index == HeaderContentType && body != null)
					return "application/x-www-form-urlencoded; charset=utf-8";
				if (index == HeaderContentLength && body != null)
					return body.Length.ToString();
				if (index == HeaderCookie)
					return cookie;
				return base.GetKnownRequestHeader(index);
			}

			public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }

			public override void SendKnownResponseHeader(int index, string value)
			{
				if (index == HeaderLocation)
					Location = value;
				else if (index == HeaderSetCookie)
					SetCookie = value;
			}

			public override void SendUnknownResponseHeader(string name, string value)
			{
				if (name.Equals("Location", StringComparison.OrdinalIgnoreCase))
					Location = value;
				else if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
					SetCookie = value;
			}

			public override void EndOfRequest()
			{
				base.EndOfRequest();
				Done.Set();
			}
		}
	}

	/// <summary>A browser of the test site: one session, the hidden fields of the last page.</summary>
	public class SiteClient
	{
		private string cookie;
		public string Html;
		public int Status;
		public string Location;

		/// <summary>Signs in through the site's stand-in (Login.aspx) as the account.</summary>
		public SiteClient(string account)
		{
			Get("Login.aspx", "account=" + WebUtility.UrlEncode(account));
		}

		public string Get(string path, string query)
		{
			return Send("GET", path, query, null);
		}

		/// <summary>Posts the page back as a browser does (its enabled fields as they are shown), with __EVENTTARGET and the fields given (name, value, ...).</summary>
		public string PostBack(string path, string query, string eventTarget, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(Html, "<(input|select)[^>]*>(\\s*<option[^>]*>[^<]*</option>)*"))
			{
				Match name = Regex.Match(input.Value, "name=\"([^\"]*)\""), type = Regex.Match(input.Value, "type=\"([^\"]*)\"");
				Match value = Regex.Match(input.Groups[1].Value == "select" ? Regex.Match(input.Value, "<option selected[^>]*>").Value : input.Value, "value=\"([^\"]*)\"");
				bool unchecked_ = (type.Groups[1].Value == "radio" || type.Groups[1].Value == "checkbox") && !input.Value.Contains("checked");
				if (name.Success && !unchecked_ && !input.Value.Contains("disabled="))
					form[name.Groups[1].Value] = value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : "";
			}
			form["__EVENTTARGET"] = eventTarget;
			form["__EVENTARGUMENT"] = "";
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> field in form)
				body.Append(body.Length == 0 ? "" : "&").Append(WebUtility.UrlEncode(field.Key)).Append('=').Append(WebUtility.UrlEncode(field.Value));
			return Send("POST", path, query, body.ToString());
		}

		private string Send(string verb, string path, string query, string body)
		{
			string[] response = SiteHost.Instance.Send(verb, path, query, body, cookie);
			Status = int.Parse(response[0]);
			Location = response[1];
			if (response[2] != null)
				cookie = response[2].Split(';')[0];
			Html = response[3];
			return Html;
		}
	}
}
